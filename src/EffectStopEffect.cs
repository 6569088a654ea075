/*
 * On play, stops another EffectController's tree, which passes over its EffectDelay nodes.
 */
using UnityEngine;

public class EffectStopEffect : EffectItemBase {
	
	public EffectController EffectController;

	public override void OnPlay() {
		if(enabled) {
			if(EffectController) {
				EffectController.Stop();
			}
		}
		base.OnPlay();
	}
}
