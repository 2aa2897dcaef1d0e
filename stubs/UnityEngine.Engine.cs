/*
 * Stand-in for the Unity engine's player loop: Engine.Tick(deltaTime) runs one frame (fixed steps
 * with FixedUpdate, rigidbody motion and contacts, Start, Update, coroutines, invokes, tweens, LateUpdate,
 * then destroys and a requested scene load). The program that hosts the scripts calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target; public string method; public float time, rate;
			public Invocation(MonoBehaviour target, string method, float time, float rate) { this.target = target; this.method = method; this.time = time; this.rate = rate; }
		}

		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<Invocation> sInvokes = new List<Invocation>();
		internal static bool sInstantiating;
		static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
		static float sFixedTime;
		internal static string sSceneToLoad;

		/// <summary>Runs between Update and LateUpdate (the tween library hooks in here).</summary>
		public static event Action<float> onTween;
		/// <summary>Raised when a scene has been loaded, with its name.</summary>
		public static event Action<string> onSceneLoaded;
		/// <summary>Raised by Reset, so libraries on the frame loop can drop what they hold.</summary>
		public static event Action onReset;

		public static void Reset()
		{
			foreach (var root in GameObject.sRoots.ToArray()) DestroyNow(root);
			GameObject.sRoots.Clear();
			sCoroutines.Clear(); sInvokes.Clear(); sDestroys.Clear();
			sSceneToLoad = null;
			Time.time = 0f; Time.timeScale = 1f;
			sFixedTime = 0f;
			onTween = null; onSceneLoaded = null;
			onReset?.Invoke();
		}

		public static void Tick(float deltaTime)
		{
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			while (sFixedTime + Time.fixedDeltaTime <= Time.time) {
				sFixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				foreach (var body in Behaviours<Rigidbody>()) body.Step(Time.fixedDeltaTime);
				Physics.Simulate();
				foreach (var co in sCoroutines.ToArray()) {
					if (co.waitFor is WaitForFixedUpdate) { co.waitFor = null; Step(co); }
				}
			}
			foreach (var b in Behaviours<MonoBehaviour>()) {
				if (!b.started && b.enabled && b.awoken) { b.started = true; Call(b, "Start"); }
			}
			Broadcast("Update");
			foreach (var co in sCoroutines.ToArray()) {
				if (Ready(co)) Step(co);
			}
			foreach (var inv in sInvokes.Where(i => i.time <= Time.time).ToArray()) {
				if (inv.rate > 0f) inv.time += inv.rate; else sInvokes.Remove(inv);
				if (inv.target) Call(inv.target, inv.method);
			}
			onTween?.Invoke(deltaTime);
			Broadcast("LateUpdate");
			foreach (var d in sDestroys.Where(d => d.Value <= Time.time).ToArray()) {
				sDestroys.Remove(d);
				DestroyNow(d.Key);
			}
			if (sSceneToLoad != null) LoadScene();
		}

		public static void Focus(bool focus) { BroadcastAll("OnApplicationFocus", focus); }

		static void LoadScene()
		{
			string scene = sSceneToLoad;
			sSceneToLoad = null;
			foreach (var root in GameObject.sRoots.ToArray()) {
				if (!root.keepOnLoad) DestroyNow(root);
			}
			// A scene is built by adding the script type whose full name equals the scene name to
			// a new object of that name. No scene asset is read, and an unknown name gives an
			// empty object.
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(scene)).FirstOrDefault(t => t != null);
			var go = new GameObject(scene);
			if (type != null) go.AddComponent(type);
			onSceneLoaded?.Invoke(scene);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.waitFor) {
				case null: return true;
				case WaitForSeconds w: return Time.time >= w.until;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case Coroutine inner: return inner.done;
				// Any other yielded value, such as a number, leaves the coroutine waiting for
				// good, whereas Unity resumes it on a later frame.
				default: return false;
			}
		}

		internal static void Step(Coroutine co)
		{
			// Coroutines end here only when their owner is destroyed. Deactivating the owner's
			// GameObject leaves them running, while Unity stops them.
			if (!co.owner) { sCoroutines.Remove(co); return; }
			co.waitFor = null;
			while (co.stack.Count > 0) {
				var top = co.stack.Peek();
				if (!top.MoveNext()) { co.stack.Pop(); continue; }
				var current = top.Current;
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
				co.waitFor = current;
				return;
			}
			co.done = true;
			sCoroutines.Remove(co);
		}

		static IEnumerable<T> Behaviours<T>() where T : Behaviour
		{
			return GameObject.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(b => b.enabled && !b.destroyed).ToList();
		}

		static void Broadcast(string method)
		{
			foreach (var b in Behaviours<MonoBehaviour>()) {
				if (b && b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, method);
			}
		}

		static void BroadcastAll(string method, object arg)
		{
			foreach (var b in Behaviours<MonoBehaviour>()) Call(b, method, arg);
		}

		internal static void Call(Component c, string method, object arg = null)
		{
			var m = Find(c.GetType(), method);
			if (m == null) return;
			var parameters = m.GetParameters();
			object ret;
			try {
				ret = m.Invoke(c, parameters.Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (ret is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
		}

		static MethodInfo Find(Type type, string method)
		{
			if (sMethods.TryGetValue((type, method), out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
			}
			return sMethods[(type, method)] = found;
		}

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour mb) {
				if (mb.awoken) return;
				mb.awoken = true;
			}
			if (c is Behaviour b) {
				Call(c, "Awake");
				if (b.enabled && c) Call(c, "OnEnable");
			}
		}

		internal static void WakeTree(GameObject go)
		{
			foreach (var t in go.transform.Walk()) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.components.ToArray()) Awake(c);
			}
		}

		internal static void Destroy(Object o, float t)
		{
			sDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + Math.Max(t, 0f)));
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go) {
				foreach (var t in go.transform.Walk().Reverse()) {
					foreach (var c in t.gameObject.components) {
						// Only OnDestroy is sent, here and for a single component below; Unity
						// first sends OnDisable to an enabled behaviour on an active object.
						if (!c.destroyed && c is MonoBehaviour) Call(c, "OnDestroy");
						c.destroyed = true;
					}
					t.gameObject.destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				else GameObject.sRoots.Remove(go);
			} else if (o is Component c) {
				if (c is MonoBehaviour) Call(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
			sCoroutines.RemoveAll(co => !co.owner);
			sInvokes.RemoveAll(i => !i.target);
		}
	}

	public static class Time
	{
		public static float time, deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
