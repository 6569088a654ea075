/*
 * Switches the attached Rigidbody between kinematic states: to DefaultIsKinematic at Start and at
 * init when SetDefaultIsKinematicState is on, then to SetIsKinematicTo on play.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class EffectRigidbody : EffectItemBase {

	//需要设置rigidbody.isKinematic为目标值
	public bool SetIsKinematicTo = false;
	
	//控制rigidbody.isKinematic初始状态，可能动态生成脚本挂载需要等待播放的时候才转换为false
	public bool SetDefaultIsKinematicState = true;
	public bool DefaultIsKinematic = true;
	
	
	public override void Start() {
		//初始状态
		if(SetDefaultIsKinematicState && rigidbody) {
			rigidbody.isKinematic = DefaultIsKinematic;
		}
		
		base.Start();
	}
	
	public override void OnInit() {
		//初始状态
		if(SetDefaultIsKinematicState && rigidbody) {
			rigidbody.isKinematic = DefaultIsKinematic;
		}
		base.OnInit();
	}
	
	public override void OnPlay() {
		//需要设置的目标状态
		if(rigidbody) {
			rigidbody.isKinematic = SetIsKinematicTo;
			// WakeUp makes a body that fell asleep while kinematic start simulating right away.
			rigidbody. WakeUp();
		}
		base.OnPlay();
	}
}
