/*
 * Tests for EffectController and its item components. Each test builds a small GameObject tree
 * under a controller, then either runs frames with Engine.Step or calls the Play and Stop methods
 * directly, and checks the resulting activity, transforms and materials. The tests share static
 * engine state and static delegates, so parallel runs are disabled for the assembly. MapItemTests
 * reuses the Node and Near helpers.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//Each test builds its objects, lets the stand-in's frame loop run the scripts and checks what they did.
public class EffectTests : IDisposable {
	public EffectTests() {
		// xUnit creates a new instance for every test, so this reset runs before each one.
		Engine.Reset();
	}

	public void Dispose() {
		// IsQualityValidate is static, so a hook left by the quality test would keep refusing
		// Best-quality effects in every later test.
		EffectController.IsQualityValidate = null;
	}

	/// <summary>
	/// The if uses GameObject's bool conversion, so a null parent leaves the node at the root.
	/// </summary>
	internal static GameObject Node(string name, GameObject parent = null) {
		GameObject go = new GameObject(name);
		if(parent)
			go.transform.parent = parent.transform;
		return go;
	}

	internal static void Near(Vector3 expected, Vector3 actual) {
		// Relies on UnityEngine's Vector3 == operator, which compares approximately, so small
		// float errors from rotations still pass.
		Assert.True(expected == actual, "expected " + expected + ", got " + actual);
	}

	/// <summary>
	/// Tests that pass true expect the controller to play by itself once frames run; the others
	/// call a Play method themselves.
	/// </summary>
	static EffectController Controller(bool playOnStart = false) {
		EffectController eff = Node("Effect").AddComponent<EffectController>();
		eff.IsSetPlayOnStart = playOnStart;
		return eff;
	}

	/// <summary>
	/// The mesh bounds get the given size, and the filter and renderer are added before T, so both
	/// already exist for whatever T reads from them.
	/// </summary>
	static T Mesh<T>(EffectController eff, Vector3 size) where T : EffectItemBase {
		GameObject go = Node("Mesh", eff.gameObject);
		Mesh mesh = new Mesh();
		mesh.bounds = new Bounds(Vector3.zero, size);
		go.AddComponent<MeshFilter>().mesh = mesh;
		go.AddComponent<Renderer>();
		return go.AddComponent<T>();
	}

	[Fact]
	public void StartStopsTheTreeSetsPlayOnAwakeAndPlaysIt() {
		// silent has IsPlayOnStart cleared after creation, so its playing sound and its light are
		// expected to end up stopped, non-autoplaying and disabled.
		EffectController silent = Controller(true);
		silent.IsPlayOnStart = false;
		AudioSource playing = Node("Sound", silent.gameObject).AddComponent<AudioSource>();
		playing.Play();
		Light light = playing.gameObject.AddComponent<Light>();
		EffectController eff = Controller(true);
		GameObject child = Node("Child", Node("Node", eff.gameObject));
		child.AddComponent<Animation>().clip = new AnimationClip();
		child.transform.animation.playAutomatically = false;
		ParticleSystem particles = child.AddComponent<ParticleSystem>();
		particles.playOnAwake = false;
		child.AddComponent<AudioSource>();
		EffectPlayAnim disabled = child.AddComponent<EffectPlayAnim>();
		disabled.AnimTarget = Node("Kept").transform;
		disabled.AnimationClip = new AnimationClip();
		disabled.enabled = false;

		// A single frame is enough for both controllers to start.
		Engine.Step();

		Assert.False(playing.isPlaying);
		Assert.False(playing.playOnAwake);
		Assert.False(light.enabled);
		Assert.True(child.transform.animation.isPlaying && particles.isPlaying && child.transform.audio.isPlaying);
		Assert.True(particles.playOnAwake && child.transform.animation.playAutomatically);
		// The EffectPlayAnim is disabled, so no Animation should appear on its target.
		Assert.Null(disabled.AnimTarget.animation);
	}

	[Fact]
	public void QualityShowsOrHidesNodesAndRefusedEffectsAreDestroyed() {
		EffectController eff = Controller();
		// The text before '@' is read as a quality level: '1@' nodes show at low quality, '2@'
		// nodes only at high quality, and unprefixed nodes stay inactive.
		GameObject always = Node("1@Always", eff.gameObject);
		always.SetActive(false);
		GameObject high = Node("2@High", eff.gameObject);
		GameObject other = Node("Other", eff.gameObject);
		other.SetActive(false);
		eff.PlayLowQuality();
		Assert.True(always.activeSelf);
		Assert.False(high.activeSelf);
		Assert.False(other.activeSelf);
		eff.PlayHighQuality();
		Assert.True(high.activeSelf);

		EffectController refused = Controller(true);
		refused.QualityRequired = QualityRequired.Best;
		EffectController recycled = null;
		refused.OnDestroy = e => recycled = e;
		// The hook accepts only qualities below Best, so on the first frame the refused controller
		// hands itself to OnDestroy and is destroyed.
		EffectController.IsQualityValidate = q => q < QualityRequired.Best;
		Engine.Step();
		Assert.Same(refused, recycled);
		Assert.False(refused);
	}

	[Fact]
	public void AfterDestroyTimeTheCallbackRunsAndAutoDestroyRemovesTheEffect() {
		int calls = 0;
		EffectController auto = Controller(true);
		auto.DestroyTime = 0.5f;
		EffectController kept = Controller(true);
		kept.DestroyTime = 0.5f;
		kept.IsAutoDestroy = false;
		auto.OnDestroy = kept.OnDestroy = e => calls++;
		// After 25 frames DestroyTime 0.5 has not yet passed; on the 26th it has, and both
		// callbacks fire in that frame.
		Engine.Step(25);
		Assert.Equal(0, calls);
		Engine.Step();
		Assert.Equal(2, calls);
		Assert.False(auto);
		// With IsAutoDestroy false the callback still runs, but the object survives.
		Assert.True(kept);
	}

	[Fact]
	public void TheEffectTurnsToItsTargetAndKeepsToTheGround() {
		EffectController toTransform = Controller();
		toTransform.transform.position = new Vector3(0, 2, 0);
		toTransform.IsOnGround = true;
		toTransform.EffectTarget = Node("Target").transform;
		toTransform.EffectTarget.position = new Vector3(5, 0, 0);
		EffectController none = Controller();
		none.transform.position = new Vector3(1, 0, 0);
		toTransform.PlayHighQuality();
		none.PlayHighQuality();
		// The effect starts at height 2 and the target is 5 units away on the ground. The point 5
		// along forward only reaches (5,0,0) if the effect drops to y 0 and faces +x; a downward
		// tilt from (0,2,0) would miss it.
		Near(new Vector3(5, 0, 0), toTransform.transform.position + toTransform.transform.forward * 5);
		// With no target, the effect keeps the default forward (0,0,1).
		Near(new Vector3(0, 0, 1), none.transform.forward);
	}

	[Fact]
	public void StopStopsTheTreeButNotUnderADelay() {
		EffectController eff = Controller();
		GameObject node = Node("Node", eff.gameObject);
		node.AddComponent<Animation>().clip = new AnimationClip();
		node.AddComponent<ParticleSystem>();
		node.AddComponent<AudioSource>();
		ParticleSystem delayed = Node("Delayed", Node("Delay", eff.gameObject)).AddComponent<ParticleSystem>();
		// The EffectDelay on the delayed node's parent is expected to keep Stop from reaching that
		// subtree.
		delayed.transform.parent.gameObject.AddComponent<EffectDelay>();
		eff.PlayHighQuality();
		// Started by hand so that Stop has something running to leave alone.
		delayed.Play();
		eff.Stop();
		Assert.False(node.transform.animation.isPlaying || node.transform.particleSystem.isPlaying || node.transform.audio.isPlaying);
		Assert.True(delayed.isPlaying);
	}

	[Fact]
	public void PlayAsDesignerPlaysTheTree() {
		EffectController eff = Controller();
		ParticleSystem particles = Node("Node", eff.gameObject).AddComponent<ParticleSystem>();
		eff.PlayAsDesigner();
		Assert.True(particles.isPlaying);
	}

	[Fact]
	public void DelaysPlayLateNestTheirOwnTimersHideAndCanBeStopped() {
		EffectController eff = Controller(true);
		EffectDelay delay = Node("Delay", eff.gameObject).AddComponent<EffectDelay>();
		// The 0.2 s delay has not fired after 10 frames but fires on the 11th. The nested delay
		// counts its own 0.2 s from that point, so its sound waits 10 more frames.
		delay.DelayTime = 0.2f;
		delay.DestroyTime = 1;
		delay.EffectChild = true;
		ParticleSystem child = Node("Child", delay.gameObject).AddComponent<ParticleSystem>();
		EffectDelay nested = Node("Nested", delay.gameObject).AddComponent<EffectDelay>();
		nested.DelayTime = 0.2f;
		AudioSource nestedSound = nested.gameObject.AddComponent<AudioSource>();
		Engine.Step(10);
		Assert.False(child.isPlaying);
		Engine.Step();
		Assert.True(child.isPlaying);
		Assert.False(nestedSound.isPlaying);
		Engine.Step(10);
		Assert.True(nestedSound.isPlaying);
		// After 51 frames in all, DestroyTime 1 has passed and the delay node is expected to be
		// hidden.
		Engine.Step(30);
		Assert.False(delay.gameObject.activeSelf);

		child.Stop();
		// Begin followed at once by Stop cancels the pending play: 60 frames later the child has
		// not started, and the node, hidden before, is active again.
		delay.Begin();
		delay.Stop();
		Engine.Step(60);
		Assert.False(child.isPlaying);
		Assert.True(delay.gameObject.activeSelf);
	}

	[Fact]
	public void DisableGameObjectShowsItsTargetOnInitAndHidesItOnPlay() {
		EffectController eff = Controller(true);
		EffectDelay delay = Node("Delay", eff.gameObject).AddComponent<EffectDelay>();
		delay.DelayTime = 0.1f;
		EffectDisableGameObject item = delay.gameObject.AddComponent<EffectDisableGameObject>();
		item.Target = Node("Target").transform;
		item.Target.gameObject.SetActive(false);
		// The first frame initialises the item, which shows its hidden target; the 0.1 s delay
		// then fires within 5 more frames, and playing hides the target.
		Engine.Step();
		Assert.True(item.Target.gameObject.activeSelf);
		Engine.Step(5);
		Assert.False(item.Target.gameObject.activeSelf);
	}

	//copies laid beside a magnetic piece, and the last one's position
	static int Copies(EffectController eff, out Vector3 last) {
		int count = 0;
		last = Vector3.zero;
		foreach(Transform child in eff.transform) {
			// Copies are found by their name prefix and must not carry EffectMagnetic themselves;
			// last keeps the local position of the final match in hierarchy order.
			if(child.name.StartsWith("Mesh_copy")) {
				Assert.Null(child.GetComponent<EffectMagnetic>());
				count++;
				last = child.localPosition;
			}
		}
		return count;
	}

	[Fact]
	public void MagneticFillsTheDistanceWithStretchedCopies() {
		EffectController far = Controller();
		far.EffectTargetPos = new Vector3(0, 0, 10);
		EffectMagnetic chain = Mesh<EffectMagnetic>(far, Vector3.one);
		EffectController near = Controller();
		near.EffectTargetPos = new Vector3(0, 0, 1.5f);
		EffectMagnetic piece = Mesh<EffectMagnetic>(near, Vector3.one);
		far.PlayHighQuality();
		near.PlayHighQuality();
		// Distance 10 against a 1-unit mesh: the piece stretches to 2 and four copies of length 2
		// fill the rest, the last at local x -8. At distance 1.5 the piece stretches to 1.5 alone
		// and needs no copy.
		Assert.Equal(2, chain.transform.localScale.x, 4);
		Vector3 last;
		Assert.Equal(4, Copies(far, out last));
		Near(new Vector3(-8, 0, 0), last);
		Assert.Equal(1.5f, piece.transform.localScale.x, 4);
		Assert.Equal(0, Copies(near, out last));
	}

	[Fact]
	public void TilingStretchesToTheTargetAndScalesTheTextureToMatch() {
		EffectController eff = Controller();
		eff.EffectTargetPos = new Vector3(0, 0, 10);
		EffectTiling beam = Mesh<EffectTiling>(eff, new Vector3(1, 1, 2));
		beam.renderer.material.mainTextureScale = new Vector2(3, 2);
		eff.PlayHighQuality();
		// Mesh depth 2 and distance 10 give a z scale of 10 / 2 = 5; texture y scale becomes the
		// distance 10, while x keeps its 3.
		Near(new Vector3(1, 1, 5), beam.transform.localScale);
		Assert.Equal(3, beam.renderer.material.mainTextureScale.x, 4);
		Assert.Equal(10, beam.renderer.material.mainTextureScale.y, 4);
	}

	[Fact]
	public void PlayAnimAddsTheAnimationAndPlaysTheClip() {
		EffectController eff = Controller();
		EffectPlayAnim item = Node("Item", eff.gameObject).AddComponent<EffectPlayAnim>();
		item.AnimTarget = Node("Target").transform;
		item.AnimationClip = new AnimationClip();
		item.AnimationClip.name = "Swing";
		eff.PlayHighQuality();
		Animation anim = item.AnimTarget.animation;
		// The clip is registered under its name and also made the default clip before it plays.
		Assert.Same(item.AnimationClip, anim.GetClip("Swing"));
		Assert.Same(item.AnimationClip, anim.clip);
		Assert.True(anim.isPlaying);
	}

	[Fact]
	public void PlayEffectAndStopEffectDriveAnotherController() {
		EffectController other = Controller();
		ParticleSystem particles = Node("Node", other.gameObject).AddComponent<ParticleSystem>();
		EffectController player = Controller();
		Node("Play", player.gameObject).AddComponent<EffectPlayEffect>().EffectController = other;
		EffectController stopper = Controller();
		Node("Stop", stopper.gameObject).AddComponent<EffectStopEffect>().EffectController = other;
		// player starts the other controller's tree through EffectPlayEffect, and stopper then
		// stops it through EffectStopEffect.
		player.PlayHighQuality();
		Assert.True(particles.isPlaying);
		stopper.PlayHighQuality();
		Assert.False(particles.isPlaying);
	}

	[Fact]
	public void RigidbodyTakesItsDefaultOnStartAndInitAndItsSetStateOnPlay() {
		EffectController eff = Controller();
		EffectDelay delay = Node("Delay", eff.gameObject).AddComponent<EffectDelay>();
		delay.DelayTime = 0.1f;
		EffectRigidbody item = delay.gameObject.AddComponent<EffectRigidbody>();
		Engine.Step();
		// By the first frame the item has a kinematic Rigidbody; Play puts that default back, and
		// the set state, non-kinematic, applies once the 0.1 s delay fires.
		Assert.True(item.rigidbody.isKinematic);
		item.rigidbody.isKinematic = false;
		eff.PlayHighQuality();
		Assert.True(item.rigidbody.isKinematic);
		Engine.Step(10);
		Assert.False(item.rigidbody.isKinematic);
	}

	[Fact]
	public void RotTurnsEachFrameOnceItHasPlayedInSelfOrWorldMode() {
		EffectController eff = Controller();
		EffectRot self = Node("Self", eff.gameObject).AddComponent<EffectRot>();
		self.RotSpeedSelf = new Vector3(0, 90, 0);
		EffectRot world = Node("World", eff.gameObject).AddComponent<EffectRot>();
		world.RotType = EffectRot.EffectRotType.EffectRotWorld;
		world.RotSpeedWorld = 90;
		// Both items start pitched 90 degrees about x, so forward points down at (0,-1,0).
		self.transform.Rotate(new Vector3(90, 0, 0));
		world.transform.Rotate(new Vector3(90, 0, 0));
		// Ten frames before any Play must leave self unturned.
		Engine.Step(10);
		Near(new Vector3(0, -1, 0), self.transform.forward);
		eff.PlayHighQuality();
		// 50 frames at 90 degrees per second make a quarter turn. Self spins about its local y, so
		// forward goes to (1,0,0); world turns about world y, so forward stays down and up moves
		// to (1,0,0).
		Engine.Step(50);
		Near(new Vector3(1, 0, 0), self.transform.forward);
		Near(new Vector3(0, -1, 0), world.transform.forward);
		Near(new Vector3(1, 0, 0), world.transform.up);
	}

	[Fact]
	public void UVAnimScrollsBySpeedTimesTimeAndWrapsAroundOne() {
		EffectUVAnim uv = Node("Ring").AddComponent<EffectUVAnim>();
		uv.gameObject.AddComponent<Renderer>();
		uv.UVMoveSpeedY = -0.5f;
		Engine.Step(10);
		// -0.5 per second over 10 frames gives -0.1 on y; x is expected at 0.4 even though only
		// the y speed was set.
		Assert.Equal(0.4f, uv.renderer.material.mainTextureOffset.x, 4);
		Assert.Equal(-0.1f, uv.renderer.material.mainTextureOffset.y, 4);
		Engine.Step(20);
		// After 30 frames x would reach 1.2 and wraps back to about 0.2.
		Assert.InRange(uv.renderer.material.mainTextureOffset.x, 0.15f, 0.25f);
	}
}
