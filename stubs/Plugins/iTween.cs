// Stands in for the iTween tweening plug-in: ScaleTo and MoveTo add a component that moves the
// object's scale or position to the target over "time" seconds after "delay", then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool scaling;
    bool isLocal;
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
        if (args.Length % 2 != 0)
        {
            throw new ArgumentException("iTween.Hash needs key and value pairs");
        }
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
        string easeType = args.ContainsKey("easeType") ? (string)args["easeType"] : "linear";
        Ease(easeType, 0f);
        var tween = target.AddComponent<iTween>();
        tween.scaling = scaling;
        tween.args = args;
        tween.easeType = easeType;
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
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
            var key = scaling ? "scale" : "position";
            if (args.ContainsKey(key))
            {
                to = (Vector3)args[key];
            }
            if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
            if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
            if (args.ContainsKey("z")) to.z = Convert.ToSingle(args["z"]);
        }
        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        float e = Ease(easeType, t);
        Apply(from + (to - from) * e);
        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    static float Ease(string easeType, float t)
    {
        switch (easeType)
        {
            case "linear":
                return t;
            case "easeInOutExpo":
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return t < 0.5f
                    ? 0.5f * Mathf.Pow(2f, 20f * t - 10f)
                    : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
            default:
                throw new ArgumentException("iTween stand-in: unknown easeType " + easeType);
        }
    }

    Vector3 Current()
    {
        if (scaling) return transform.localScale;
        return isLocal ? transform.localPosition : transform.position;
    }

    void Apply(Vector3 value)
    {
        if (scaling) transform.localScale = value;
        else if (isLocal) transform.localPosition = value;
        else transform.position = value;
    }
}
