/*
 * After the first play, rotates this object every frame, either about its own axes by RotSpeedSelf
 * degrees per second, or about RotAxisWorld through its own position at RotSpeedWorld degrees per
 * second.
 */
using UnityEngine;

//公转自转效果
public class EffectRot : EffectItemBase {
	
	private bool _isPlay = false;
	
	public enum EffectRotType { EffectRotSelf=1,EffectRotWorld=2}
	public EffectRotType RotType = EffectRotType.EffectRotSelf;
	public Vector3 RotSpeedSelf = Vector3.up;
	public float RotSpeedWorld = 360;
	public Vector3 RotAxisWorld = Vector3.up;
	
	public override void OnPlay() {
		//只能触发一次
		_isPlay = true;
		base.OnPlay();
	}
	
	void Update() {
		if(_isPlay) {
			if(RotType == EffectRotType.EffectRotSelf) {
				transform.Rotate(RotSpeedSelf*Time.deltaTime);
			} else {
				transform.RotateAround(transform.position,RotAxisWorld,RotSpeedWorld*Time.deltaTime);
			}
		}
	}
}
