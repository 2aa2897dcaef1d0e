/*
 * Stand-in for the Unity engine's UI module (UnityEngine.UI): the components keep their values;
 * a Button's onClick runs its listeners when Invoke is called.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> mListeners = new List<Action>();
		public void AddListener(Action call) { mListeners.Add(call); }
		public void Invoke() { foreach (var l in mListeners.ToArray()) l(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { }

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public readonly Events.UnityEvent onClick = new Events.UnityEvent();
	}
}
