// Stand-in for the i-mobile ad SDK's Unity plugin (an ad service, not rebuilt): only the members the game calls.
// A started full-screen spot reports itself ready to the observers; show logs instead of showing an ad.
using System.Collections.Generic;
using UnityEngine;

public class IMobileSdkAdsUnityPlugin
{
	public enum AdType { Inline, FullScreen }
	public enum AdAlignPosition { Left, Center, Right }
	public enum AdValignPosition { Top, Middle, Bottom }

	static List<string> observers = new List<string>();
	static HashSet<string> fullScreen = new HashSet<string>();

	public static void addObserver(string gameObjectName) { if (!observers.Contains(gameObjectName)) observers.Add(gameObjectName); }
	public static void registerInline(string pid, string mid, string sid) { fullScreen.Remove(sid); }
	public static void registerFullScreen(string pid, string mid, string sid) { fullScreen.Add(sid); }
	public static void start(string sid) { if (fullScreen.Contains(sid)) Ready(sid); }
	public static void loadFullScreen(string sid) { if (fullScreen.Contains(sid)) Ready(sid); }

	static void Ready(string sid)
	{
		foreach (string name in observers)
		{
			GameObject go = GameObject.Find(name);
			if (go != null) go.SendMessage("imobileSdkAdsSpotDidReady", sid, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void show(string sid) { Debug.Log("i-mobile: ad shown (" + sid + ")"); }
	public static void show(string sid, AdType type, AdAlignPosition align, AdValignPosition valign)
	{
		Debug.Log("i-mobile: ad shown (" + sid + ", " + type + ", " + align + " " + valign + ")");
	}
}
