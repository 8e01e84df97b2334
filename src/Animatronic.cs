using System;
using System.Collections.Generic;
using UnityEngine;
 
namespace PriroMex
{
    /// <summary>
    /// Steps registered tweens each frame. Forward and backward sets are kept disjoint, and the
    /// component is enabled only while either set holds a tween.
    /// </summary>
    public sealed class Animatronic : Essential<Animatronic>
    {
 
        static readonly HashSet<Tween> cacheRealquantity = new HashSet<Tween>();
        static readonly HashSet<Tween> cacheRealSub = new HashSet<Tween>();
 
        static readonly HashSet<Tween> cacheChoosed = new HashSet<Tween>();
        static readonly HashSet<Tween> cacheRemove = new HashSet<Tween>();
         
 
        /// <summary>
        /// Adding a tween to the forward set removes it from the backward set, so it is never
        /// stepped both ways. The first entry re-enables the driver.
        /// </summary>
        static void Register(Tween animation)
        {
            if (!cacheRealquantity.Contains(animation))
            {
                if (cacheRealSub.Contains(animation))
                    cacheRealSub.Remove(animation);
 
                cacheRealquantity.Add(animation);
 
                if (cacheRealquantity.Count == 1)
                    Singleton<Animatronic>.instance.enabled = true;
            }
        }
 
        static void SubUnregister(Tween animation)
        {
            if (!cacheRealSub.Contains(animation))
            {
                if (cacheRealquantity.Contains(animation))
                    cacheRealquantity.Remove(animation);
 
                cacheRealSub.Add(animation);
 
                if (cacheRealSub.Count == 1)
                    Singleton<Animatronic>.instance.enabled = true;
            }
        }
 
        /// <summary>
        /// Disables the driver once both sets are empty.
        /// </summary>
        public static void Unregister(Tween animation)
        {
            if (cacheRealquantity.Contains(animation))
                cacheRealquantity.Remove(animation);
            else if (cacheRealSub.Contains(animation))
                cacheRealSub.Remove(animation);
 
            if (cacheRealquantity.Count == 0 && cacheRealSub.Count == 0)
                Singleton<Animatronic>.instance.enabled = false;
        }
 
 
        void Update()
        {
            // Finished tweens are collected and removed after the loop, because a HashSet cannot
            // change while it is enumerated.
            foreach(Tween animation in cacheRealquantity)
            {
                if (animation.NextPositiveValue())
                    cacheChoosed.Add(animation);
            }
 
            if (cacheChoosed.Count > 0)
            {
                foreach(Tween animation in cacheChoosed)
                {
                    cacheRealquantity.Remove(animation);
                }
                cacheChoosed.Clear();
 
                // Returns early only when nothing is left to step in either direction.
                if (cacheRealquantity.Count == 0 && cacheRealSub.Count == 0)
                {
                    enabled = false;
                    return;
                }
            }
            
            foreach (Tween animation in cacheRealSub)
            {
                if (animation.NextNegativeValue())
                    cacheRemove.Add(animation);
            }
 
            if (cacheRemove.Count > 0)
            {
                foreach (Tween animation in cacheRemove)
                {
                    cacheRealSub.Remove(animation);
                }
                cacheRemove.Clear();
 
                if (cacheRealquantity.Count == 0 && cacheRealSub.Count == 0)
                    enabled = false;
            }
        }
 
        /// <summary>
        /// t runs from 0 to 1 at speed per second. The callback receives t after easing.
        /// </summary>
        public sealed class Tween
        {
            public enum EasingType
            {
                Linear,
                Spring,
                EaseInOut,
                MagicalSinus
            }
 
            float t;
            readonly float speed;
            readonly EasingType mode;
            readonly Action<float> action;
 
            /// <summary>
            /// When set, reaching an end wraps t to the other end, so the tween loops and never
            /// reports completion until Stop.
            /// </summary>
            bool doTriger;
 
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
                    // Spring closes a fraction of the remaining gap each frame. With speed 5 at 60
                    // fps, that is about 8% per frame. It never reaches 1 exactly, so it snaps
                    // past 0.999.
                    t += (1 - t) * speed * Time.deltaTime;
                    if (t > 0.999f)
                    {
                        if (doTriger)
                            t = 0;
                        else t = 1;
                    }
 
                    Clamp();
                }
                else
                {
                    t += speed * Time.deltaTime;
                    if (t >= 1)
                    {
                        if (doTriger)
                            t = 0;
                        else t = 1;
                    }
 
                    Clamp();
                }
                return t == 1;
            }
 
            public bool NextNegativeValue()
            {
                if (mode == EasingType.Spring)
                {
                    // Mirror of the forward spring, snapping below 0.001.
                    t -= t * speed * Time.deltaTime;
                    if (t < 0.001f)
                    {
                        if (doTriger)
                            t = 1;
                        else t = 0;
                    }
 
                    Clamp();
                }
                else
                {
                    t -= speed * Time.deltaTime;
                    if (t <= 0)
                    {
                        if (doTriger)
                            t = 1;
                        else t = 0;
                    }
 
                    Clamp();
                }
                return t == 0;
            }
 
            void Clamp()
            {
                // An exception from the callback is swallowed and does not escape into the
                // driver's Update.
                try
                {
                    if (mode == EasingType.EaseInOut)
                        action(.5f - .5f * Mathf.Cos(t * Mathf.PI));
                    else if (mode == EasingType.MagicalSinus)
                        action(CalculationSinus(t));
                    else
                        action(t);
                }
                catch
                {
                    return;
                }
            }
 
            public void PlayForward(bool doTriger = false)
            {
                this.doTriger = doTriger;
                // Restarts from 0 and applies the start value at once, before the first Update
                // step.
                t = 0;
                Register(this);
                Clamp();
            }
 
            public void PlayBackward(bool doTriger = false)
            {
                this.doTriger = doTriger;
                t = 1;
                SubUnregister(this);
                Clamp();
            }
 
            public void Stop()
            {
                doTriger = false;
                Unregister(this);
            }
 
            static float CalculationSinus(float t)
            {
                if (t <= 0)
                    return 0;
 
                if (t >= 1)
                    return 1;
 
                // Wobbling overshoot that settles at 1. At t 0.5, sin(5) is about -0.959, giving
                // about 1.096. The ends are clamped because 0.1/t grows without bound near 0.
                return 1 - Mathf.Sin(t * 10) * (.1f / t - .1f);
            }
        }
    }
}
