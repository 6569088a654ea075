/*
 * Stretches this mesh along local z so that it spans the distance from the controller to its
 * target, and raises the texture's V tiling by the same factor, so the texture repeats instead of
 * stretching.
 */
using UnityEngine;

[AddComponentMenu("Tank/Effect/EffectTiling")]
public class EffectTiling : EffectItemBase {
	
	private MeshFilter _meshFilter;
	public override void OnInit() {
		EffectController eff = GetCurEffectController();
		if(eff) {
			_meshFilter = GetComponent<MeshFilter>();
			//tiling UV
			if(_meshFilter) {
				Vector3 meshSize = Vector3.Scale(_meshFilter.mesh.bounds.size,transform.localScale);
				float dis = Vector3.Distance( eff.GetEffectTargetPos(),eff.transform.position);
				// A mesh 2 units deep at distance 10 gives 5: z scale times 5, and a V tiling of 1
				// becomes 5.
				float tilingPer = dis / meshSize.z ;
				transform.localScale = Vector3.Scale(transform.localScale,new Vector3(1,1,tilingPer));
				tilingPer*=renderer.material.mainTextureScale.y;
				renderer.material.mainTextureScale = new Vector2(renderer.material.mainTextureScale.x,tilingPer);
			}
		}
		base.OnInit();

	}
	
	/// <summary>
	/// Reading MeshFilter.mesh makes a per-object copy, so that copy is destroyed with this
	/// component.
	/// </summary>
	void OnDestroy() {
		if(_meshFilter) {
			Destroy(_meshFilter.mesh);
		}
	}
}
