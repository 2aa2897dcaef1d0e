/*
 * Stand-in for the rest of the Unity engine that the scripts call: renderers, animator, particles,
 * cameras and canvas, audio source, materials and shaders (values kept, nothing drawn), application
 * settings, Resources (text assets and placeholder prefabs from the project's Resources folder),
 * PlayerPrefs (a JSON file), WWW (a real HTTP GET) and the inspector attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	public static class Debug
	{
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>From the setting UNITY_LANGUAGE (a SystemLanguage name); English when unset.</summary>
		public static SystemLanguage systemLanguage
		{
			get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English; }
		}
	}

	/// <summary>One pointer (the game turns multi-touch off), which the program that hosts the scripts sets with Pointer.</summary>
	public static class Input
	{
		public static bool multiTouchEnabled = true;
		static bool sHeld;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return button == 0 && sHeld; }
		/// <summary>Holds the pointer down at that screen position, or releases it there.</summary>
		public static void Pointer(bool held, Vector3 position) { sHeld = held; mousePosition = position; }
	}

	public static class Screen { public static int width = 1920, height = 1080; }

	public enum HideFlags { None, DontUnloadUnusedAsset = 32 }
	public class Texture : Object { public HideFlags hideFlags; }
	public class Sprite : Object { }
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
	}

	public static class Shader
	{
		internal static readonly Dictionary<string, object> sGlobals = new Dictionary<string, object>();
		public static void SetGlobalFloat(string name, float value) { sGlobals[name] = value; }
		public static void SetGlobalTexture(string name, Texture value) { sGlobals[name] = value; }
		public static Texture GetGlobalTexture(string name) { return sGlobals.TryGetValue(name, out var t) ? t as Texture : null; }
		public static void DisableKeyword(string keyword) { sGlobals.Remove(keyword); }
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color fogColor;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mMaterial;
		public Material material { get { return mMaterial ?? (mMaterial = new Material()); } set { mMaterial = value; } }
		/// <summary>A unit box around the transform, scaled as the transform is (no meshes here).</summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> mPositions = new List<Vector3>();
		public int positionCount
		{
			get { return mPositions.Count; }
			set { while (mPositions.Count < value) mPositions.Add(Vector3.zero); if (mPositions.Count > value) mPositions.RemoveRange(value, mPositions.Count - value); }
		}
		public void SetPosition(int index, Vector3 position) { mPositions[index] = position; }
	}

	public enum ParticleSystemStopBehavior { StopEmitting }

	public enum ParticleSystemSimulationSpace { Local, World, Custom }

	public class ParticleSystem : Component
	{
		public class MainModule
		{
			public ParticleSystemSimulationSpace simulationSpace;
			public Transform customSimulationSpace;
		}

		public MainModule main { get; } = new MainModule();
		public void Play() { }
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting) { }
	}

	public enum AvatarIKGoal { LeftHand, RightHand }

	public struct AnimatorStateInfo
	{
		public int fullPathHash;
	}

	/// <summary>
	/// Keeps parameters and the current state of layer 0. A state that Play or CrossFade starts
	/// returns to the starting state, drive, once its placeholder clip (one second) has played; a
	/// CrossFade is in transition for its duration.
	/// </summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> mParameters = new Dictionary<int, object>();
		static readonly int sStartState = StringToHash("Base Layer.drive");
		int mState = sStartState;
		float mStateTime, mTransitionEnd;
		public bool applyRootMotion;

		public static int StringToHash(string name)
		{
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void Play(string stateName) { mState = StringToHash("Base Layer." + stateName); mStateTime = Time.time; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); mTransitionEnd = Time.time + transitionDuration; }
		public bool IsInTransition(int layerIndex) { return Time.time < mTransitionEnd; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (Time.time - mStateTime >= 1f) mState = sStartState;
			return new AnimatorStateInfo { fullPathHash = mState };
		}

		public void SetFloat(int id, float value) { mParameters[id] = value; }
		public void SetFloat(int id, float value, float dampTime, float deltaTime) { mParameters[id] = value; }
		public void SetBool(int id, bool value) { mParameters[id] = value; }
		public bool GetBool(int id) { return mParameters.TryGetValue(id, out var v) && (bool)v; }

		public void SetLookAtPosition(Vector3 position) { }
		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool isPlaying;
	}

	/// <summary>A camera with a viewport of Screen's aspect; orthographic size is half its height. Its view takes the transform's position and rotation, not its scale.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get { return GameObject.All().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c); }
		}

		float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return transform.position + transform.rotation * new Vector3((p.x * 2f - 1f) * orthographicSize * aspect, (p.y * 2f - 1f) * orthographicSize, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width, (local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public class CanvasRenderer : Component { }

	/// <summary>
	/// Loads from the project's Resources folder (the Resources folder beside the program, or the
	/// folder that the setting UNITY_RESOURCES names): a text asset from path.txt or path.json, a
	/// blank texture, sprite or material where a placeholder file path.png, .mat ... lies (null where
	/// none does, as in the engine), and placeholder
	/// prefabs from path.prefab. A prefab file has one line an object, indented two spaces a level:
	/// "name: Component Component ...", where "position=x,y,z", "rotation=x,y,z" and "scale=x,y,z" set its
	/// transform, "layer=n" its layer, and any other "field=value" that field of its last component
	/// that has one (the collider's center and size, isTrigger=1, a rigidbody's drag ...).
	/// </summary>
	public static class Resources
	{
		static string root
		{
			get { return Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object)) {
				foreach (var ext in new[] { ".txt", ".json", ".bytes" }) {
					var file = Path.Combine(root, path + ext);
					if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
				}
				return null;
			}
			var dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (typeof(T) == typeof(GameObject) || !Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length == 0) return null;
			var asset = (T)Activator.CreateInstance(typeof(T));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		public static void UnloadAsset(Object asset) { asset.destroyed = true; }

		/// <summary>Builds a new object tree from the placeholder prefab at path; null when there is none.</summary>
		internal static GameObject Spawn(string path)
		{
			var file = Path.Combine(root, path + ".prefab");
			if (!File.Exists(file)) return null;
			var stack = new List<Transform>();
			GameObject top = null;
			Engine.sInstantiating = true;
			try {
				foreach (var line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0)) {
					int depth = (line.Length - line.TrimStart(' ').Length) / 2;
					var parts = line.Trim().Split(':');
					var go = new GameObject(parts[0].Trim());
					if (top == null) top = go;
					else go.transform.SetParent(stack[depth - 1].gameObject.transform, false);
					stack.RemoveRange(depth, stack.Count - depth);
					stack.Add(go.transform);
					if (parts.Length < 2) continue;
					foreach (var typeName in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
						if (typeName.Contains('=')) {
							var xyz = typeName.Split('=', ',').Skip(1).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
							string key = typeName.Split('=')[0];
							if (key == "layer") go.layer = (int)xyz[0];
							else if (key == "scale") go.transform.localScale = new Vector3(xyz[0], xyz[1], xyz[2]);
							else if (key == "rotation") go.transform.localRotation = Quaternion.Euler(xyz[0], xyz[1], xyz[2]);
							else if (key == "position") go.transform.localPosition = new Vector3(xyz[0], xyz[1], xyz[2]);
							else Set(go, key, xyz);
							continue;
						}
						var type = FindType(typeName);
						if (type == null) throw new InvalidDataException(file + ": no component type " + typeName);
						go.AddComponent(type);
					}
				}
			} finally {
				Engine.sInstantiating = false;
			}
			return top;
		}

		/// <summary>Sets the field of that name on the object's last component that has one: a number, a flag (0 or 1) or x,y,z.</summary>
		static void Set(GameObject go, string key, float[] values)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var target = go.components.Last(c => c.GetType().GetField(key, all) != null);
			var field = target.GetType().GetField(key, all);
			object value = field.FieldType == typeof(bool) ? values[0] != 0f : field.FieldType == typeof(Vector3) ? new Vector3(values[0], values[1], values[2]) : (object)values[0];
			field.SetValue(target, value);
		}

		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => new[] { a.GetType(name), a.GetType("UnityEngine." + name), a.GetType("UnityEngine.UI." + name), a.GetType("DG.Tweening." + name) })
				.FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
		}
	}

	/// <summary>Keeps its values in a JSON file (the setting UNITY_PLAYERPREFS names it) across runs.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues;

		static string file
		{
			get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> values
		{
			get {
				if (sValues == null) {
					sValues = File.Exists(file) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return sValues;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void Save() { File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(values)); }
		/// <summary>Drops the values held in memory, so the next read loads the file again (a new run).</summary>
		public static void Reload() { sValues = null; }
	}

	/// <summary>
	/// A real HTTP GET that a coroutine waits on. The setting UNITY_WWW_HOSTS
	/// ("host=address:port;...") sends a named host to another address, such as one on this machine.
	/// </summary>
	public class WWW : CustomYieldInstruction
	{
		readonly System.Threading.Tasks.Task mRequest;
		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			var uri = new UriBuilder(url);
			foreach (var pair in (Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "").Split(';').Where(p => p.Contains('='))) {
				var kv = pair.Split('=');
				if (kv[0] != uri.Host) continue;
				var target = kv[1].Split(':');
				uri.Host = target[0];
				if (target.Length > 1) uri.Port = int.Parse(target[1]);
			}
			mRequest = Get(uri.Uri);
		}

		async System.Threading.Tasks.Task Get(Uri uri)
		{
			try {
				using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) }) {
					var response = await client.GetAsync(uri).ConfigureAwait(false);
					text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public override bool keepWaiting { get { return !mRequest.IsCompleted; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame: a GameObject holding the scene controller of that name.</summary>
		public static void LoadScene(string sceneName) { Engine.sSceneToLoad = sceneName; }
	}
}
