using UnityEngine;
using EffectTools.Common;

//地图物件的基类，玩家的车辆碰到物件时做出反应
public abstract class MapEffBase : MonoBehaviour {
	//由游戏指定：碰撞体是否为玩家
	public static Func<Collider,bool> IsPlayer;
	//由游戏处理玩家与物件的碰撞
	public static Action<MapEffBase,Collision> OnMapItemCollisionEnter;
	public static Action<MapEffBase,Collision> OnMapItemCollisionStay;
	public static Action<MapEffBase,Collision> OnMapItemCollisionExit;
	
	public GameObject EffOnHitPref;
	public MapItemPhysicMatMode MapItemSoundEffMode;
	
	public abstract MapItemEffMode GetMapItemEffMode();
	
	/// <summary>
	/// Makes the item's collider a trigger, so the player's touch reaches OnTriggerEnter.
	/// </summary>
	protected virtual void Start() {
		if(collider) {
			collider.isTrigger = true;
		}
	}
	
	/// <summary>
	/// Puts a copy of the hit effect at the item; its EffectController plays it on Start.
	/// </summary>
	protected void PlayEffect() {
		if(EffOnHitPref) {
			GameObject eff = Instantiate(EffOnHitPref) as GameObject;
			eff.transform.position = transform.position;
		}
	}
}
