// Stand-in for iTween (a tweening library, not served by any registry): only the members the game calls.
// Each tween is a component on its target, run in scaled time; callbacks go out by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInCubic, easeOutExpo, easeOutBack }
	public enum LoopType { none, pingPong }
	enum Kind { Move, Scale, Value }

	Kind kind;
	Dictionary<string, object> args;
	float time, clock, from, to;
	EaseType ease;
	LoopType loop;
	bool isLocal, started, dead;
	int legs;
	Vector3 from3, to3;

	public static Hashtable Hash(params object[] a)
	{
		Hashtable h = new Hashtable();
		if (a.Length % 2 != 0) Debug.LogError("iTween.Hash: odd number of arguments");
		for (int i = 0; i + 1 < a.Length; i += 2) h[a[i]] = a[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable h) { Launch(target, h, Kind.Move); }
	public static void ScaleTo(GameObject target, Hashtable h) { Launch(target, h, Kind.Scale); }
	public static void ValueTo(GameObject target, Hashtable h) { Launch(target, h, Kind.Value); }

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Kill();
	}

	static void Launch(GameObject target, Hashtable h, Kind kind)
	{
		if (target == null) return;
		Dictionary<string, object> a = new Dictionary<string, object>();
		foreach (DictionaryEntry e in h) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = a;
		t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		t.clock = a.ContainsKey("delay") ? -Convert.ToSingle(a["delay"]) : 0f;
		t.ease = ToEnum(a, "easetype", EaseType.easeOutExpo);
		t.loop = ToEnum(a, "looptype", LoopType.none);
		t.isLocal = a.ContainsKey("islocal") && Convert.ToBoolean(a["islocal"]);
	}

	static T ToEnum<T>(Dictionary<string, object> a, string key, T def) where T : struct
	{
		object v;
		if (!a.TryGetValue(key, out v) || v == null) return def;
		if (v is T) return (T)v;
		T r;
		return Enum.TryParse(v.ToString(), true, out r) ? r : def;
	}

	void Kill() { dead = true; Destroy(this); }

	// 遅延の後に始点を取り、同じ物の同じ種類の動き (値以外) は古い方を止める
	void Begin()
	{
		started = true;
		if (kind != Kind.Value)
			foreach (iTween t in GetComponents<iTween>())
				if (t != this && t.started && !t.dead && t.kind == kind) t.Kill();
		if (kind == Kind.Value)
		{
			from = Convert.ToSingle(args["from"]);
			to = Convert.ToSingle(args["to"]);
			return;
		}
		from3 = kind == Kind.Scale ? transform.localScale : isLocal ? transform.localPosition : transform.position;
		to3 = from3;
		// Only x, y and z are read: a position or scale argument (a Vector3 or a Transform), speed
		// and onstart are ignored here, though iTween reads all of them.
		if (args.ContainsKey("x")) to3.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) to3.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) to3.z = Convert.ToSingle(args["z"]);
	}

	void Update()
	{
		if (dead) return;
		// Always advances by scaled Time.deltaTime: an ignoretimescale argument is never read,
		// whereas iTween then runs the tween in real time.
		clock += Time.deltaTime;
		if (clock < 0f) return;
		if (!started) Begin();
		float p = time > 0f ? clock / time : 1f;
		bool done = loop == LoopType.none && p >= 1f - 1e-4f;
		// 往復は区切りごとに端の値をちょうど渡す
		if (loop == LoopType.pingPong && Mathf.FloorToInt(p) > legs)
		{
			legs = Mathf.FloorToInt(p);
			Apply(legs % 2 == 0 ? 0f : 1f);
			return;
		}
		if (done) p = 1f;
		else if (loop == LoopType.pingPong) { int n = Mathf.FloorToInt(p); p -= n; if (n % 2 == 1) p = 1f - p; }
		Apply(done ? 1f : Ease(ease, p));
		if (!done) return;
		dead = true;
		object cb;
		if (args.TryGetValue("oncomplete", out cb) && cb != null)
		{
			object target, param;
			args.TryGetValue("oncompletetarget", out target);
			args.TryGetValue("oncompleteparams", out param);
			GameObject go = target as GameObject ?? gameObject;
			if (go != null) go.SendMessage(cb.ToString(), param, SendMessageOptions.DontRequireReceiver);
		}
		Destroy(this);
	}

	void Apply(float e)
	{
		if (kind == Kind.Value)
		{
			float v = e == 1f ? to : from + (to - from) * e;
			object cb, target;
			if (!args.TryGetValue("onupdate", out cb) || cb == null) return;
			args.TryGetValue("onupdatetarget", out target);
			GameObject go = target as GameObject ?? gameObject;
			if (go != null) go.SendMessage(cb.ToString(), v, SendMessageOptions.DontRequireReceiver);
			return;
		}
		Vector3 v3 = e == 1f ? to3 : from3 + (to3 - from3) * e;
		if (kind == Kind.Scale) transform.localScale = v3;
		else if (isLocal) transform.localPosition = v3;
		else transform.position = v3;
	}

	// 0..1 の進み具合に緩急を付ける (Back は少しはみ出す)。既定は iTween と同じ easeOutExpo
	static float Ease(EaseType t, float v)
	{
		const float s = 1.70158f;
		switch (t)
		{
			case EaseType.easeInCubic: return v * v * v;
			case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * v);
			case EaseType.easeOutBack: v -= 1f; return v * v * ((s + 1f) * v + s) + 1f;
			default: return v;
		}
	}
}
