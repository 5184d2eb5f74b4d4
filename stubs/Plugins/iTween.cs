// Stand-in for the iTween tweening script: a tween is a component on its target that interpolates per frame, then removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutCirc,
        easeOutExpo
    }

    private enum Kind { Move, Scale, Value }

    private static readonly List<iTween> s_Live = new List<iTween>();

    private Kind m_Kind;
    private Hashtable m_Args;
    private string m_Name;
    private EaseType m_Ease;
    private float m_Time;
    private float m_Delay;
    private float m_Elapsed;
    private bool m_Local;
    private bool m_Started;
    private bool m_Stopped;
    private string m_OnUpdate;
    // Move and Scale work on a Vector3; ValueTo also on a float or a Rect.
    private object m_From;
    private object m_To;

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Scale, args);
    }

    // Jumps to the given scale at once, then tweens back to the current one.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 current = target.transform.localScale;
        Vector3 from = Target(current, args, "scale");
        target.transform.localScale = from;
        var tween = Launch(target, Kind.Scale, args);
        tween.m_From = from;
        tween.m_To = current;
        tween.m_Started = true;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = Launch(target, Kind.Value, args);
        tween.m_From = args["from"];
        tween.m_To = args["to"];
        tween.m_Started = true;
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in s_Live.ToArray())
            if (tween != null && tween.gameObject == target)
                tween.Remove();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (var tween in s_Live.ToArray())
            if (tween != null && tween.gameObject == target && tween.m_Name == name)
                tween.Remove();
    }

    // The arguments are copied: callers reuse and change their Hashtable for the next tween.
    private static iTween Launch(GameObject target, Kind kind, Hashtable args)
    {
        // Unlike iTween, only name, time, delay, islocal, onupdate and easetype are read here.
        // Keys such as oncomplete, looptype and speed are ignored, so no completion callback ever
        // fires and no tween loops.
        var tween = target.AddComponent<iTween>();
        tween.m_Kind = kind;
        tween.m_Args = new Hashtable(args);
        tween.m_Name = args["name"] as string;
        tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.m_Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.m_Local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        tween.m_OnUpdate = args["onupdate"] as string;
        tween.m_Ease = EaseType.easeOutExpo;
        object ease = args["easetype"];
        if (ease is EaseType)
            tween.m_Ease = (EaseType)ease;
        else if (ease is string && !Enum.TryParse((string)ease, out tween.m_Ease))
        {
            Debug.LogWarning("iTween: unknown easetype " + ease);
            tween.m_Ease = EaseType.linear;
        }
        s_Live.Add(tween);
        return tween;
    }

    // "position"/"scale" give the whole vector; "x", "y", "z" replace single axes of it.
    private static Vector3 Target(Vector3 current, Hashtable args, string vectorKey)
    {
        Vector3 v = args.ContainsKey(vectorKey) ? (Vector3)args[vectorKey] : current;
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    // Start values are read when the delay has passed.
    private void Begin()
    {
        if (m_Kind == Kind.Move)
        {
            Vector3 current = m_Local ? transform.localPosition : transform.position;
            m_From = current;
            m_To = Target(current, m_Args, "position");
        }
        else
        {
            Vector3 current = transform.localScale;
            m_From = current;
            m_To = Target(current, m_Args, "scale");
        }
        m_Started = true;
    }

    private void Update()
    {
        if (m_Stopped)
            return;
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed < m_Delay)
            return;
        if (!m_Started)
            Begin();
        float t = m_Time <= 0f ? 1f : Math.Min(1f, (m_Elapsed - m_Delay) / m_Time);
        Apply(Ease(m_Ease, t));
        if (t >= 1f)
            Remove();
    }

    private void Apply(float e)
    {
        object value = Lerp(m_From, m_To, e);
        switch (m_Kind)
        {
            case Kind.Move:
                if (m_Local)
                    transform.localPosition = (Vector3)value;
                else
                    transform.position = (Vector3)value;
                break;
            case Kind.Scale:
                transform.localScale = (Vector3)value;
                break;
        }
        if (!string.IsNullOrEmpty(m_OnUpdate))
            gameObject.SendMessage(m_OnUpdate, value);
    }

    private void OnDestroy()
    {
        s_Live.Remove(this);
    }

    private void Remove()
    {
        m_Stopped = true;
        s_Live.Remove(this);
        Destroy(this);
    }

    /// <summary>
    /// ValueTo interpolates only Rect, Vector3 and values convertible to float here. Anything else,
    /// such as Color or Vector2, which iTween's ValueTo also interpolates, fails in
    /// Convert.ToSingle.
    /// </summary>
    private static object Lerp(object from, object to, float e)
    {
        if (from is Rect && to is Rect)
        {
            Rect a = (Rect)from, b = (Rect)to;
            return new Rect(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.width, b.width, e), Lerp(a.height, b.height, e));
        }
        if (from is Vector3 && to is Vector3)
        {
            Vector3 a = (Vector3)from, b = (Vector3)to;
            return new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e));
        }
        return Lerp(Convert.ToSingle(from), Convert.ToSingle(to), e);
    }

    private static float Lerp(float a, float b, float e)
    {
        return a + (b - a) * e;
    }

    private static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeOutCirc:
                return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            default:
                return t;
        }
    }
}
