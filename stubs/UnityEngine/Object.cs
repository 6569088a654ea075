// Stand-in for the Unity engine, not the engine itself: objects, components and the transform
// hierarchy, with only the members that src/ calls. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;

		public virtual string name { get; set; }

		// As in the engine, a destroyed object is false and equal to null.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			if(!a || !b)
				return !a && !b;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Clones a GameObject with its children and components at the original's world pose. The
		/// engine's own components are copied whole, scripts by their public fields. A prefab (an
		/// inactive root) gives an active copy.
		/// </summary>
		public static Object Instantiate(Object original) {
			GameObject go = (GameObject)original;
			Dictionary<Component,Component> copies = new Dictionary<Component,Component>();
			GameObject clone = cloneTree(go, copies);
			foreach(KeyValuePair<Component,Component> pair in copies) {
				for(Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if(f.IsPublic || t.Assembly == typeof(Object).Assembly)
							f.SetValue(pair.Value, f.GetValue(pair.Key));
					}
				}
			}
			clone.name = go.name + "(Clone)";
			clone.transform.localPosition = go.transform.position;
			clone.transform.localRotation = go.transform.rotation;
			clone.transform.localScale = go.transform.localScale;
			if(go.transform.parent == null)
				clone.SetActive(true);
			return clone;
		}

		static GameObject cloneTree(GameObject go, Dictionary<Component,Component> copies) {
			GameObject clone = new GameObject(go.name);
			clone.SetActive(go.activeSelf);
			foreach(Component c in go.components) {
				if(!(c is Transform))
					copies[c] = clone.addComponent(c.GetType(), false);
			}
			foreach(Transform child in go.transform) {
				Transform t = cloneTree(child.gameObject, copies).transform;
				t.setParent(clone.transform);
				t.localPosition = child.localPosition;
				t.localRotation = child.localRotation;
				t.localScale = child.localScale;
			}
			return clone;
		}

		/// <summary>Takes effect at the end of the frame in which the delay runs out.</summary>
		public static void Destroy(Object obj, float t = 0) {
			Engine.destroys.Add(new KeyValuePair<Object,float>(obj, Engine.now + t));
		}

		public static void DestroyImmediate(Object obj) {
			Engine.destroy(obj);
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();

		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }
		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			activeSelf = true;
			transform = (Transform)addComponent(typeof(Transform), false);
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components) {
				if(c is T)
					return (T)c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach(Component c in components) {
				if(c is T)
					found.Add((T)c);
			}
			return found.ToArray();
		}

		/// <summary>Adds first what the type's [RequireComponent] names and the object lacks.</summary>
		public T AddComponent<T>() where T : Component {
			return (T)addComponent(typeof(T), true);
		}

		internal Component addComponent(Type type, bool required) {
			if(required) {
				foreach(RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
					bool present = false;
					foreach(Component c in components)
						present |= r.type.IsInstanceOfType(c);
					if(!present)
						addComponent(r.type, true);
				}
			}
			Component added = (Component)Activator.CreateInstance(type, true);
			added.gameObject = this;
			components.Add(added);
			return added;
		}
	}

	public class Component : Object {
		internal bool started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void Invoke(string methodName, float time) {
			Engine.invokes.Add(new Engine.Call(this, methodName, Engine.now + time));
		}

		public void CancelInvoke(string methodName) {
			Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName);
		}

		/// <summary>Runs to the first yield at once, then one step after each fixed step.</summary>
		public void StartCoroutine(IEnumerator routine) {
			if(routine.MoveNext())
				Engine.coroutines.Add(new KeyValuePair<MonoBehaviour,IEnumerator>(this, routine));
		}
	}

	/// <summary>
	/// Position, rotation and scale relative to the parent; the world pose is worked out up the
	/// chain. Scale is taken along the parent's own axes, with no shear.
	/// </summary>
	public sealed class Transform : Component, IEnumerable {
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		Transform() {
		}

		/// <summary>Keeps the world pose, as the engine does.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				setParent(value);
				position = pos;
				rotation = rot;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
			}
		}

		internal void setParent(Transform value) {
			if(_parent is not null)
				_parent.children.Remove(this);
			_parent = value;
			if(value is not null)
				value.children.Add(this);
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.transformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.inverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : new Quaternion(_parent.rotation.q * localRotation.q); }
			set { localRotation = _parent == null ? value : new Quaternion(System.Numerics.Quaternion.Inverse(_parent.rotation.q) * value.q); }
		}

		internal Vector3 lossyScale {
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		Vector3 transformPoint(Vector3 p) {
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		Vector3 inverseTransformPoint(Vector3 p) {
			Vector3 local = new Quaternion(System.Numerics.Quaternion.Inverse(rotation.q)) * (p - position);
			Vector3 scale = lossyScale;
			return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Vector3 worldPosition) {
			rotation = Quaternion.LookRotation(worldPosition - position);
		}

		/// <summary>Euler angles in degrees, about the object's own axes.</summary>
		public void Rotate(Vector3 eulerAngles) {
			localRotation = new Quaternion(localRotation.q * Quaternion.euler(eulerAngles));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = new Quaternion(System.Numerics.Quaternion.CreateFromAxisAngle(System.Numerics.Vector3.Normalize(axis.n), angle * Mathf.Deg2Rad));
			position = point + turn * (position - point);
			rotation = new Quaternion(turn.q * rotation.q);
		}

		/// <summary>By index, as the engine does, so children added during the loop are visited too.</summary>
		public IEnumerator GetEnumerator() {
			for(int i = 0; i < children.Count; i++)
				yield return children[i];
		}
	}
}
