/*
 * On play, starts another EffectController, which uses the shared quality flag.
 */
using UnityEngine;

public class EffectPlayEffect : EffectItemBase {

	public EffectController EffectController;
	
	public override void OnPlay() {
		if(enabled) {
			if(EffectController) {
				EffectController.Play();
			}
		}
		base.OnPlay();
	}
}
