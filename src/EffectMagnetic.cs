using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Tank/Effect/EffectMagnetic")]
public class EffectMagnetic : EffectItemBase {
	
	private MeshFilter _meshFilter;
	private bool _isInited = false;
	private Vector3 _orgLocalScale;
	private List<GameObject> _copies = new List<GameObject>();
	
	/// <summary>
	/// Fills the distance to the target with copies of this mesh laid along local -x, each
	/// stretched so the row ends exactly at the target. Each play starts again from the first scale
	/// and removes the copies of the play before.
	/// </summary>
	public override void OnInit() {
		EffectController eff = GetCurEffectController();
		if(eff) {
			Vector3 effTarPos = eff.GetEffectTargetPos();
			_meshFilter = GetComponent<MeshFilter>();
			//tiling UV
			if(_meshFilter) {
				if(!_isInited) {
					_isInited = true;
					_orgLocalScale = transform.localScale;
				}
				transform.localScale = _orgLocalScale;
				foreach(GameObject copy in _copies)
					Destroy(copy);
				_copies.Clear();
				Vector3 meshSize = Vector3.Scale(_meshFilter.mesh.bounds.size,transform.localScale);
				float dis = Vector3.Distance( effTarPos,eff.transform.position);
				// Divided by 2, so each piece ends up about twice the mesh width. Example:
				// distance 10, width 1 gives 5 pieces, and each is scaled by 10/5 = 2 in x.
				int instCount = (int)(dis/ meshSize.x /2);
				// Keeps at least one piece when the target is closer than two mesh widths; this
				// piece is then stretched or shrunk on its own.
				instCount = Mathf.Clamp(instCount,1,instCount);
				float finalDis = meshSize.x*instCount;
				//重新计算比例
				float newScale = dis/finalDis;
				Vector3 stretchedLocalScale = this.transform.localScale;
				stretchedLocalScale.x*= newScale;
				transform.localScale = stretchedLocalScale;
				//复制出instCount个
				for(int i=1 ;i<instCount;i++) {
					Vector3 newPos = this.transform.localPosition + Vector3.left * meshSize.x * i  * newScale;
					GameObject newInst = Instantiate(this.gameObject) as GameObject;
					EffectMagnetic newMagEff = newInst.GetComponent<EffectMagnetic>();
					//newInst 中不再响应EffectMagnetic
					DestroyImmediate(newMagEff);
					newInst.transform.parent = this.transform.parent;
					newInst.name = this.transform.name + "_copy" + i;
					_copies.Add(newInst);
					newInst.transform.localPosition = newPos;
					newInst.transform.localScale = stretchedLocalScale;
					newInst.transform.localRotation = this.transform.localRotation;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Frees the per-object mesh made when .mesh was read.
	/// </summary>
	void OnDestroy() {
		if(_meshFilter) {
			Destroy(_meshFilter.mesh);
		}
	}
}
