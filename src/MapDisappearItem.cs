/*
 * When a collider accepted by IsPlayer first enters the trigger, calls PlayEffect and destroys
 * this object; the flag blocks repeats before the destruction takes effect.
 */
using UnityEngine;

[AddComponentMenu("Tank/MapEffect/MapFalldownDisappearItem")]
public class MapDisappearItem : MapEffBase {
	
	private bool _isHited = false;
	
	
 	void OnTriggerEnter(Collider c) {
		if(!_isHited && IsPlayer!=null && c!=null && IsPlayer(c)) {
			_isHited = true;
			PlayEffect();
			Destroy(this.gameObject);
		}
		
	}
	public override MapItemEffMode GetMapItemEffMode ()
	{
		return MapItemEffMode.Disappear;
	}


}
