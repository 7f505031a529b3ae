// Replacement for DOTween (DG.Tweening), written for this game from its calls: the Transform tweens
// its scripts start, run on the engine stand-in's simulated frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public enum Ease {
		OutQuad,
		InOutCubic,
		InOutQuint
	}

	public class Tween {
		internal static readonly List<Tween> running = new List<Tween>();
		readonly Transform target;
		readonly float duration;
		readonly Func<Vector3> get;
		readonly Action<Vector3> set;
		readonly Func<Vector3, float, Vector3> at;
		Ease ease = Ease.OutQuad;
		float elapsed;
		bool started;
		Vector3 start;
		internal bool done;

		// at(start, e) is the value at eased progress e; at(start, 1) is the end value.
		internal Tween(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, float, Vector3> at) {
			this.target = target;
			this.duration = duration;
			this.get = get;
			this.set = set;
			this.at = at;
			running.Add(this);
		}

		public Tween SetEase(Ease ease) {
			this.ease = ease;
			return this;
		}

		public YieldInstruction WaitForCompletion() {
			return new Completion(this);
		}

		internal static void Advance(float dt) {
			foreach (Tween t in running.ToArray()) {
				t.Step(dt);
			}
		}

		void Step(float dt) {
			if (!target) {
				done = true;
			} else {
				if (!started) {
					start = get();
					started = true;
				}
				elapsed += dt;
				float t = elapsed / duration;
				done = t >= 1;
				set(at(start, done ? 1 : Eased(t)));
			}
			if (done) {
				running.Remove(this);
			}
		}

		float Eased(float t) {
			switch (ease) {
			case Ease.InOutCubic:
				return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
			case Ease.InOutQuint:
				return t < 0.5f ? 16 * (float)Math.Pow(t, 5) : 1 - (float)Math.Pow(2 - 2 * t, 5) / 2;
			default:
				return 1 - (1 - t) * (1 - t);
			}
		}

		class Completion : YieldInstruction {
			readonly Tween tween;

			public Completion(Tween tween) {
				this.tween = tween;
			}

			internal override bool keepWaiting { get { return !tween.done; } }
		}
	}

	public static class TransformTweens {
		static float Lerp(float from, float to, float e) {
			return e >= 1 ? to : from + (to - from) * e;
		}

		public static Tween DOMoveX(this Transform t, float to, float duration) {
			return new Tween(t, duration, () => t.position, v => t.position = v, (s, e) => new Vector3(Lerp(s.x, to, e), s.y, s.z));
		}

		public static Tween DOMoveY(this Transform t, float to, float duration) {
			return new Tween(t, duration, () => t.position, v => t.position = v, (s, e) => new Vector3(s.x, Lerp(s.y, to, e), s.z));
		}

		public static Tween DOScale(this Transform t, Vector3 to, float duration) {
			return new Tween(t, duration, () => t.localScale, v => t.localScale = v, (s, e) => new Vector3(Lerp(s.x, to.x, e), Lerp(s.y, to.y, e), Lerp(s.z, to.z, e)));
		}

		// Shakes around the start, vibrato swings dying out, and ends back on the start.
		public static Tween DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping) {
			// Elasticity and snapping are ignored here, unlike DOTween, where elasticity sets how
			// far each swing goes back past the start and snapping rounds values to whole numbers.
			return new Tween(t, duration, () => t.localPosition, v => t.localPosition = v, (s, e) => s + punch * ((float)Math.Sin(e * vibrato * Math.PI) * (1 - e)));
		}
	}
}
