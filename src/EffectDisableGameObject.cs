/*
 * Hides Target when the effect plays, and on init resets Target to TargetDefaultActive, so each
 * replay starts from that state.
 */
using UnityEngine;

public class EffectDisableGameObject : EffectItemBase {

	public Transform Target;
	
	//控制target的初始状态，可能动态生成起来是隐藏的
	public bool TargetDefaultActive = true;
	
	public override void OnInit() {
		if(Target) {
			Target.gameObject.SetActive(TargetDefaultActive);
		}
		base.OnInit();
	}
	
	public override void OnPlay() {
		if(enabled) {
			if(Target) {
				Target.gameObject.SetActive(false);
			}
		}
		base.OnPlay();
	}
}
