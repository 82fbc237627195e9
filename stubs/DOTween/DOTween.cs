// Stand-in for DOTween (DG.Tweening): real tweens and sequences driven by the engine's player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InBack, OutBack, InOutBack, InElastic, OutElastic, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }

    public abstract class Tween
    {
        internal float duration, delay, position, delayDone;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled, killed, playing = true, started, completed, sequenced, autoKill = true;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onKill, onUpdate, onStart, onStepComplete;
        int lastLoop;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal void Tick(float dt)
        {
            if (killed || !playing) return;
            if (delayDone < delay) { delayDone += dt; if (delayDone < delay) return; dt = delayDone - delay; }
            Goto(position + dt);
        }

        /// <summary>Moves the tween to a time and applies its value there.</summary>
        internal void Goto(float p)
        {
            if (killed) return;
            position = p;
            if (!started) { started = true; Begin(); onStart?.Invoke(); }
            bool end = p >= FullDuration;
            float local;
            int loop;
            if (duration <= 0) { loop = 0; local = 1; }
            else
            {
                loop = (int)(Math.Min(p, loops < 0 ? p : FullDuration) / duration);
                local = (p - loop * duration) / duration;
                if (end) { loop = loops - 1; local = 1; }
            }
            if (loop != lastLoop) { onStepComplete?.Invoke(); lastLoop = loop; }
            // LoopType.Incremental plays like Restart here, so each loop starts from the same
            // value; in DOTween each Incremental loop adds its change on top of the previous
            // loop's end value.
            float t = loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - local : local;
            Apply(Eases.Eval(ease, Mathf.Clamp01(t)), loop);
            onUpdate?.Invoke();
            if (end && !completed)
            {
                completed = true;
                if (loops >= 0 || duration <= 0) onStepComplete?.Invoke();
                onComplete?.Invoke();
                if (autoKill && !sequenced) Kill(false);
            }
        }

        internal abstract void Begin();
        internal abstract void Apply(float t, int loop);

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete && !completed) Goto(FullDuration);
            if (killed) return;
            killed = true;
            DOTween.active.Remove(this);
            onKill?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float, int> apply;
        internal override void Begin() => begin?.Invoke();
        internal override void Apply(float t, int loop) => apply(t, loop);
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        internal readonly List<(float at, TweenCallback cb)> callbacks = new List<(float, TweenCallback)>();
        float lastStart, lastApplied = -1;
        internal Sequence() { ease = Ease.Linear; duration = 0; }
        internal override void Begin() { }
        internal override void Apply(float t, int loop)
        {
            float p = t * duration;
            foreach (var (at, tw) in items.ToArray())
            {
                if (tw.killed) continue;
                float local = p - at - tw.delay;
                if (local < 0 && !tw.started) continue;
                tw.Goto(Math.Max(0, local));
            }
            foreach (var (at, cb) in callbacks.ToArray())
                if (at <= p && at > lastApplied) cb();
            lastApplied = p;
        }
        internal void Add(float at, Tween t)
        {
            DOTween.active.Remove(t);
            t.sequenced = true;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
        }
        public Sequence Append(Tween t) { if (t == null) return this; lastStart = duration; Add(duration, t); return this; }
        public Sequence Join(Tween t) { if (t == null) return this; Add(lastStart, t); return this; }
        public Sequence Insert(float at, Tween t) { if (t == null) return this; Add(at, t); return this; }
        public Sequence Prepend(Tween t)
        {
            var d = t.FullDuration;
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + d, items[i].t);
            for (int i = 0; i < callbacks.Count; i++) callbacks[i] = (callbacks[i].at + d, callbacks[i].cb);
            duration += d; Add(0, t); return this;
        }
        public Sequence AppendInterval(float d) { lastStart = duration; duration += d; return this; }
        public Sequence PrependInterval(float d)
        {
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + d, items[i].t);
            for (int i = 0; i < callbacks.Count; i++) callbacks[i] = (callbacks[i].at + d, callbacks[i].cb);
            duration += d; return this;
        }
        public Sequence AppendCallback(TweenCallback cb) { callbacks.Add((duration, cb)); return this; }
        public Sequence InsertCallback(float at, TweenCallback cb) { callbacks.Add((at, cb)); duration = Math.Max(duration, at); return this; }
        public Sequence PrependCallback(TweenCallback cb) { callbacks.Add((0, cb)); return this; }
    }

    static class Eases
    {
        public static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - Mathf.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 4) / 2;
                case Ease.OutBack: { const float c1 = 1.70158f, c3 = c1 + 1; return 1 + c3 * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2); }
                // InBack, InOutBack, InElastic, OutElastic, OutBounce and Unset all fall through
                // to this OutQuad curve, unlike DOTween, which gives each ease its own curve.
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static bool hooked;
        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.OnTick += (scaled, unscaled) =>
            {
                foreach (var t in active.ToArray()) t.Tick(t.unscaled ? unscaled : scaled);
            };
        }
        internal static T Add<T>(T t) where T : Tween { Hook(); active.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float d, Func<T, T, float, T> lerp)
        {
            T from = default;
            var tw = new Tweener { duration = d };
            tw.begin = () => from = getter();
            tw.apply = (t, loop) => setter(lerp(from, end, t));
            return Add(tw);
        }
        public static Tweener To(DOGetter<float> g, DOSetter<float> s, float end, float d) => Make(g, s, end, d, (a, b, t) => a + (b - a) * t);
        public static Tweener To(DOGetter<int> g, DOSetter<int> s, int end, float d) => Make(g, s, end, d, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        public static Tweener To(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) => Make(g, s, end, d, Vector3.LerpUnclamped);
        public static Tweener To(DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float d) => Make(g, s, end, d, Vector2.LerpUnclamped);
        public static Tweener To(DOGetter<Color> g, DOSetter<Color> s, Color end, float d) => Make(g, s, end, d, (a, b, t) => a + (b - a) * t);
        public static Tweener To(DOGetter<Quaternion> g, DOSetter<Quaternion> s, Vector3 endEuler, float d) => Make(g, s, Quaternion.Euler(endEuler), d, Quaternion.SlerpUnclamped);
        public static Tweener To(DOSetter<float> s, float from, float to, float d) { float v = from; return To(() => v, x => { v = x; s(x); }, to, d); }

        /// <summary>
        /// vibrato and randomness are ignored, and a fresh random offset within strength is set on
        /// every update; in DOTween, vibrato sets how often the shake moves and randomness how much
        /// its direction varies.
        /// </summary>
        public static Tweener Shake(DOGetter<Vector3> g, DOSetter<Vector3> s, float d, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 from = default;
            var tw = new Tweener { duration = d, ease = Ease.Linear };
            tw.begin = () => from = g();
            tw.apply = (t, loop) =>
            {
                if (t >= 1) { s(from); return; }
                var k = fadeOut ? 1 - t : 1;
                s(from + Vector3.Scale(UnityEngine.Random.insideUnitSphere, strength) * k);
            };
            return Add(tw);
        }

        public static int KillAll(bool complete = false) { var list = active.ToArray(); foreach (var t in list) t.Kill(complete); return list.Length; }
        /// <summary>
        /// Kills nothing and returns 0, unlike DOTween, which kills the tweens whose target or id
        /// is the given object and returns their count; SetId and SetTarget also store nothing
        /// here.
        /// </summary>
        public static int Kill(object target, bool complete = false) => 0;
        public static void Init() { }
        /// <summary>
        /// New tweens here start playing whatever this holds, whereas in DOTween false leaves them
        /// paused until Play.
        /// </summary>
        public static bool defaultAutoPlay { get; set; } = true;
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AppendInterval(delay);
            s.onStepComplete = callback;
            s.unscaled = ignoreTimeScale;
            return s;
        }
        public static Tweener Float(float from, float to, float d, TweenCallback<float> onUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onUpdate(x); }, to, d);
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);
        public static void Complete(this Tween t) => t?.Kill(true);
        public static void Complete(this Tween t, bool withCallbacks) => t?.Kill(true);
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static void TogglePause(this Tween t) { if (t != null) t.playing = !t.playing; }
        public static void Restart(this Tween t, bool includeDelay = true) { if (t == null) return; t.completed = false; t.delayDone = includeDelay ? 0 : t.delay; t.playing = true; t.Goto(0); }
        public static void Rewind(this Tween t, bool includeDelay = true) { if (t == null) return; t.completed = false; t.Goto(0); t.playing = false; }
        public static void PlayForward(this Tween t) => t?.Play();
        /// <summary>
        /// Jumps to the start and pauses instead of playing the tween in reverse as DOTween does.
        /// </summary>
        public static void PlayBackwards(this Tween t) { if (t != null) { t.Goto(0); t.playing = false; } }
        public static void Goto(this Tween t, float to, bool andPlay = false) { if (t == null) return; t.Goto(to); t.playing = andPlay; }
        public static bool IsActive(this Tween t) => t != null && !t.killed;
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing && !t.completed;
        public static bool IsComplete(this Tween t) => t != null && t.completed;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0 : includeLoops ? t.FullDuration : t.duration;
        /// <summary>
        /// includeLoops is ignored: the time across all loops is returned, while DOTween with false
        /// gives the time within the current loop.
        /// </summary>
        public static float Elapsed(this Tween t, bool includeLoops = true) => t?.position ?? 0;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { if (t != null) t.ease = e; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { if (t != null) { t.loops = loops; t.loopType = type; } return t; }
        public static T SetUpdate<T>(this T t, bool ignoreTimeScale) where T : Tween { if (t != null) t.unscaled = ignoreTimeScale; return t; }
        /// <summary>
        /// The update type is ignored, so Late, Fixed and Manual tweens advance on the same tick as
        /// Normal ones, unlike in DOTween.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType u, bool ignoreTimeScale = false) where T : Tween { if (t != null) t.unscaled = ignoreTimeScale; return t; }
        public static T SetDelay<T>(this T t, float d) where T : Tween { if (t != null) t.delay = d; return t; }
        public static T SetAutoKill<T>(this T t, bool a = true) where T : Tween { if (t != null) t.autoKill = a; return t; }
        /// <summary>
        /// Returns the tween unchanged, so end values stay absolute; in DOTween a relative tween
        /// adds its end value to the start value.
        /// </summary>
        public static T SetRelative<T>(this T t, bool r = true) where T : Tween => t;
        public static T SetId<T>(this T t, object id) where T : Tween => t;
        public static T SetTarget<T>(this T t, object target) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { if (t != null) t.onComplete = cb; return t; }
        public static T OnKill<T>(this T t, TweenCallback cb) where T : Tween { if (t != null) t.onKill = cb; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback cb) where T : Tween { if (t != null) t.onUpdate = cb; return t; }
        public static T OnStart<T>(this T t, TweenCallback cb) where T : Tween { if (t != null) t.onStart = cb; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback cb) where T : Tween { if (t != null) t.onStepComplete = cb; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, float end, float d) => DOTween.To(() => t.localScale, x => t.localScale = x, new Vector3(end, end, end), d);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => DOTween.To(() => t.localScale, x => t.localScale = x, end, d);
        /// <summary>
        /// snapping is ignored here and in every other shortcut that takes it; DOTween rounds the
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => DOTween.To(() => t.position, x => t.position = x, end, d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) => DOTween.To(() => t.localPosition, x => t.localPosition = x, end, d);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d, bool snapping = false) => DOTween.To(() => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), end, d);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) => DOTween.To(() => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, d);
        /// <summary>
        /// The mode is ignored here and in DORotate: the rotation slerps from the start rotation to
        /// the end angles, so FastBeyond360 does not spin past 180 degrees and the axis-add modes
        /// do not add to the current rotation as they do in DOTween.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) => DOTween.To(() => t.localRotation, x => t.localRotation = x, end, d);
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) => DOTween.To(() => t.rotation, x => t.rotation = x, end, d);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snapping = false) => DOTween.To(() => t.anchoredPosition, x => t.anchoredPosition = x, end, d);
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float d, bool snapping = false) => DOTween.To(() => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, d);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d, bool snapping = false) => DOTween.To(() => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, d);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float d, bool snapping = false) => DOTween.To(() => t.sizeDelta, x => t.sizeDelta = x, end, d);
        public static Tweener DOFade(this CanvasGroup c, float end, float d) => DOTween.To(() => c.alpha, x => c.alpha = x, end, d);
        public static Tweener DOColor(this Graphic g, Color end, float d) => DOTween.To(() => g.color, x => g.color = x, end, d);
        public static Tweener DOFade(this Graphic g, float end, float d) => DOTween.To(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end, d);
        public static Tweener DOColor(this Material m, Color end, float d) => DOTween.To(() => m.color, x => m.color = x, end, d);
        public static Tweener DOFade(this Material m, float end, float d) => DOTween.To(() => m.color.a, a => { var c = m.color; c.a = a; m.color = c; }, end, d);
        public static Tweener DOFieldOfView(this Camera c, float end, float d) => DOTween.To(() => c.fieldOfView, x => c.fieldOfView = x, end, d);
        public static Tweener DOValue(this Slider s, float end, float d) => DOTween.To(() => s.value, x => s.value = x, end, d);
    }
}
