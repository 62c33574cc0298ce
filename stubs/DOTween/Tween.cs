// Stand-in for the DOTween tweening plug-in (DG.Tweening): Tween, Tweener, Ease, LoopType and the
// hidden runner that advances every tween by Time.deltaTime once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack, Flash, InFlash, OutFlash, InOutFlash }

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        const float Epsilon = 1e-5f;
        internal float duration, delay, position;   // position: time inside the current loop
        internal int loops = 1, loop;               // loops -1: forever; loop: index of the current loop
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;          // DOTween's default ease
        internal bool autoKill = true, started, playing = true, backwards, killed;
        internal TweenCallback onComplete;
        internal int createdFrame;

        /// <summary>Stops the tween where it is; it is never updated again.</summary>
        public void Kill() { killed = true; }

        /// <summary>True while the tween is alive and running (its delay included), forwards or backwards.</summary>
        public bool IsPlaying() { return !killed && playing; }

        /// <summary>Runs the tween back to its start value over the time it has run (no OnComplete on the way back).</summary>
        public void PlayBackwards()
        {
            if (killed) return;
            backwards = true;
            playing = started && (position > 0 || loop > 0);
        }

        internal abstract bool TargetGone();
        internal abstract void Capture();              // reads the start value
        internal abstract void Shift(int direction);   // Incremental loops: moves start and end by one change
        internal abstract void Apply(float eased);     // 0 = start value, 1 = end value

        internal void ApplyNow()
        {
            float t = duration > 0 ? Math.Min(1f, Math.Max(0f, position / duration)) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(Evaluate(ease, t));
        }

        internal void Step(float dt)
        {
            if (killed || !playing) return;
            if (TargetGone()) { killed = true; return; }
            if (backwards) { StepBack(dt); return; }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > Epsilon) return;
                dt = Math.Max(0f, -delay);
                delay = 0;
            }
            if (!started) { started = true; Capture(); }
            position += dt;
            bool done = false;
            while (position >= duration - Epsilon)
            {
                if (duration <= 0 || loops >= 0 && loop + 1 >= loops) { position = duration; done = true; break; }
                loop++;
                position = Math.Max(0f, position - duration);
                if (loopType == LoopType.Incremental) Shift(1);
            }
            ApplyNow();
            if (!done) return;
            playing = false;
            if (autoKill) killed = true;
            onComplete?.Invoke();
        }

        void StepBack(float dt)
        {
            position -= dt;
            while (position <= Epsilon && loop > 0)
            {
                loop--;
                position += duration;
                if (loopType == LoopType.Incremental) Shift(-1);
            }
            bool done = loop == 0 && position <= Epsilon;
            if (done) position = 0;
            ApplyNow();
            if (!done) return;
            playing = false;
            if (autoKill) killed = true;
        }

        static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - u * u;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f + u * u * u;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * u * u * u;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * u * u * u + c1 * u * u;
                case Ease.InOutBack:
                    return t < 0.5f ? 2f * t * 2f * t * ((c2 + 1f) * 2f * t - c2) / 2f
                                    : ((2f * t - 2f) * (2f * t - 2f) * ((c2 + 1f) * (2f * t - 2f) + c2) + 2f) / 2f;
                default: return t;   // Linear and the Flash family
            }
        }
    }

    /// <summary>A tween of one value (a float, vector or colour, carried as a Vector4) of one target object.</summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector4> getter;
        readonly Action<Vector4> setter;
        Vector4 start, end, change;

        internal Tweener(UnityEngine.Object target, Func<Vector4> getter, Action<Vector4> setter, Vector4 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = Math.Max(0f, duration);
        }

        internal override bool TargetGone() { return target == null; }
        internal override void Capture() { start = getter(); change = end - start; }
        internal override void Shift(int direction) { start += change * direction; }
        internal override void Apply(float eased) { setter(start + change * eased); }
    }

    /// <summary>Lives on a hidden DontDestroyOnLoad object and advances the tweens each frame.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner instance;

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            // A tween created during this frame starts advancing on the next one, whatever the script order.
            foreach (Tween t in tweens.ToArray())
            {
                if (t.createdFrame == Time.frameCount) continue;
                try { t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }
}
