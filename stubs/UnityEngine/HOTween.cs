// A plain stand-in for the HOTween tweening library (Holoville.HOTween): HOTween.To with TweenParms
// (Prop, Ease, Delay) tweens float and Vector3 fields or properties, advanced each frame on scaled
// time by an updater behaviour of its own, as HOTween does.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
	/// <summary>
	/// Only six ease types, far fewer than HOTween's own EaseType, which also has the In, Out and
	/// InOut forms of Sine, Cubic, Quart and others.
	/// </summary>
	public enum EaseType { Linear, EaseOutQuad, EaseInOutQuad, EaseOutExpo, EaseOutBounce, EaseOutElastic }

	public class TweenParms {
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.EaseOutQuad; // HOTween's default ease
		internal float delay;

		public TweenParms Prop(string name, object endValue) { props.Add(new KeyValuePair<string, object>(name, endValue)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
	}

	/// <summary>
	/// Unlike HOTween's Tweener, this one offers no public controls such as Play, Pause or Kill; it
	/// only advances and ends on its own.
	/// </summary>
	public class Tweener {
		class Prop { public PropertyInfo p; public FieldInfo f; public object start, end; }

		readonly object target;
		readonly float duration, delay;
		readonly EaseType ease;
		readonly List<Prop> props = new List<Prop>();
		float elapsed;
		bool started;

		internal Tweener(object target, float duration, TweenParms parms) {
			this.target = target; this.duration = duration; delay = parms.delay; ease = parms.ease;
			Type type = target.GetType();
			foreach (KeyValuePair<string, object> kv in parms.props) {
				Prop prop = new Prop { p = type.GetProperty(kv.Key), end = kv.Value };
				if (prop.p == null) prop.f = type.GetField(kv.Key);
				if (prop.p != null || prop.f != null) props.Add(prop);
			}
		}

		object Get(Prop prop) { return prop.p != null ? prop.p.GetValue(target) : prop.f.GetValue(target); }
		void Set(Prop prop, object v) { if (prop.p != null) prop.p.SetValue(target, v); else prop.f.SetValue(target, v); }

		// False once the tween is done or its target destroyed.
		internal bool Step(float dt) {
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			if (target is UnityEngine.Object && unityTarget == null) return false;
			elapsed += dt;
			if (elapsed < delay) return true;
			if (!started) { started = true; foreach (Prop prop in props) prop.start = Get(prop); }
			float t = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
			float e = Eased(ease, t);
			foreach (Prop prop in props) {
				if (prop.start is Vector3) {
					Vector3 a = (Vector3)prop.start;
					Set(prop, a + ((Vector3)prop.end - a) * e);
				} else {
					float a = Convert.ToSingle(prop.start);
					Set(prop, a + (Convert.ToSingle(prop.end) - a) * e);
				}
			}
			return t < 1f;
		}

		static float Eased(EaseType ease, float t) {
			switch (ease) {
				case EaseType.Linear: return t;
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
				case EaseType.EaseOutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseOutElastic:
					return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3)) + 1;
				case EaseType.EaseOutBounce:
					if (t < 1 / 2.75f) return 7.5625f * t * t;
					if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
				default: return t * (2 - t); // EaseOutQuad
			}
		}
	}

	public static class HOTween {
		static readonly List<Tweener> tweens = new List<Tweener>();
		static HOTweenUpdater updater;

		public static Tweener To(object target, float duration, TweenParms parms) {
			if (updater == null) {
				// A fresh updater means a fresh world (e.g. after EngineHost.Reset): old tweens go.
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<HOTweenUpdater>();
			}
			Tweener tween = new Tweener(target, duration, parms);
			tweens.Add(tween);
			return tween;
		}

		// Later tweens run after earlier ones, so on the same property the latest wins.
		internal static void Step(float dt) {
			foreach (Tweener tween in tweens.ToArray())
				if (!tween.Step(dt)) tweens.Remove(tween);
		}
	}

	public class HOTweenUpdater : MonoBehaviour {
		void Update() { HOTween.Step(Time.deltaTime); }
	}
}
