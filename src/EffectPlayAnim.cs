/*
 * On play, makes AnimTarget play AnimationClip.
 */
using UnityEngine;

[AddComponentMenu("Tank/Effect/EffectPlayAnim")]
public class EffectPlayAnim : EffectItemBase {
	
	public AnimationClip AnimationClip;
	public Transform AnimTarget;
	
	public override void OnPlay() {
		if(AnimTarget) {
			Animation anim = AnimTarget.animation;
			if(!anim) {
				// A missing Animation component is added first, and the clip is registered under
				// its own name if the component does not have it yet.
				anim = AnimTarget.gameObject.AddComponent<Animation>();
			}
			if(!anim.GetClip( AnimationClip.name)) {
				anim.AddClip(AnimationClip,AnimationClip.name);
			}
			//设置为动画
			anim.clip = AnimationClip;
			//播放动画
			anim.Play();
		}
		base.OnPlay();
	}
}
