// Stands in for the iTween tweening plug-in: ScaleTo and MoveTo add a component that moves the
// object's scale or local position to the target over "time" seconds after "delay", then removes
// itself. The game tweens in local space only ("islocal"), and moves along x only.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool scaling;
    float time;
    float delay;
    string easeType;
    Hashtable args;
    float elapsed;
    bool started;
    Vector3 from;
    Vector3 to;

    /// <summary>Pairs of key and value into a table.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, true);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, false);
    }

    static void Launch(GameObject target, Hashtable args, bool scaling)
    {
        var tween = target.AddComponent<iTween>();
        tween.scaling = scaling;
        tween.args = args;
        tween.easeType = args.ContainsKey("easeType") ? (string)args["easeType"] : "linear";
        tween.time = Convert.ToSingle(args["time"]);
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            // The start is taken when the tween begins, after its delay.
            started = true;
            from = Current();
            to = from;
            if (scaling)
            {
                to = (Vector3)args["scale"];
            }
            else
            {
                to.x = Convert.ToSingle(args["x"]);
            }
        }
        float t = Mathf.Clamp01((elapsed - delay) / time);
        float e = Ease(easeType, t);
        Apply(from + (to - from) * e);
        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    // "easeInOutExpo", else linear.
    static float Ease(string easeType, float t)
    {
        if (easeType != "easeInOutExpo") return t;
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        return t < 0.5f
            ? 0.5f * Mathf.Pow(2f, 20f * t - 10f)
            : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
    }

    Vector3 Current()
    {
        return scaling ? transform.localScale : transform.localPosition;
    }

    void Apply(Vector3 value)
    {
        if (scaling) transform.localScale = value;
        else transform.localPosition = value;
    }
}
