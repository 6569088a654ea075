using UnityEngine;

[AddComponentMenu("Tank/Effect/EffectDelay")]
public class EffectDelay : EffectItemBase {
	
	/// <summary>
	/// A negative DelayTime means play is never scheduled; a negative DestroyTime means the object
	/// is never hidden by timer.
	/// </summary>
	public float DelayTime = 4f;
	public float DestroyTime = -1;
	public bool EffectChild = false;
	public bool PlayOnStart = false;
	
	// Use this for initialization
	public override void Start () {
		// Stops this node, and its children too when EffectChild is set, so they start out silent
		// until play.
		stopTransForm(transform,EffectChild);
		//开始直接执行
		if(PlayOnStart)
			Begin();
	}
	
	//开始执行
	public void Begin(){
		Stop();
		gameObject.SetActive(true);

		//延迟播放
		if(DelayTime >=0)
			Invoke("playOnTimeOver",DelayTime);
		if(DestroyTime>=0) {
			Invoke("destroyTimeOver",DestroyTime);
		}
	}
	
	
	
	//销毁
	void destroyTimeOver() {
		// Only hides the object; it is not destroyed, so Begin can show it and run it again.
		gameObject.SetActive(false);
	}
	
	//播放设置
	public virtual void Play(Transform ts,bool befchild)
	{
		if (ts.particleEmitter != null)
		{
			ts.particleEmitter.emit = true; //粒子播放
		}
		if (ts.animation != null)
		{
			ts.animation.Play(); //播放动画
		}
		if (ts.particleSystem != null)
		{
			ts.particleSystem.Play(true); //播放粒子
		}
		if (ts.audio != null)
		{
			ts.audio.Play();  //播放声音
		}
		//播放二级组件
		EffectItemBase[] items = ts.GetComponents<EffectItemBase>();
		foreach(EffectItemBase item in items) {
			if(item.enabled) {
				item.OnPlay();
			}
		}
		// A child that has its own EffectDelay starts its own timer and is not played now, so
		// delays nest; any other child is played straight away.
		if (befchild==true)
		{
			//遍历子节点
			foreach (Transform child in ts)
			{
				EffectDelay eff = child.GetComponent<EffectDelay>()  ;
				if( eff !=null) {
					eff.Begin();
				} else {
					Play(child,befchild);
				}
			}
		}
	}
	
	//延迟后播放
	void playOnTimeOver(){
		Play(transform,EffectChild);
	}
	
	//停止执行
	public void Stop() {
		CancelInvoke("playOnTimeOver");
		CancelInvoke("destroyTimeOver");
	}
	
	//停止播放
	void stopTransForm(Transform ts,bool befchild)
	{		
		if (ts.animation != null)
		{
			ts.animation.Stop(); //停止动画
		}
		if (ts.particleSystem != null)
		{
			ts.particleSystem.Stop(true); //停止特效
		}
		if (ts.particleEmitter != null)
		{
			ts.particleEmitter.emit = false; //停止发射器
		}
		if (ts.audio != null)
		{
			ts.audio.Stop();  //停止声音
		}
		if (befchild==true)
		{
			foreach (Transform child in ts)
			{
				stopTransForm(child,befchild); //停止子节点特效
			}
		}
	}
}
