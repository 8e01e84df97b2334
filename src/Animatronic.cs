/*
 * Plays value animations by stepping registered Tween objects once per frame. Each Tween sits in
 * at most one of two static sets: one moves its value up toward 1, the other down toward 0. The
 * singleton component is enabled only while either set has members, so Update runs only when there
 * is work. A Tween starts with PlayForward or PlayBackward, which register it and apply its first
 * value. It leaves the sets when it reaches its end or when Stop is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
namespace PriroMex
{
    public sealed class Animatronic : Essential<Animatronic>
    {
 
        /// <summary>
        /// Holds tweens moving toward 1; RegisterForward first takes a tween out of backwardTweens,
        /// so no tween is ever in both sets.
        /// </summary>
        static readonly HashSet<Tween> forwardTweens = new HashSet<Tween>();
        static readonly HashSet<Tween> backwardTweens = new HashSet<Tween>();
 
        /// <summary>
        /// Finished tweens are gathered here and removed after the loop, because removing from a
        /// HashSet while enumerating it throws.
        /// </summary>
        static readonly HashSet<Tween> finishedForward = new HashSet<Tween>();
        static readonly HashSet<Tween> finishedBackward = new HashSet<Tween>();
         
 
        static void RegisterForward(Tween animation)
        {
            if (!forwardTweens.Contains(animation))
            {
                if (backwardTweens.Contains(animation))
                    backwardTweens.Remove(animation);
 
                forwardTweens.Add(animation);
 
                // A count of 1 means this is the first tween, so the component is switched on.
                if (forwardTweens.Count == 1)
                    Singleton<Animatronic>.instance.enabled = true;
            }
        }
 
        static void RegisterBackward(Tween animation)
        {
            if (!backwardTweens.Contains(animation))
            {
                if (forwardTweens.Contains(animation))
                    forwardTweens.Remove(animation);
 
                backwardTweens.Add(animation);
 
                if (backwardTweens.Count == 1)
                    Singleton<Animatronic>.instance.enabled = true;
            }
        }
 
        public static void Unregister(Tween animation)
        {
            if (forwardTweens.Contains(animation))
                forwardTweens.Remove(animation);
            else if (backwardTweens.Contains(animation))
                backwardTweens.Remove(animation);
 
            // Disables the component once both sets are empty; unregistering a tween that is in
            // neither set changes nothing else.
            if (forwardTweens.Count == 0 && backwardTweens.Count == 0)
                Singleton<Animatronic>.instance.enabled = false;
        }
 
 
        void Update()
        {
            foreach(Tween animation in forwardTweens)
            {
                if (animation.NextPositiveValue())
                    finishedForward.Add(animation);
            }
 
            if (finishedForward.Count > 0)
            {
                foreach(Tween animation in finishedForward)
                {
                    forwardTweens.Remove(animation);
                }
                finishedForward.Clear();
 
                // Returning here skips the backward loop, which is empty at this point anyway.
                if (forwardTweens.Count == 0 && backwardTweens.Count == 0)
                {
                    enabled = false;
                    return;
                }
            }
            
            foreach (Tween animation in backwardTweens)
            {
                if (animation.NextNegativeValue())
                    finishedBackward.Add(animation);
            }
 
            if (finishedBackward.Count > 0)
            {
                foreach (Tween animation in finishedBackward)
                {
                    backwardTweens.Remove(animation);
                }
                finishedBackward.Clear();
 
                if (forwardTweens.Count == 0 && backwardTweens.Count == 0)
                    enabled = false;
            }
        }
 
        public sealed class Tween
        {
            public enum EasingType
            {
                Linear,
                Spring,
                EaseInOut,
                MagicalSinus
            }
 
            /// <summary>
            /// Progress from 0 to 1; the easing in Apply maps it to the value passed to action.
            /// </summary>
            float t;
            readonly float speed;
            readonly EasingType mode;
            readonly Action<float> action;
 
            bool loop;
 
            public Tween(float speed, EasingType mode, Action<float> action)
            {
                t = 0;
                this.speed = speed;
                this.mode = mode;
                this.action = action;
            }
 
            public bool NextPositiveValue()
            {
                if (mode == EasingType.Spring)
                {
                    // Spring moves a share of the remaining distance each frame, slowing as it
                    // nears 1. Example: speed 5 and deltaTime 0.02 give 10% per frame, so t goes
                    // 0, 0.1, 0.19, 0.271. It snaps to the end past 0.999, since it would
                    // otherwise never arrive.
                    t += (1 - t) * speed * Time.deltaTime;
                    if (t > 0.999f)
                    {
                        if (loop)
                            t = 0;
                        else t = 1;
                    }
 
                    Apply();
                }
                else
                {
                    // Steady pace: speed 2 covers 0 to 1 in half a second, before easing is
                    // applied.
                    t += speed * Time.deltaTime;
                    if (t >= 1)
                    {
                        if (loop)
                            t = 0;
                        else t = 1;
                    }
 
                    Apply();
                }
                // Reports finished only on a non-looping end; a looping tween wraps around and
                // keeps playing until Stop.
                return t == 1;
            }
 
            public bool NextNegativeValue()
            {
                if (mode == EasingType.Spring)
                {
                    t -= t * speed * Time.deltaTime;
                    if (t < 0.001f)
                    {
                        if (loop)
                            t = 1;
                        else t = 0;
                    }
 
                    Apply();
                }
                else
                {
                    t -= speed * Time.deltaTime;
                    if (t <= 0)
                    {
                        if (loop)
                            t = 1;
                        else t = 0;
                    }
 
                    Apply();
                }
                return t == 0;
            }
 
            void Apply()
            {
                try
                {
                    // For EaseInOut, 0.5 - 0.5·cos(πt) is 0 at t=0, 0.5 at t=0.5 and 1 at t=1, and
                    // moves slowly at both ends.
                    if (mode == EasingType.EaseInOut)
                        action(.5f - .5f * Mathf.Cos(t * Mathf.PI));
                    else if (mode == EasingType.MagicalSinus)
                        action(CalculationSinus(t));
                    else
                        action(t);
                }
                catch
                {
                    // An exception from action is swallowed, so one failing callback does not
                    // break the Update loop over the other tweens.
                    return;
                }
            }
 
            public void PlayForward(bool loop = false)
            {
                this.loop = loop;
                t = 0;
                RegisterForward(this);
                // Applied immediately so the start value shows this frame, rather than after the
                // first step.
                Apply();
            }
 
            public void PlayBackward(bool loop = false)
            {
                this.loop = loop;
                t = 1;
                RegisterBackward(this);
                Apply();
            }
 
            public void Stop()
            {
                // t stays where it was, so the last applied value remains on screen.
                loop = false;
                Unregister(this);
            }
 
            static float CalculationSinus(float t)
            {
                if (t <= 0)
                    return 0;
 
                if (t >= 1)
                    return 1;
 
                // Overshoots 1 and then settles. At t=0.5, 0.1/0.5 - 0.1 = 0.1 and sin(5) ≈
                // -0.959, giving about 1.096. The factor reaches 0 at t=1, matching the clamp
                // above.
                return 1 - Mathf.Sin(t * 10) * (.1f / t - .1f);
            }
        }
    }
}
