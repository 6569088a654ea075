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
	private GameObject _mapFallDowmItemContainer;

	public List<Mesh> meshs;

	void OnTriggerEnter(Collider c) {
		// _isHited lets a fall start only once, even when several colliders enter.
		if(!_isHited && IsPlayer!=null && c!=null && IsPlayer(c)) {
			_isHited = true;
			Vector3 startPos = c.transform.position;
			// y is set to 0 on both points so the fall direction is horizontal only: the item tips
			// away from the player.
			startPos.y = 0;
			Vector3 endPos = collider.bounds.center;
			endPos.y = 0;

			//change data
			_mapFallDowmItemContainer = new GameObject();
			_mapFallDowmItemContainer.transform.parent = transform.parent;
			_mapFallDowmItemContainer.transform.position = endPos;
			_mapFallDowmItemContainer.transform.rotation = Quaternion.LookRotation(startPos-endPos);
			_mapFallDowmItemContainer.transform.localScale = Vector3.one;
			BoxCollider bc = _mapFallDowmItemContainer.GetComponent<BoxCollider>();
			if(!bc)
				bc = _mapFallDowmItemContainer.AddComponent<BoxCollider>();
			bc.enabled = false;

			MeshFilter[] mfs =  transform.GetComponents<MeshFilter>();
			for(int i=0;i<mfs.Length;i++) {
				MeshFilter mf = mfs[i];
				// A MeshFilter past the end of meshs keeps its own mesh.
				if(meshs !=null && i < meshs.Count)
					mf.mesh = meshs[i];
			}
			transform.parent = _mapFallDowmItemContainer.transform;
					
			//调整方向做旋转
			Quaternion toRotation = Quaternion.LookRotation(Vector3.up,-_mapFallDowmItemContainer.transform.forward);
		
			falldown(toRotation);
		}
		
	}

	void falldown(Quaternion toRotation) {
		PlayEffect();
		if(_mapFallDowmItemContainer) {
			// The fall runs on a MapFalldownItem on the pivot with the settings copied across,
			// since the whole pivot turns and is later destroyed.
			MapFalldownItem mapFallDownitem = _mapFallDowmItemContainer.GetComponent<MapFalldownItem>();
			if(!mapFallDownitem)
				mapFallDownitem = _mapFallDowmItemContainer.AddComponent<MapFalldownItem>();
			mapFallDownitem.DestroyTimeAfterFalldown = DestroyTimeAfterFalldown;
			mapFallDownitem.EffOnHitPref = EffOnHitPref;
			mapFallDownitem.FalldownSpeedPerSeccond = FalldownSpeedPerSeccond;
			mapFallDownitem.MapItemSoundEffMode = MapItemSoundEffMode;
			// Copies the hit flag, so the pivot's own trigger does not start a second fall.
			mapFallDownitem._isHited = _isHited;
			mapFallDownitem.StartCoroutine(mapFallDownitem.beginFallDown(toRotation));

		}
	}
	public override MapItemEffMode GetMapItemEffMode ()
	{
		return MapItemEffMode.Falldown;
	}
	IEnumerator beginFallDown(Quaternion toRotation) {
		// Exact quaternion equality works because RotateTowards lands exactly on the target once
		// the step covers the remaining angle. At 90°/s a 90° tip takes one second.
		while(transform.rotation != toRotation) {
			transform.rotation = Quaternion.RotateTowards(transform.rotation,toRotation,FalldownSpeedPerSeccond*Time.fixedDeltaTime);
			yield return new WaitForFixedUpdate();
		}
		// A value of zero or less destroys the item as soon as it lands.
		if(DestroyTimeAfterFalldown >0) {
			Destroy(gameObject,DestroyTimeAfterFalldown);
		} else {
			Destroy(gameObject);
		}
		yield return new WaitForFixedUpdate();
	}
	
}
