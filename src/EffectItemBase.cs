/*
 * Base for the parts of an effect node: controllers call OnInit and OnPlay on enabled instances,
 * and GetEffectController searches up the parents for the nearest controller.
 */
using UnityEngine;

public class EffectItemBase : MonoBehaviour {


	public virtual void Start() {
	
	}
	
	public virtual void OnInit() {
		
	}
	public virtual void OnPlay() {
		
	}
	
	public EffectController GetCurEffectController() {
		return GetEffectController(transform);
	}
	
	public EffectController GetEffectController(Transform trans) {
		EffectController eff = trans.GetComponent<EffectController>();
		if (eff == null)
			eff = GetEffectController(trans.parent);
		return eff;
	}
}
