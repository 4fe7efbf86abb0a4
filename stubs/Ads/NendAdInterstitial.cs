// Stand-in for the nend ad SDK's interstitial (an ad service, not rebuilt): only the members the game calls.
// Load reports the ad loaded at once; Show logs instead of showing an ad.
using System;
using UnityEngine;

namespace NendUnityPlugin.AD
{
	public class NendAdInterstitialLoadEventArgs : EventArgs
	{
		public string SpotId;
	}

	public class NendAdInterstitial
	{
		static NendAdInterstitial instance;
		public static NendAdInterstitial Instance { get { return instance ?? (instance = new NendAdInterstitial()); } }

		public event EventHandler<NendAdInterstitialLoadEventArgs> AdLoaded;

		public void Load(string apiKey, string spotId)
		{
			EventHandler<NendAdInterstitialLoadEventArgs> h = AdLoaded;
			if (h != null) h(this, new NendAdInterstitialLoadEventArgs { SpotId = spotId });
		}

		public void Show() { Debug.Log("nend: ad shown"); }
	}
}
