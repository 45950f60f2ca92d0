// Stand-in for iTween (the tweening library): MoveTo and MoveFrom with Hash arguments ("x", "y", "z", "time",
// "easeType"). The tween is a component on the target that moves its world position on the frame loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, linear }

    Vector3 _from, _to;
    float _time, _elapsed;
    EaseType _easeType;
    bool _running;   // false on a finished tween, and on a copy made by Instantiate

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("Hash requires an even number of arguments!");
        var table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }

    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, true); }

    // A new move replaces one still running on the same object. MoveFrom puts the object at the given
    // place at once and moves it back to where it was.
    static void Launch(GameObject target, Hashtable args, bool from)
    {
        foreach (var running in target.GetComponents<iTween>())
        {
            running._running = false;
            Destroy(running);
        }
        var here = target.transform.position;
        var there = new Vector3(Number(args, "x", here.x), Number(args, "y", here.y), Number(args, "z", here.z));
        var tween = target.AddComponent<iTween>();
        tween._running = true;
        tween._from = from ? there : here;
        tween._to = from ? here : there;
        tween._time = Number(args, "time", 1f);
        tween._easeType = args.ContainsKey("easeType") ? Ease(args["easeType"]) : EaseType.easeOutExpo;
        if (from) target.transform.position = there;
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    static EaseType Ease(object value)
    {
        return value is string name ? (EaseType)Enum.Parse(typeof(EaseType), name, true) : (EaseType)value;
    }

    void Update()
    {
        if (!_running) return;
        _elapsed += Time.deltaTime;
        var t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        var eased = t >= 1f ? 1f : _easeType == EaseType.linear ? t : 1f - Mathf.Pow(2f, -10f * t);
        transform.position = _from + (_to - _from) * eased;
        if (t >= 1f)
        {
            _running = false;
            Destroy(this);
        }
    }
}
