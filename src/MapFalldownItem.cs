/*
 * When a collider accepted by IsPlayer first enters the trigger, the item is reparented under a
 * new container at its collider's ground-level centre, facing the hitter. Optional replacement
 * meshes are swapped in. falldown copies the settings onto a MapFalldownItem on the container and
 * starts its coroutine. That coroutine tips the container over in fixed steps and then destroys
 * it, together with this item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//only for level editor for show the orgin item,and if item disappeared the gameObject will be destroyed
[ExecuteInEditMode]
[AddComponentMenu("Tank/MapEffect/MapFalldownItem")]
public class MapFalldownItem : MapEffBase {

	public float FalldownSpeedPerSeccond = 90;
	public float DestroyTimeAfterFalldown = 5;
	private bool _isHited = false;
	private GameObject _mapFallDownItemContainer;

	public List<Mesh> meshs;

	void OnTriggerEnter(Collider c) {
		if(!_isHited && IsPlayer!=null && c!=null && IsPlayer(c)) {
			_isHited = true;
			// Both points are flattened to y = 0 so the facing, and with it the fall direction,
			// stays horizontal.
			Vector3 startPos = c.transform.position;
			startPos.y = 0;
			Vector3 endPos = collider.bounds.center;
			endPos.y = 0;

			//change data
			_mapFallDownItemContainer = new GameObject();
			_mapFallDownItemContainer.transform.parent = transform.parent;
			_mapFallDownItemContainer.transform.position = endPos;
			// The container's forward points from the item toward the hitter; with the hitter at
			// (0,0,-5) and the item at the origin, forward is -z.
			_mapFallDownItemContainer.transform.rotation = Quaternion.LookRotation(startPos-endPos);
			_mapFallDownItemContainer.transform.localScale = Vector3.one;
			BoxCollider bc = _mapFallDownItemContainer.GetComponent<BoxCollider>();
			if(!bc)
				bc = _mapFallDownItemContainer.AddComponent<BoxCollider>();
			bc.enabled = false;

			// The meshes in meshs replace those of this object's MeshFilters by index.
			MeshFilter[] mfs =  transform.GetComponents<MeshFilter>();
			for(int i=0;i<mfs.Length;i++) {
				MeshFilter mf = mfs[i];
				// A MeshFilter past the end of meshs keeps its own mesh.
				if(meshs !=null && i < meshs.Count)
					mf.mesh = meshs[i];
			}
			// Setting parent keeps the item's world pose, so it turns about the container's
			// ground-level pivot.
			transform.parent = _mapFallDownItemContainer.transform;
					
			//调整方向做旋转
			Quaternion toRotation = Quaternion.LookRotation(Vector3.up,-_mapFallDownItemContainer.transform.forward);
		
			falldown(toRotation);
		}
		
	}

	void falldown(Quaternion toRotation) {
		PlayEffect();
		if(_mapFallDownItemContainer) {
			MapFalldownItem mapFallDownItem = _mapFallDownItemContainer.GetComponent<MapFalldownItem>();
			if(!mapFallDownItem)
				mapFallDownItem = _mapFallDownItemContainer.AddComponent<MapFalldownItem>();
			mapFallDownItem.DestroyTimeAfterFalldown = DestroyTimeAfterFalldown;
			mapFallDownItem.EffOnHitPref = EffOnHitPref;
			mapFallDownItem.FalldownSpeedPerSeccond = FalldownSpeedPerSeccond;
			mapFallDownItem.MapItemSoundEffMode = MapItemSoundEffMode;
			// Copying _isHited, which is true here, keeps the new component from handling a
			// trigger hit of its own.
			mapFallDownItem._isHited = _isHited;
			mapFallDownItem.StartCoroutine(mapFallDownItem.beginFallDown(toRotation));

		}
	}
	public override MapItemEffMode GetMapItemEffMode ()
	{
		return MapItemEffMode.Falldown;
	}
	IEnumerator beginFallDown(Quaternion toRotation) {
		// Turns FalldownSpeedPerSeccond degrees per second of fixed time; at 90 with a 0.02 s step
		// that is 1.8° per step, so a 90° tip takes 50 steps.
		while(transform.rotation != toRotation) {
			transform.rotation = Quaternion.RotateTowards(transform.rotation,toRotation,FalldownSpeedPerSeccond*Time.fixedDeltaTime);
			yield return new WaitForFixedUpdate();
		}
		// A positive DestroyTimeAfterFalldown leaves the fallen item in place for that many
		// seconds; otherwise it is removed at once.
		if(DestroyTimeAfterFalldown >0) {
			Destroy(gameObject,DestroyTimeAfterFalldown);
		} else {
			Destroy(gameObject);
		}
		yield return new WaitForFixedUpdate();
	}
	
}
