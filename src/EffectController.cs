/*
 * Drives an effect tree rooted at this transform. Start destroys the effect when the static
 * quality check rejects it, stops every node, sets each node's play-on-awake flags and may call
 * Play. The play methods check quality again, optionally drop the effect to y = 0, switch "1@" and
 * "2@" named nodes by quality, schedule destroySelf, initialise enabled EffectItemBase parts, then
 * walk the tree playing animation, particles, audio and OnPlay. A node carrying EffectDelay is
 * handed to that component, and its subtree is not walked here. The high-quality flag is static
 * and shared by every controller.
 */
using UnityEngine;
using EffectTools.Common;

[AddComponentMenu("Tank/Effect/EffectController")]
public class EffectController : MonoBehaviour {
	//指定质量
	public static Func<QualityRequired,bool> IsQualityValidate;
	
	public QualityRequired QualityRequired = QualityRequired.Low;
	public bool IsSetPlayOnStart = true;
	public bool IsPlayOnStart = true;
	public bool IsAutoDestroy = true;
	
	public float DestroyTime = 3;
	public Transform EffectTarget;
	
	//是否在地面状态下播放，如果为true则y始终保持0
	public bool IsOnGround = false ;
	
	
	/// <summary>
	/// Static, so the missing-quality error in Play is logged at most once across all controllers;
	/// after that the default true is used.
	/// </summary>
	private static bool _isInitedQualityInfo = false;
	private static bool _isHighQuality = true;
	public static bool IsHighQuality {
		get { return _isHighQuality; }
		set { 
			_isHighQuality = value;
			_isInitedQualityInfo = true;
		}
	}
	
	public Vector3 EffectTargetPos {
		get {return _effectTargetPos;}
		set {_effectTargetPos = value;}
	}
	
	private Vector3 _effectTargetPos;
	
	/// <summary>
	/// EffectTarget's position wins when it is assigned; otherwise the stored EffectTargetPos is
	/// used, which stays zero until set.
	/// </summary>
	public Vector3 GetEffectTargetPos() {
		Vector3 pos = EffectTargetPos;
		if(EffectTarget)
			pos = EffectTarget.position;
		return pos;
	}
	
	//manage recycle
	private System.Action<EffectController> _onDestroy;
	public System.Action<EffectController> OnDestroy {
		get {return _onDestroy;}
		set {_onDestroy = value;}
	}
	
	void Start() {
		//检验质量，如果低质量的摧毁
		if(IsQualityValidate !=null && !IsQualityValidate(QualityRequired)) {
		    destroySelf();
			return;
		}
		
		//初始所有节点
		StopTransForm(transform);
		
		if(IsSetPlayOnStart) {
			SetPlayAwake(transform,IsPlayOnStart);
			if(IsPlayOnStart)
				Play();
		}
	}
	private void initEffectTarget(Transform trans) {
		//target pos
		Vector3 eftarpos  = this.GetEffectTargetPos();
		// A zero target position means no target, so nothing is turned; only the root is aimed,
		// and children keep their local rotation.
		if(eftarpos !=Vector3.zero && trans == transform) {
			transform.LookAt(eftarpos);
		}
		if(trans) {
			foreach(Transform child in trans) {
				initEffectTarget(child);
			}
			EffectItemBase[] effItems = trans.GetComponents<EffectItemBase>();
			foreach(EffectItemBase effItem in effItems) {
				if(effItem.enabled)
					effItem.OnInit();
			}
		}
		
	}
	
	/// <summary>
	/// The OnDestroy callback runs first so an outside pool can reclaim the effect; with
	/// IsAutoDestroy false the object stays active.
	/// </summary>
	void destroySelf() {
		//由外部回收
		if(OnDestroy!=null)
			OnDestroy(this);
		
		if(IsAutoDestroy) {
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
	
	//在设计师模式下
	[ContextMenu("PlayAsDesigner")]
	public void PlayAsDesigner() {
		if(DestroyTime >0)
			Invoke("destroySelf",DestroyTime);
		else 
			destroySelf();
		initEffectTarget(transform);
		playTransForm(transform);
	}
	
	//游戏模式下
	[ContextMenu("PlayAsRuntime")]
	public void Play() { 
		if(!_isInitedQualityInfo) {
			_isInitedQualityInfo = true;
			Debug.LogError("还没有指定特效质量等级，已默认为高质量！");
		}
		play(IsHighQuality);
	}
	
	[ContextMenu("PlayHighQuality")]
	public void PlayHighQuality() {
		play(true);
	}
	
	[ContextMenu("PlayLowQuality")]
	public void PlayLowQuality() {
		play(false);
	}
	
	private void play(bool isHigh) {
		if(IsQualityValidate !=null && !IsQualityValidate(QualityRequired)) {
		    destroySelf();
			return;
		}
		if(IsOnGround) {
			Vector3 pos = this.transform.position;
			pos.y = 0;
			transform.position = pos;
		}
		initQuality(isHigh,transform);
		// DestroyTime 3 schedules destroySelf three seconds later; zero or less runs it now, so
		// init and play below still run on an object already deactivated when IsAutoDestroy is
		// set.
		if(DestroyTime >0)
			Invoke("destroySelf",DestroyTime);
		else 
			destroySelf();
		initEffectTarget(transform);
		playTransForm(transform);

	}
	
	void initQuality(bool isHigh,Transform t) {
		// "1@" nodes are always shown and "2@" nodes only at high quality; other names keep their
		// state, and the recursion still enters children of hidden nodes.
		if(t.name.StartsWith("1@")) {
			t.gameObject.SetActive(true);
		} else if(t.name.StartsWith("2@")) {
			t.gameObject.SetActive(isHigh);
			
		}
		foreach(Transform child in t) {
			initQuality(isHigh,child);
		}
	}
	
	void playTransForm(Transform ts)
	{			
		// An EffectDelay node takes over through Begin, and the return leaves its own components
		// and all its children untouched here.
		EffectDelay item = ts.GetComponent<EffectDelay>();
		if(item!=null) {
			item.Begin();
			return;
		}
		if (ts.animation != null)
		{
			ts.animation.Play(); //播放动画
		}
		if (ts.particleSystem != null)
		{
			ts.particleSystem.Play();
		}
		if (ts.audio != null)
		{ 
			ts.audio.Play();  //播放声音
		} 
		EffectItemBase[] items = ts.GetComponents<EffectItemBase>();
		foreach(EffectItemBase sitem in items)
		{
			if(sitem.enabled)
			{
				sitem.OnPlay();
			}
		}
		
		foreach (Transform child in ts)
		{
			playTransForm(child);
		}
	}
	
	/// <summary>
	/// Besides the play-on-awake flags, this also turns lights on or off.
	/// </summary>
	public void SetPlayAwake(Transform ts,bool bv)
	{
		if (ts.animation != null)
		{
			ts.animation.playAutomatically = bv;
		}
		if (ts.particleSystem != null){
			ts.particleSystem.playOnAwake = bv;
		}
		if (ts.audio != null){
			ts.audio.playOnAwake = bv;
		}
		if (ts.light != null){
			ts.light.enabled = bv;
		}
		foreach (Transform child in ts)
		{
			SetPlayAwake(child,bv); 
		}
	}
	
	public void Stop() {
		StopTransForm(transform);
	}

	//停止播放
	public void StopTransForm(Transform ts)
	{		
		// A node with EffectDelay is skipped together with its whole subtree.
		if(ts.GetComponent<EffectDelay>() == null) {
			if (ts.animation != null)
			{
				ts.animation.Stop(); //停止动画
			}
			if (ts.particleSystem != null)
			{
				ts.particleSystem.Stop(); //停止特效
			}
			if (ts.audio != null)
			{
				ts.audio.Stop();  //停止声音
			}
			foreach (Transform child in ts)
			{
				StopTransForm(child); //停止子节点特效
			}
		}
	}
}
