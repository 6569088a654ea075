/*
 * Turns the item into a solid collider rather than a trigger at Start.
 */
using UnityEngine;

[AddComponentMenu("Tank/MapEffect/MapFreeseItem")]
public class MapFreeseItem : MapEffBase {

	public override MapItemEffMode GetMapItemEffMode ()
	{
		return MapItemEffMode.Freese;
	}
    public ParticleEmitter ParticleEmitter;
	/// <summary>
	/// Overrides Start without calling the base version.
	/// </summary>
	protected override void  Start ()
	{
        if (collider)
        {
            collider.isTrigger = false;
        }
    }

	/// <summary>
	/// Collision enter, stay and exit from colliders that IsPlayer accepts go to the matching
	/// static handlers, and only when both are set.
	/// </summary>
	void OnCollisionEnter(Collision c) {
		if(OnMapItemCollisionEnter !=null && IsPlayer!=null && IsPlayer(c.collider)) {
			OnMapItemCollisionEnter(this,c);
		}
	}
	
	void OnCollisionStay(Collision c) {
		if(OnMapItemCollisionStay !=null && IsPlayer!=null && IsPlayer(c.collider)) {
			OnMapItemCollisionStay(this,c);
		}
	}
	
	void OnCollisionExit(Collision c) {
		if(OnMapItemCollisionExit !=null && IsPlayer!=null && IsPlayer(c.collider)) {
			OnMapItemCollisionExit(this,c);
		}
	}
}
