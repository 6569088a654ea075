using System.Collections.Generic;
using UnityEngine;

//Plays the engine's part: builds one effect and one level in code, sets the game's hooks, runs
//frames through the stand-in's loop and prints what the scripts did when it changes.
public static class Program {
	/// <summary>
	/// Counts frames of the loop in Main. Say multiplies it by the fixed step so every printed line
	/// carries the time it happened.
	/// </summary>
	static int frame;
	static List<string> labels = new List<string>();
	static List<System.Func<object>> values = new List<System.Func<object>>();
	static List<string> last = new List<string>();
	static List<GameObject> owners = new List<GameObject>();

	public static void Say(string line) {
		System.Console.WriteLine(string.Format("{0,5:F2}s  {1}", frame * Time.fixedDeltaTime, line));
	}

	//once the owner is destroyed the line is no longer watched
	static void Watch(string label, GameObject owner, System.Func<object> value) {
		// The four lists are parallel: entry i of each belongs to one watched line, so they must
		// only ever grow together.
		labels.Add(label);
		owners.Add(owner);
		values.Add(value);
		// A null last value makes the first Report print every line once.
		last.Add(null);
	}

	static void Report() {
		for(int i = 0; i < labels.Count; i++) {
			// Destroyed objects compare false, so lines whose owner is gone are skipped instead of
			// read.
			if(!owners[i])
				continue;
			string value = values[i]().ToString();
			if(value != last[i])
				Say(labels[i] + ": " + (last[i] = value));
		}
	}

	static GameObject Node(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent ? parent.transform : null;
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component {
		return Node(name, parent).AddComponent<T>();
	}

	static Mesh Box(float x, float y, float z) {
		Mesh mesh = new Mesh();
		mesh.bounds = new Bounds(Vector3.zero, new Vector3(x, y, z));
		return mesh;
	}

	static void Item<T>(GameObject level, float x, float turnZ, GameObject hitPref) where T : MapEffBase {
		GameObject go = Node(typeof(T).Name, level);
		go.transform.position = new Vector3(x, 0.5f, 0);
		go.transform.Rotate(new Vector3(0, 0, turnZ));
		go.AddComponent<BoxCollider>();
		T item = go.AddComponent<T>();
		item.EffOnHitPref = hitPref;
		// Taken before any frame runs, so the angle below is measured from the item's starting
		// orientation.
		Vector3 up = item.transform.up;
		Watch(go.name, level, () => {
			if(!item)
				return "removed";
			// Rounding can push the dot product of two unit vectors just past ±1, where Acos would
			// return NaN.
			float angle = System.MathF.Acos(System.Math.Clamp(Vector3.Dot(up, item.transform.up), -1f, 1f)) * 180 / System.MathF.PI;
			// Under 1° counts as standing and over 89.9° as lying. Anything in between is reported
			// as falling.
			return angle < 1 ? "standing, up " + up : angle > 89.9f ? "lying, tipped " + System.Math.Round(angle) + "°, up " + item.transform.up : "falling";
		});
	}

	public static void Main() {
		//游戏设置的钩子
		EffectController.IsHighQuality = false;
		// Only Best is refused, so this effect, which asks for Good, is kept.
		EffectController.IsQualityValidate = q => q != QualityRequired.Best;
		GameObject vehicle = new GameObject("PlayerVehicle");
		vehicle.transform.position = new Vector3(-6, 0.5f, 0);
		vehicle.AddComponent<BoxCollider>();
		// The player is matched by object identity, so only the vehicle counts.
		MapEffBase.IsPlayer = c => c.gameObject == vehicle;
		int stays = 0;
		MapEffBase.OnMapItemCollisionEnter = (item, c) => Say(item.name + ": collision enter with " + c.collider.name);
		// One counter is shared by all items, so each exit line reports the stays summed since the
		// start, not per item.
		MapEffBase.OnMapItemCollisionStay = (item, c) => stays++;
		MapEffBase.OnMapItemCollisionExit = (item, c) => Say(item.name + ": collision exit after " + stays + " stays");

		//被播放和停止的第二个特效
		EffectController sub = Add<EffectController>(null, "SubEffect");
		// It is not played on start. Trigger plays it, and the EffectStopEffect on Delayed stops
		// it.
		sub.IsPlayOnStart = false;
		// With auto-destroy off, reaching DestroyTime still calls OnDestroy but leaves the object
		// in the scene.
		sub.IsAutoDestroy = false;
		ParticleSystem subParticles = sub.gameObject.AddComponent<ParticleSystem>();

		//特效，按预设中的结构搭建
		EffectController effect = Add<EffectController>(null, "Effect");
		GameObject root = effect.gameObject;
		root.transform.position = new Vector3(0, 1, 0);
		// IsOnGround brings the effect down to y 0 and turns it to its target. From (0,0,0) toward
		// (8,0,6), forward becomes (0.8,0,0.6).
		effect.IsOnGround = true;
		effect.QualityRequired = QualityRequired.Good;
		effect.EffectTarget = Node("Target", null).transform;
		effect.EffectTarget.position = new Vector3(8, 0, 6);
		effect.OnDestroy = e => Say("recycle callback: " + e.name);
		// A 1@ node is shown at either quality, a 2@ node only at high quality.
		ParticleSystem sparks = Add<ParticleSystem>(root, "1@Sparks");
		sparks.gameObject.AddComponent<AudioSource>();
		GameObject smoke = Node("2@Smoke", root);
		smoke.AddComponent<ParticleSystem>();
		smoke.AddComponent<AudioSource>();

		EffectDelay delayed = Add<EffectDelay>(root, "Delayed");
		// Children start 0.5 after the effect plays. Because EffectChild is set, the node hides
		// itself once DestroyTime has run.
		delayed.DelayTime = 0.5f;
		delayed.DestroyTime = 2;
		delayed.EffectChild = true;
		delayed.gameObject.AddComponent<EffectStopEffect>().EffectController = sub;
		ParticleSystem flash = Add<ParticleSystem>(delayed.gameObject, "Flash");
		// A nested delay starts counting only when the outer one plays, so Echo sounds about one
		// second after the effect starts.
		EffectDelay echo = Add<EffectDelay>(delayed.gameObject, "Echo");
		echo.DelayTime = 0.5f;
		AudioSource echoSound = echo.gameObject.AddComponent<AudioSource>();
		EffectRigidbody debris = Add<EffectRigidbody>(delayed.gameObject, "Debris");
		EffectDisableGameObject shield = Add<EffectDisableGameObject>(delayed.gameObject, "Shield");
		// Shell starts hidden. Shield shows it when the effect initialises and hides it again when
		// Delayed plays.
		shield.Target = Node("Shell", shield.gameObject).transform;
		shield.Target.gameObject.SetActive(false);

		EffectTiling beam = Add<EffectTiling>(root, "Beam");
		// The mesh is 2 long in z. Beam stretches its z scale to reach the target.
		beam.gameObject.AddComponent<MeshFilter>().mesh = Box(1, 1, 2);
		beam.gameObject.AddComponent<Renderer>();
		EffectMagnetic chain = Add<EffectMagnetic>(root, "Chain");
		chain.gameObject.AddComponent<MeshFilter>().mesh = Box(1, 1, 1);
		chain.gameObject.AddComponent<Renderer>();
		GameObject ring = Node("Ring", root);
		ring.AddComponent<Renderer>();
		EffectUVAnim uv = ring.AddComponent<EffectUVAnim>();
		uv.UVMoveSpeedX = 0.3f;
		uv.UVMoveSpeedY = -0.5f;
		ring.AddComponent<EffectRot>().RotSpeedSelf = new Vector3(0, 90, 0);
		EffectPlayAnim body = Add<EffectPlayAnim>(root, "Body");
		body.AnimTarget = body.transform;
		body.AnimationClip = new AnimationClip();
		body.AnimationClip.name = "Swing";
		Add<EffectPlayEffect>(root, "Trigger").EffectController = sub;

		//关卡：车辆沿x轴穿过四个物件
		GameObject hitPref = new GameObject("HitSpark");
		hitPref.AddComponent<EffectController>().DestroyTime = 0.5f;
		hitPref.AddComponent<ParticleSystem>();
		hitPref.AddComponent<HitReporter>();
		// Inactive, so the prefab itself never starts. Only the copies spawned at hits do.
		hitPref.SetActive(false);
		GameObject level = new GameObject("Level");
		// The items sit at x −3, 0, 3 and 6 on the vehicle's path. The 90° z turn stands the third
		// item's right axis upright.
		Item<MapDisappearItem>(level, -3, 0, hitPref);
		Item<MapFalldownItem>(level, 0, 0, hitPref);
		Item<MapFalldownNotAlongDirectionItem>(level, 3, 90, hitPref);
		Item<MapFreeseItem>(level, 6, 0, null);

		Watch("Effect position, facing", root, () => root.transform.position + ", " + root.transform.forward);
		Watch("1@Sparks particles, sound", root, () => sparks.isPlaying + ", " + sparks.audio.isPlaying);
		Watch("2@Smoke shown", root, () => smoke.activeSelf);
		Watch("Delayed shown", root, () => delayed.gameObject.activeSelf);
		Watch("Delayed/Flash particles", root, () => flash.isPlaying);
		Watch("Delayed/Echo (nested delay) sound", root, () => echoSound.isPlaying);
		Watch("Delayed/Debris kinematic", root, () => debris.rigidbody.isKinematic);
		Watch("Delayed/Shield/Shell shown", root, () => shield.Target.gameObject.activeSelf);
		Watch("Beam z scale, y tiling", root, () => beam.transform.localScale.z + ", " + beam.renderer.material.mainTextureScale.y);
		Watch("Chain x scale, pieces", root, () => {
			int pieces = 0;
			// Copies take the original's name plus a suffix, so this counts Chain together with
			// its copies.
			foreach(Transform child in root.transform)
				pieces += child.name.StartsWith("Chain") ? 1 : 0;
			return chain.transform.localScale.x + ", " + pieces;
		});
		Watch("Body animation", root, () => body.animation ? body.animation.clip.name + " playing " + body.animation.isPlaying : "none");
		Watch("SubEffect particles", root, () => subParticles.isPlaying);

		System.Console.WriteLine("As the scene was built:");
		Report();
		System.Console.WriteLine("Frames:");
		for(frame = 0; frame < 400; frame++) {
			// At 0.1 per frame the vehicle goes from x −6 to x 34 over 400 frames, passing all
			// four items.
			vehicle.transform.position = vehicle.transform.position + new Vector3(0.1f, 0, 0);
			Engine.Step();
			Report();
			// root turns false once the effect is destroyed, which stops the ring reads.
			if(frame % 50 == 0 && root)
				Say("Ring forward " + ring.transform.forward + ", UV offset " + ring.GetComponent<Renderer>().material.mainTextureOffset);
		}
		Say("Effect left in the scene: " + (bool)root);
	}
}

//打击特效出现时报告位置和播放状态
class HitReporter : MonoBehaviour {
	void Start() {
		Program.Say(name + " at " + transform.position + ", particles playing: " + particleSystem.isPlaying);
	}
}
