/*
 * Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
 * behaviours and the transform tree. They work for real; the frame loop that drives them is Engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object o) { Engine.Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { Engine.Destroy(o, t); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			// Unity accepts only root objects here and only warns for a child, keeping nothing.
			// This stub instead marks the root of whatever hierarchy the object sits in.
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in GameObject.All()) {
				if (go.activeInHierarchy) {
					var c = go.GetComponent<T>();
					if (c) return c;
				}
			}
			return null;
		}

		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> sRoots = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool mActive = true;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			sRoots.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy { get { return mActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			mActive = value;
			// Deactivating sends no OnDisable. Reactivating sends no second OnEnable either,
			// because Awake returns early for a MonoBehaviour that has already woken. Unity sends
			// both messages on every change of active state.
			if (value && activeInHierarchy) Engine.WakeTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			if (c is Transform t) {
				// A RectTransform takes the place of the plain transform.
				var old = transform;
				t.CopyFrom(old);
				components[0] = t;
				old.destroyed = true;
				return t;
			}
			components.Add(c);
			if (activeInHierarchy && !Engine.sInstantiating) Engine.Awake(c);
			return c;
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var ret = new List<T>();
			Collect(transform, includeInactive, ret);
			return ret.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> ret)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			ret.AddRange(t.gameObject.GetComponents<T>());
			foreach (var child in t.children.ToArray()) Collect(child, includeInactive, ret);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent) {
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// Calls the named method on every behaviour of this object (how the engine delivers
		/// trigger and collision messages).
		/// </summary>
		public void SendMessage(string method, object value = null)
		{
			// A behaviour without the named method is skipped silently. Unity by default logs an
			// error when a message finds no receiver.
			foreach (var c in components.ToArray()) {
				if (c is Behaviour) Engine.Call(c, method, value);
			}
		}

		/// <summary>
		/// Only an object's plain name is matched, so a path such as "a/b" finds nothing here,
		/// unlike Unity's GameObject.Find.
		/// </summary>
		public static GameObject Find(string name) { return All().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }

		internal static IEnumerable<GameObject> All()
		{
			foreach (var root in sRoots.ToArray()) {
				foreach (var t in root.transform.Walk()) yield return t.gameObject;
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set {
				if (mEnabled == value) return;
				mEnabled = value;
				if (gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal MonoBehaviour owner;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			Engine.sCoroutines.Add(co);
			// The routine starts even on an inactive object, which Unity refuses with an error.
			Engine.Step(co);
			return co;
		}

		public void StopAllCoroutines() { Engine.sCoroutines.RemoveAll(c => c.owner == this); }

		public void Invoke(string method, float time) { Engine.sInvokes.Add(new Engine.Invocation(this, method, Time.time + time, -1f)); }
		public void InvokeRepeating(string method, float time, float rate) { Engine.sInvokes.Add(new Engine.Invocation(this, method, Time.time + time, rate)); }
		public void CancelInvoke(string method) { Engine.sInvokes.RemoveAll(i => i.target == this && i.method == method); }
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform mParent;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyFrom(Transform t)
		{
			localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale;
			mParent = t.mParent;
			children.AddRange(t.children);
			foreach (var c in children) c.mParent = this;
			if (mParent != null) mParent.children[mParent.children.IndexOf(t)] = this;
		}

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform value, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (mParent != null) mParent.children.Remove(this); else GameObject.sRoots.Remove(gameObject);
			mParent = value;
			if (value != null) value.children.Add(this); else GameObject.sRoots.Add(gameObject);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				var ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void SetAsFirstSibling()
		{
			// A root object is left where it is; in Unity it would move to the front of the
			// scene's roots.
			if (mParent == null) return;
			mParent.children.Remove(this);
			mParent.children.Insert(0, this);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal IEnumerable<Transform> Walk()
		{
			yield return this;
			foreach (var c in children.ToArray()) {
				foreach (var t in c.Walk()) yield return t;
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get {
				var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return mParent == null ? local : mParent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.localToWorldMatrix.MultiplyPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.worldToLocalMatrix.MultiplyPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public void LookAt(Vector3 target) { forward = target - position; }
		public void LookAt(Transform target) { LookAt(target.position); }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Only sizeDelta is kept; there are no anchors or pivot, and nothing is laid out.
		/// </summary>
		public Vector2 sizeDelta;
	}
}
