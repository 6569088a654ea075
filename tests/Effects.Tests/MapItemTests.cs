/*
 * Tests for map items that the player's vehicle hits. Each test places unit box colliders along x
 * under a Level root, marks some of them as players through the static MapEffBase.IsPlayer hook,
 * runs frames so that contacts occur, and checks each item's reaction. Dispose clears the hook and
 * the three collision callbacks so that none of them carries into the next test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

//The player's vehicle touches map items through the stand-in's contacts.
public class MapItemTests : IDisposable {
	//Records each hit effect that comes up, after its EffectController has started.
	class Spy : MonoBehaviour {
		/// <summary>
		/// Static so the test can find the effect instance made from the prefab, which it never
		/// references directly; the constructor clears it.
		/// </summary>
		public static List<Spy> Started = new List<Spy>();
		void Start() {
			Started.Add(this);
		}
	}

	GameObject level;
	List<GameObject> players = new List<GameObject>();

	public MapItemTests() {
		Engine.Reset();
		level = new GameObject("Level");
		Spy.Started.Clear();
		// Player status comes from membership in this test's list, so a rock touching an item does
		// not count as a player.
		MapEffBase.IsPlayer = c => players.Contains(c.gameObject);
	}

	public void Dispose() {
		MapEffBase.IsPlayer = null;
		MapEffBase.OnMapItemCollisionEnter = MapEffBase.OnMapItemCollisionStay = MapEffBase.OnMapItemCollisionExit = null;
	}

	GameObject Box(string name, float x, bool player = false) {
		// Players sit at the root; items and rocks go under Level. At height 0.5 each unit box
		// rests on y 0, and boxes less than 1 apart on x overlap.
		GameObject go = EffectTests.Node(name, player ? null : level);
		go.transform.position = new Vector3(x, 0.5f, 0);
		go.AddComponent<BoxCollider>();
		if(player)
			players.Add(go);
		return go;
	}

	[Fact]
	public void APlayersTouchPlaysTheHitEffectAtTheItemAndRemovesIt() {
		GameObject prefab = new GameObject("Hit");
		prefab.AddComponent<EffectController>();
		prefab.AddComponent<ParticleSystem>();
		prefab.AddComponent<Spy>();
		// The prefab stays inactive, so its own Spy never starts; only the spawned copy is
		// recorded.
		prefab.SetActive(false);
		MapDisappearItem item = Box("Item", 0).AddComponent<MapDisappearItem>();
		item.EffOnHitPref = prefab;
		MapDisappearItem untouched = Box("Untouched", 10).AddComponent<MapDisappearItem>();
		untouched.EffOnHitPref = prefab;
		Box("Player", 0.5f, true);
		// Rock touches the untouched item but is not a player, so that item stays.
		Box("Rock", 10.5f);

		Engine.Step(2);

		Assert.False(item);
		Assert.True(untouched);
		Spy hit = Assert.Single(Spy.Started);
		// The hit effect appears at the removed item's position.
		EffectTests.Near(new Vector3(0, 0.5f, 0), hit.transform.position);
		Assert.True(hit.particleSystem.isPlaying);
	}

	[Fact]
	public void FalldownTipsAwayFromThePlayerOnceThenIsDestroyed() {
		MapFalldownItem item = Box("Item", 0).AddComponent<MapFalldownItem>();
		item.DestroyTimeAfterFalldown = 1;
		GameObject player = Box("Player", -0.8f, true);
		Engine.Step();
		// The first player contact puts the item under a new parent.
		Transform pivot = item.transform.parent;
		Assert.NotSame(level.transform, pivot);
		// Moving the player away and back must not start a second fall; the parent stays the same.
		player.transform.position = new Vector3(-5, 0.5f, 0);
		Engine.Step(10);
		player.transform.position = new Vector3(-0.8f, 0.5f, 0);
		Engine.Step(45);
		Assert.Same(pivot, item.transform.parent);
		// The player came from -x, so the item tips toward +x and its up axis ends along (1,0,0).
		EffectTests.Near(new Vector3(1, 0, 0), item.transform.up);
		Engine.Step(40);
		// With DestroyTimeAfterFalldown at 1, the item is still alive 40 frames after the tip and
		// gone 20 frames later.
		Assert.True(item);
		Engine.Step(20);
		Assert.False(item);
	}

	[Fact]
	public void NotAlongDirectionTipsAlongItsOwnAxisAwayFromThePlayer() {
		MapFalldownNotAlongDirectionItem fromLeft = Box("FromLeft", 0).AddComponent<MapFalldownNotAlongDirectionItem>();
		MapFalldownNotAlongDirectionItem fromRight = Box("FromRight", 10).AddComponent<MapFalldownNotAlongDirectionItem>();
		fromLeft.DestroyTimeAfterFalldown = fromRight.DestroyTimeAfterFalldown = 0.1f;
		// A 90-degree turn about z stands each item's right axis upright.
		fromLeft.transform.Rotate(new Vector3(0, 0, 90));
		fromRight.transform.Rotate(new Vector3(0, 0, 90));
		Box("Left", -0.8f, true);
		Box("Right", 10.8f, true);
		Engine.Step(50);
		//the item's right axis stood upright and now lies along its up axis, away from the player
		EffectTests.Near(new Vector3(1, 0, 0), fromLeft.transform.rotation * new Vector3(1, 0, 0));
		EffectTests.Near(new Vector3(-1, 0, 0), fromRight.transform.rotation * new Vector3(1, 0, 0));
		Engine.Step(10);
		Assert.False(fromLeft);
		Assert.False(fromRight);
	}

	[Fact]
	public void FreezeIsSolidAndPassesOnThePlayersCollisions() {
		MapFreeseItem item = Box("Item", 0).AddComponent<MapFreeseItem>();
		// The item starts as a trigger and is expected to become solid.
		item.collider.isTrigger = true;
		GameObject player = Box("Player", 0.5f, true);
		Box("Rock", -0.5f);
		List<string> calls = new List<string>();
		MapEffBase.OnMapItemCollisionEnter = (i, c) => calls.Add("enter " + c.collider.name);
		MapEffBase.OnMapItemCollisionStay = (i, c) => calls.Add("stay " + c.collider.name);
		MapEffBase.OnMapItemCollisionExit = (i, c) => calls.Add("exit " + c.collider.name);
		Engine.Step(2);
		player.transform.position = new Vector3(5, 0.5f, 0);
		Engine.Step(2);
		Assert.False(item.collider.isTrigger);
		// Only the player's contacts reach the callbacks; Rock's contact is never reported.
		Assert.Equal(new[] { "enter Player", "stay Player", "exit Player" }, calls);
	}
}
