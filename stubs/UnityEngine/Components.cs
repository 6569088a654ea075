// Stand-in for the Unity engine, not the engine itself: the built-in components that src/ uses.
// Nothing is drawn, heard or simulated: animation, particles and sound only record whether they
// play, and a collider is a box along the world axes.
using System.Collections.Generic;

namespace UnityEngine {

	public class AnimationClip : Object {
	}

	public class Animation : Behaviour {
		readonly Dictionary<string,AnimationClip> clips = new Dictionary<string,AnimationClip>();

		public AnimationClip clip;
		public bool playAutomatically = true;
		public bool isPlaying { get; private set; }

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

		public AnimationClip GetClip(string name) {
			AnimationClip found;
			clips.TryGetValue(name, out found);
			return found;
		}

		/// <summary>Plays the default clip; without one nothing plays.</summary>
		public void Play() { isPlaying = clip; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component {
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }

		public void Play(bool withChildren = true) { isPlaying = true; }
		public void Stop(bool withChildren = true) { isPlaying = false; }
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
	}

	public class AudioSource : Behaviour {
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Light : Behaviour {
	}

	public class Material : Object {
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Mesh : Object {
		public Bounds bounds;
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public abstract class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>From the transform's position and scale; rotation is not taken into account.</summary>
		public override Bounds bounds {
			get {
				Vector3 scale = transform.lossyScale;
				Vector3 worldSize = Vector3.Scale(size, scale);
				return new Bounds(transform.position + Vector3.Scale(center, scale), new Vector3(System.Math.Abs(worldSize.x), System.Math.Abs(worldSize.y), System.Math.Abs(worldSize.z)));
			}
		}
	}

	public class Collision {
		public Collider collider { get; private set; }

		internal Collision(Collider other) {
			collider = other;
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic;

		/// <summary>Nothing sleeps here, since no physics runs.</summary>
		public void WakeUp() {
		}
	}
}
