/*
 * Stand-in for DOTween (DG.Tweening): a small working replacement of the called members. Each tween
 * moves its value from the start to the end over its duration on the engine's frame loop (scaled
 * time unless SetUpdate(true)), with the called eases, loops, delay, relative ends, OnComplete and
 * RotateMode.Fast's shortest route.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// This stub has five eases, while DOTween's Ease enum has many more.
	/// </summary>
	public enum Ease { Linear, InSine, OutSine, InOutSine, OutBack }
	public enum LoopType { Restart, Yoyo, Incremental }
	/// <summary>
	/// This stub has two rotate modes, while DOTween also has WorldAxisAdd and LocalAxisAdd.
	/// </summary>
	public enum RotateMode { Fast, FastBeyond360 }

	public class Tweener
	{
		internal object target;
		internal Func<Vector3> getter;
		internal Action<Vector3> setter;
		internal Vector3 from, to;
		internal float duration, delay, elapsed;
		internal int loops = 1, loop;
		internal bool relative, independent, started, shortest;
		/// <summary>
		/// New tweens default to OutSine in this stub, while DOTween's default ease is OutQuad.
		/// </summary>
		internal Ease ease = Ease.OutSine;
		internal LoopType loopType;
		internal Action onComplete;

		public Tweener SetEase(Ease value) { ease = value; return this; }
		public Tweener SetLoops(int value, LoopType type = LoopType.Restart) { loops = value; loopType = type; return this; }
		public Tweener SetRelative() { relative = true; return this; }
		public Tweener SetDelay(float value) { delay = value; return this; }
		public Tweener SetUpdate(bool isIndependentUpdate) { independent = isIndependentUpdate; return this; }
		public Tweener OnComplete(Action action) { onComplete = action; return this; }

		static float Shortest(float turn) { return Mathf.Repeat(turn + 180f, 360f) - 180f; }

		static float Evaluate(Ease ease, float t)
		{
			switch (ease) {
				case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
				case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case Ease.OutBack: { const float c = 1.70158f; float u = t - 1f; return 1f + (c + 1f) * u * u * u + c * u * u; }
				default: return t;
			}
		}

		/// <summary>Advances the tween; false once it has finished.</summary>
		internal bool Step(float scaledDelta, float unscaledDelta)
		{
			if (target is UnityEngine.Object o && !o) return false;
			float dt = independent ? unscaledDelta : scaledDelta;
			if (delay > 0f) { delay -= dt; if (delay > 0f) return true; dt = -delay; delay = 0f; }
			if (!started) {
				started = true;
				from = getter();
				if (relative) to = from + to;
				// RotateMode.Fast turns by the shortest route, never more than 180 degrees an axis.
				if (shortest) to = from + new Vector3(Shortest(to.x - from.x), Shortest(to.y - from.y), Shortest(to.z - from.z));
			}
			elapsed += dt;
			while (true) {
				float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
				bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
				float k = Evaluate(ease, back ? 1f - t : t);
				setter(from + (to - from) * k);
				if (t < 1f) return true;
				loop++;
				if (loops >= 0 && loop >= loops) {
					onComplete?.Invoke();
					return false;
				}
				elapsed -= duration;
				if (loopType == LoopType.Incremental) { var d = to - from; from = to; to += d; }
				if (duration <= 0f) return true;
			}
		}
	}

	public class DOTweenPath : MonoBehaviour
	{
		public bool playing { get; private set; }
		/// <summary>
		/// DOPlay only sets playing here, while DOTween's DOTweenPath moves its object along the
		/// path.
		/// </summary>
		public void DOPlay() { playing = true; }
	}

	public static class DOTween
	{
		static readonly List<Tweener> sTweens = new List<Tweener>();
		static bool sHooked;

		static DOTween() { Engine.onReset += () => { sTweens.Clear(); sHooked = false; }; }

		internal static Tweener Add(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration, bool shortest = false)
		{
			if (!sHooked) {
				sHooked = true;
				Engine.onTween += Update;
			}
			var t = new Tweener { target = target, getter = getter, setter = setter, to = to, duration = duration, shortest = shortest };
			sTweens.Add(t);
			return t;
		}

		static void Update(float unscaledDelta)
		{
			foreach (var t in sTweens.ToArray()) {
				if (sTweens.Contains(t) && !t.Step(unscaledDelta * Time.timeScale, unscaledDelta)) sTweens.Remove(t);
			}
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Add(null, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
		}

		public static int Kill(object target)
		{
			return sTweens.RemoveAll(t => t.target == target || (target is Component c && t.target == c.gameObject));
		}
	}

	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target) { return DOTween.Kill(target); }

		public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) { return DOTween.Add(t, () => t.localPosition, v => t.localPosition = v, to, duration); }
		public static Tweener DOLocalMoveX(this Transform t, float to, float duration) { return DOTween.Add(t, () => new Vector3(t.localPosition.x, 0, 0), v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), new Vector3(to, 0, 0), duration); }
		public static Tweener DOLocalMoveY(this Transform t, float to, float duration) { return DOTween.Add(t, () => new Vector3(t.localPosition.y, 0, 0), v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), new Vector3(to, 0, 0), duration); }
		public static Tweener DOLocalMoveZ(this Transform t, float to, float duration) { return DOTween.Add(t, () => new Vector3(t.localPosition.z, 0, 0), v => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v.x), new Vector3(to, 0, 0), duration); }
		public static Tweener DOScale(this Transform t, float to, float duration) { return DOTween.Add(t, () => t.localScale, v => t.localScale = v, Vector3.one * to, duration); }
		public static Tweener DOLocalRotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast) { return DOTween.Add(t, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v.x, v.y, v.z), to, duration, mode == RotateMode.Fast); }
		public static Tweener DORotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast) { return DOTween.Add(t, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v.x, v.y, v.z), to, duration, mode == RotateMode.Fast); }
		public static Tweener DOFade(this CanvasGroup g, float to, float duration) { return DOTween.Add(g, () => new Vector3(g.alpha, 0, 0), v => g.alpha = v.x, new Vector3(to, 0, 0), duration); }
		public static Tweener DOFillAmount(this Image i, float to, float duration) { return DOTween.Add(i, () => new Vector3(i.fillAmount, 0, 0), v => i.fillAmount = v.x, new Vector3(to, 0, 0), duration); }
	}
}

// The scripts' using lines name these namespaces; nothing in them is called.
namespace DG.Tweening.Core { class Names { } }
namespace DG.Tweening.Core.Enums { class Names { } }
