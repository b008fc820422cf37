// Stand-in for DOTween (DG.Tweening, Demigiant asset, not rebuilt): tweens run on the engine clock from Engine.FrameHooks, end after their duration and call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();
	public enum Ease { Unset, Linear, OutQuad, InOutElastic }
	public enum LoopType { Restart, Yoyo }

	public abstract class Tween {
		internal object target;
		internal float duration, elapsed;
		internal int loops = 1, loopsDone;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal Func<Action<float>> setup; // run at the first update: reads the start value, returns the setter for an eased position 0..1
		internal Action<float> apply;
		internal bool killed;

		internal void Apply(float t) {
			if (apply == null) apply = setup();
			if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) t = 1f - t;
			apply(Eased(t));
		}

		float Eased(float t) {
			switch (ease) {
			case Ease.Linear: return t;
			case Ease.InOutElastic:
				if (t <= 0f || t >= 1f) return t;
				float s = 0.1125f, p = 0.45f;
				return t < 0.5f ? -0.5f * (float)Math.Pow(2, 20 * t - 10) * (float)Math.Sin((2 * t - 1 - s) * 2 * Math.PI / p)
					: (float)Math.Pow(2, -20 * t + 10) * (float)Math.Sin((2 * t - 1 - s) * 2 * Math.PI / p) * 0.5f + 1f;
			default: return 1f - (1f - t) * (1f - t);
			}
		}
	}

	public sealed class Tweener : Tween {}

	public static class DOTween {
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween() {
			Engine.FrameHooks.Add(Update);
			Engine.BusyChecks.Add(() => tweens.Exists(t => !t.killed && t.loops >= 0 && !Gone(t)));
		}

		internal static Tweener Add(object target, float duration, Func<Action<float>> setup) {
			var t = new Tweener { target = target, duration = duration, setup = setup };
			tweens.Add(t);
			return t;
		}

		static void Update() {
			foreach (Tween t in tweens.ToArray()) {
				if (t.killed) continue;
				if (Gone(t)) { t.killed = true; continue; }
				t.elapsed += Time.deltaTime;
				while (!t.killed && t.elapsed >= t.duration) {
					t.Apply(1f);
					t.loopsDone++;
					if (t.loops >= 0 && t.loopsDone >= t.loops) { Complete(t); break; }
					t.elapsed = t.duration > 0f ? t.elapsed - t.duration : 0f;
					if (t.duration <= 0f) break;
				}
				if (!t.killed && t.elapsed < t.duration) t.Apply(t.elapsed / t.duration);
			}
			tweens.RemoveAll(t => t.killed);
		}

		static bool Gone(Tween t) { return t.target is UnityEngine.Object o && o == null; } // a destroyed target ends its tweens

		static void Complete(Tween t) {
			t.killed = true;
			if (t.onComplete != null) t.onComplete();
		}

		public static int Kill(object targetOrId, bool complete = false) {
			int n = 0;
			foreach (Tween t in tweens.ToArray()) {
				if (t.killed || !Equals(t.target, targetOrId)) continue;
				n++;
				if (complete && t.loops >= 0) { t.Apply(1f); Complete(t); } else t.killed = true;
			}
			return n;
		}
	}

	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions {
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

		/// <summary>
		/// snapping is ignored here and in DOLocalMoveX and DOLocalMoveY; in DOTween, true rounds
		/// the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return DOTween.Add(target, duration, () => { Vector3 a = target.localPosition; return k => target.localPosition = a + (endValue - a) * k; });
		}
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			return DOTween.Add(target, duration, () => { float a = target.localPosition.x; return k => { Vector3 p = target.localPosition; p.x = a + (endValue - a) * k; target.localPosition = p; }; });
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
			return DOTween.Add(target, duration, () => { float a = target.localPosition.y; return k => { Vector3 p = target.localPosition; p.y = a + (endValue - a) * k; target.localPosition = p; }; });
		}
		/// <summary>
		/// Euler angles are blended one component at a time, so a turn from 350 to 10 degrees
		/// sweeps back through 340 degrees; DOTween's default rotate mode takes the shorter way
		/// round.
		/// </summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) {
			return DOTween.Add(target, duration, () => { Vector3 a = target.eulerAngles; return k => target.eulerAngles = a + (endValue - a) * k; });
		}
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) {
			return DOTween.Add(target, duration, () => { Vector3 a = target.localEulerAngles; return k => target.localEulerAngles = a + (endValue - a) * k; });
		}
		/// <summary>
		/// vibrato is ignored here and in DOShakeScale, where DOTween uses it to set how many
		/// shakes occur; each frame instead picks a fresh random offset in x and y within a range
		/// that shrinks linearly to zero.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10) {
			return DOTween.Add(target, duration, () => { Vector3 a = target.localPosition; return k => target.localPosition = a + Shake(strength * (1f - k)); }).SetEase(Ease.Linear);
		}
		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10) {
			return DOTween.Add(target, duration, () => { Vector3 a = target.localScale; return k => target.localScale = a + Shake(strength * (1f - k)); }).SetEase(Ease.Linear);
		}
		public static Tweener DOColor(this UnityEngine.UI.Image target, Color endValue, float duration) {
			return DOTween.Add(target, duration, () => { Color a = target.color; return k => target.color = new Color(a.r + (endValue.r - a.r) * k, a.g + (endValue.g - a.g) * k, a.b + (endValue.b - a.b) * k, a.a + (endValue.a - a.a) * k); });
		}

		static Vector3 Shake(float s) {
			return new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), 0f);
		}
	}
}
