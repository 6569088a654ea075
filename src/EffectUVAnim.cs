/*
 * Scrolls the material's main texture offset every frame by UVMoveSpeedX and UVMoveSpeedY units
 * per second.
 */
using UnityEngine;

[AddComponentMenu("Tank/Effect/EffectUVAnim")]
public class EffectUVAnim : EffectItemBase {
	
	//UV动画
	public float UVMoveSpeedX = 2f;
	public float UVMoveSpeedY = 2f;
	
	private Vector2 offset;
	
	private void Update() {
		if(renderer != null && renderer.material != null) {
			// Offsets repeat every whole unit, so wrapping by one keeps the numbers small without
			// changing the look; 1.02 becomes 0.02 before the next step is added.
			if(offset.x >=1.0f)
				offset.x -= 1.0f;
			if(offset.x <=-1.0f)
				offset.x += 1.0f;
			if(offset.y >=1.0f)
				offset.y -= 1.0f;
			if(offset.y <=-1.0f)
				offset.y += 1.0f;
			offset.x += Time.deltaTime*UVMoveSpeedX;
			offset.y += Time.deltaTime*UVMoveSpeedY;
			renderer.material.mainTextureOffset = offset;
		}
	}
}
