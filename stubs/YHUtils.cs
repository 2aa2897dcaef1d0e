/*
 * Stand-in for the studio's helper library (YHUtils): a small working replacement of the called
 * members: instantiating placeholder prefabs from Resources, parenting, finding children by name,
 * layer masks by layer name and the root UI canvas.
 */
using System;
using System.Linq;
using UnityEngine;

public static class YHUtils
{
	static readonly string[] sLayers = {
		"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "",
		"Wheel", "Road", "Motor", "Gem", "AccelerationRibbon", "Walker", "Vehicle", "Rocket", "Grenade", "Obstacle", "SlowZone", "Boundary"
	};

	/// <summary>A new copy of the prefab at the Resources path, named as the prefab, awake.</summary>
	public static GameObject Instantiate(string path, Transform parent = null)
	{
		var go = Resources.Spawn(path);
		if (go == null) throw new ArgumentException("No prefab in Resources at " + path);
		go.name = path.Split('/').Last();
		if (parent != null) go.transform.SetParent(parent, false);
		Engine.WakeTree(go);
		return go;
	}

	public static GameObject Instantiate(string path, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		return AddChild(Instantiate(path, parent), parent, localPosition, localRotation, localScale);
	}

	public static GameObject AddChild(GameObject go, Transform parent)
	{
		return AddChild(go, parent, Vector3.zero, Quaternion.identity, Vector3.one);
	}

	public static GameObject AddChild(GameObject go, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		go.transform.localRotation = localRotation;
		go.transform.localScale = localScale;
		return go;
	}

	/// <summary>The first direct child of that name.</summary>
	public static GameObject FindGameObjectByName(GameObject go, string name)
	{
		return go.transform.children.Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
	}

	/// <summary>The first descendant of that name, searched depth first.</summary>
	public static GameObject FindGameObjectByNameInAllChildren(GameObject go, string name)
	{
		return go.transform.Walk().Skip(1).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
	}

	public static T FindComponent<T>(GameObject go, string name)
	{
		var found = FindGameObjectByNameInAllChildren(go, name);
		return found != null ? found.GetComponent<T>() : default(T);
	}

	/// <summary>The layer mask of the named layers.</summary>
	public static int NameToLayer(params string[] names)
	{
		return names.Aggregate(0, (mask, n) => mask | 1 << Array.IndexOf(sLayers, n));
	}

	/// <summary>The first canvas in the scene; one with a RectTransform and its own UI camera is made when there is none.</summary>
	public static Canvas RootCanvas
	{
		get {
			var canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
			if (canvas) return canvas;
			var go = new GameObject("Canvas");
			go.AddComponent<RectTransform>();
			canvas = go.AddComponent<Canvas>();
			canvas.worldCamera = AddChild(new GameObject("UICamera"), canvas.transform).AddComponent<Camera>();
			return canvas;
		}
	}
}
