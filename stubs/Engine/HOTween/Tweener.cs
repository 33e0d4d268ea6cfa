// Stand-in for HOTween (Holoville.HOTween.Tweener), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
    // Tweens fields or properties of its target, found by name through reflection (any
    // visibility, on the target's type or a base). Start values are read when the delay is over;
    // a property that is missing or of a type it cannot tween is left out with a warning. A tween
    // whose target is a destroyed Unity object is killed.
    public class Tweener : ABSTweenComponent
    {
        private readonly object target;
        private readonly EaseType ease;
        private readonly List<PropTween> props = new List<PropTween>();

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            ease = parms.ease;
            delay = parms.delay;
            loops = parms.loops == 0 ? 1 : parms.loops;
            loopType = parms.loopType;
            updateType = parms.updateType;
            onComplete = parms.onComplete;
            onCompleteWParms = parms.onCompleteWParms;
            onCompleteParms = parms.onCompleteParms;
            onUpdate = parms.onUpdate;
            foreach (TweenParms.PropSpec spec in parms.props)
            {
                props.Add(new PropTween(spec.name, spec.endValue, spec.relative));
            }
        }

        internal object Target
        {
            get { return target; }
        }

        private bool TargetGone
        {
            get
            {
                UnityEngine.Object unityObject = target as UnityEngine.Object;
                return target == null || (object)unityObject != null && unityObject == null;
            }
        }

        internal override void Startup()
        {
            if (TargetGone)
            {
                Kill();
                return;
            }
            for (int i = props.Count - 1; i >= 0; i--)
            {
                string problem = props[i].Init(target);
                if (problem != null)
                {
                    Debug.LogWarning("HOTween: " + problem);
                    props.RemoveAt(i);
                }
            }
        }

        internal override void Apply(int loopIndex, float loopTime)
        {
            if (TargetGone)
            {
                Kill();
                return;
            }
            float share = duration > 0f ? loopTime / duration : 1f;
            bool back = loopType == LoopType.YoyoInverse && (loopIndex & 1) == 1;
            foreach (PropTween prop in props)
            {
                float f = EaseCurve.Evaluate(prop.Path != null ? prop.Path.easeType : ease, share);
                prop.Apply(target, back ? 1f - f : f);
            }
        }

        internal override void ApplyStart()
        {
            if (TargetGone)
            {
                return;
            }
            foreach (PropTween prop in props)
            {
                prop.Apply(target, 0f);
            }
        }

        // One tweened field or property.
        private sealed class PropTween
        {
            private enum Kind
            {
                Float,
                Int,
                Vector2,
                Vector3,
                Path,
                Color,
                Quaternion,
                Euler,
            }

            private readonly string name;
            private readonly object endValue;
            private readonly bool relative;
            private PropertyInfo property;
            private FieldInfo field;
            private Kind kind;
            private float startFloat;
            private float endFloat;
            private int startInt;
            private int endInt;
            private Vector3 startVector;
            private Vector3 endVector;
            private Color startColor;
            private Color endColor;
            private Quaternion startRotation;
            private Quaternion endRotation;
            private PlugVector3Path path;

            internal PropTween(string name, object endValue, bool relative)
            {
                this.name = name;
                this.endValue = endValue;
                this.relative = relative;
            }

            internal PlugVector3Path Path
            {
                get { return path; }
            }

            // Reads the start value and works out the end; the reason when it cannot.
            internal string Init(object target)
            {
                Type memberType = Find(target.GetType());
                if (memberType == null)
                {
                    return target.GetType().Name + " has no field or property \"" + name + "\"";
                }
                object start = property != null ? property.GetValue(target, null) : field.GetValue(target);
                object end = endValue;
                try
                {
                    if (memberType == typeof(float))
                    {
                        kind = Kind.Float;
                        startFloat = (float)start;
                        endFloat = Convert.ToSingle(end) + (relative ? startFloat : 0f);
                    }
                    else if (memberType == typeof(int))
                    {
                        kind = Kind.Int;
                        startInt = (int)start;
                        endInt = Convert.ToInt32(end) + (relative ? startInt : 0);
                    }
                    else if (memberType == typeof(Vector3) && end is PlugVector3Path)
                    {
                        kind = Kind.Path;
                        path = (PlugVector3Path)end;
                        startVector = (Vector3)start;
                    }
                    else if (memberType == typeof(Vector3))
                    {
                        kind = Kind.Vector3;
                        startVector = (Vector3)start;
                        endVector = AsVector(end) + (relative ? startVector : Vector3.zero);
                    }
                    else if (memberType == typeof(Vector2))
                    {
                        kind = Kind.Vector2;
                        Vector2 s = (Vector2)start;
                        startVector = new Vector3(s.x, s.y, 0f);
                        Vector3 e = AsVector(end);
                        endVector = new Vector3(e.x, e.y, 0f) + (relative ? startVector : Vector3.zero);
                    }
                    else if (memberType == typeof(Color))
                    {
                        kind = Kind.Color;
                        startColor = (Color)start;
                        Color e = (Color)end;
                        endColor = relative ? new Color(startColor.r + e.r, startColor.g + e.g, startColor.b + e.b, startColor.a + e.a) : e;
                    }
                    else if (memberType == typeof(Quaternion) && end is Vector3)
                    {
                        kind = Kind.Euler;
                        startRotation = (Quaternion)start;
                        startVector = startRotation.eulerAngles;
                        endVector = (Vector3)end + (relative ? startVector : Vector3.zero);
                    }
                    else if (memberType == typeof(Quaternion))
                    {
                        kind = Kind.Quaternion;
                        startRotation = (Quaternion)start;
                        endRotation = relative ? startRotation * (Quaternion)end : (Quaternion)end;
                    }
                    else
                    {
                        // This stub drops any type other than float, int, Vector2, Vector3, Color
                        // and Quaternion with a warning, unlike HOTween, whose plugins also tween
                        // types such as Rect and string.
                        return "\"" + name + "\" of " + target.GetType().Name + " is a " + memberType.Name + ", which is not tweened";
                    }
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    return "\"" + name + "\" of " + target.GetType().Name + " cannot go to " + (end == null ? "null" : end.GetType().Name);
                }
                return null;
            }

            private static Vector3 AsVector(object value)
            {
                if (value is Vector2)
                {
                    Vector2 v = (Vector2)value;
                    return new Vector3(v.x, v.y, 0f);
                }
                return (Vector3)value;
            }

            private Type Find(Type type)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null; t = t.BaseType)
                {
                    PropertyInfo p = t.GetProperty(name, flags);
                    if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    {
                        property = p;
                        return p.PropertyType;
                    }
                    FieldInfo f = t.GetField(name, flags);
                    if (f != null && !f.IsInitOnly && !f.IsLiteral)
                    {
                        field = f;
                        return f.FieldType;
                    }
                }
                return null;
            }

            // Sets the value at share f (0 = start, 1 = end; an ease may go past either).
            internal void Apply(object target, float f)
            {
                object value;
                switch (kind)
                {
                    case Kind.Float:
                        value = startFloat + (endFloat - startFloat) * f;
                        break;
                    case Kind.Int:
                        value = (int)Math.Round(startInt + (endInt - startInt) * (double)f);
                        break;
                    case Kind.Vector3:
                        value = startVector + (endVector - startVector) * f;
                        break;
                    case Kind.Vector2:
                        Vector3 v = startVector + (endVector - startVector) * f;
                        value = new Vector2(v.x, v.y);
                        break;
                    case Kind.Path:
                        value = path.Evaluate(startVector, f);
                        break;
                    case Kind.Color:
                        value = new Color(startColor.r + (endColor.r - startColor.r) * f, startColor.g + (endColor.g - startColor.g) * f,
                            startColor.b + (endColor.b - startColor.b) * f, startColor.a + (endColor.a - startColor.a) * f);
                        break;
                    case Kind.Euler:
                        value = f == 0f ? startRotation : Quaternion.Euler(startVector + (endVector - startVector) * f);
                        break;
                    default:
                        value = Slerp(startRotation, endRotation, f);
                        break;
                }
                if (property != null)
                {
                    property.SetValue(target, value, null);
                }
                else
                {
                    field.SetValue(target, value);
                }
            }

            // Spherical interpolation along the shorter way, not clamped to 0..1.
            private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
            {
                double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
                if (dot < 0)
                {
                    b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                    dot = -dot;
                }
                double wa;
                double wb;
                if (dot > 0.9995)
                {
                    wa = 1 - t;
                    wb = t;
                }
                else
                {
                    double theta = Math.Acos(Math.Min(1, dot));
                    double sin = Math.Sin(theta);
                    wa = Math.Sin((1 - t) * theta) / sin;
                    wb = Math.Sin(t * theta) / sin;
                }
                double x = a.x * wa + b.x * wb;
                double y = a.y * wa + b.y * wb;
                double z = a.z * wa + b.z * wb;
                double w = a.w * wa + b.w * wb;
                double length = Math.Sqrt(x * x + y * y + z * z + w * w);
                if (length < 1e-9)
                {
                    return b;
                }
                return new Quaternion((float)(x / length), (float)(y / length), (float)(z / length), (float)(w / length));
            }
        }
    }
}
