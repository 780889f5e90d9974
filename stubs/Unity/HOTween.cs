// Stand-in for the HOTween tweening plug-in (Holoville.HOTween): tweens one Vector3 property by
// name over game time along the ease, then calls back; a hidden behaviour drives it each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        EaseInQuad,
        EaseOutQuad
    }

    public class TweenParms
    {
        internal EaseType m_Ease;
        internal string m_Property;
        internal Vector3 m_EndValue;
        internal Action m_OnComplete;

        public TweenParms Ease(EaseType easeType)
        {
            m_Ease = easeType;
            return this;
        }

        public TweenParms Prop(string propertyName, Vector3 endValue)
        {
            m_Property = propertyName;
            m_EndValue = endValue;
            return this;
        }

        public TweenParms OnComplete(Action callback)
        {
            m_OnComplete = callback;
            return this;
        }
    }

    public static class HOTween
    {
        private static TweenRunner s_Runner;

        /// <summary>
        /// Returns nothing and tweens only a Vector3 property named through Prop. HOTween's To
        /// returns a Tweener and takes properties of other types as well.
        /// </summary>
        public static void To(object target, float duration, TweenParms parms)
        {
            if (s_Runner == null)
                s_Runner = new GameObject("HOTween").AddComponent<TweenRunner>();
            PropertyInfo property = target.GetType().GetProperty(parms.m_Property);
            s_Runner.m_Tweens.Add(new Tween { Target = target, Property = property, Start = (Vector3)property.GetValue(target), Duration = duration, Parms = parms });
        }
    }

    internal sealed class Tween
    {
        public object Target;
        public PropertyInfo Property;
        public Vector3 Start;
        public float Duration;
        public float Elapsed;
        public TweenParms Parms;
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tween> m_Tweens = new List<Tween>();

        private void Update()
        {
            foreach (Tween tween in m_Tweens.ToArray())
            {
                tween.Elapsed += Time.deltaTime;
                float t = Math.Min(tween.Elapsed / tween.Duration, 1f);
                float eased = tween.Parms.m_Ease == EaseType.EaseInQuad ? t * t : t * (2f - t);
                tween.Property.SetValue(tween.Target, tween.Start + (tween.Parms.m_EndValue - tween.Start) * eased);
                if (t >= 1f)
                {
                    m_Tweens.Remove(tween);
                    if (tween.Parms.m_OnComplete != null)
                        tween.Parms.m_OnComplete();
                }
            }
        }
    }
}
