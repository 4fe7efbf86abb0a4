using UnityEngine;

/// <summary>
/// インタースティシャルのみでゲームに戻らないシーンにて表示するUnityアドシちゃん
/// </summary>
public class AdImobileInterstitial : MonoBehaviour {

	public bool autoshot = false;
	private static bool isloaded = false;

	/// <summary>
	/// パブリッシャーID
	/// </summary>
	public static readonly string IMOBILE_INTERSTITIAL_PID = "YOUR_PUBLISHER_ID";

	/// <summary>
	/// メディアID
	/// </summary>
	public static readonly string IMOBILE_INTERSTITIAL_MID = "YOUR_MEDIA_ID";

	/// <summary>
	/// スポットID
	/// </summary>
	public static readonly string IMOBILE_INTERSTITIAL_SID = "YOUR_INTERSTITIAL_SPOT_ID";
	
	// Use this for initialization
	void Start () {
		if(IMOBILE_INTERSTITIAL_PID != string.Empty) {
			IMobileSdkAdsUnityPlugin.addObserver(gameObject.name);
			IMobileSdkAdsUnityPlugin.registerFullScreen(IMOBILE_INTERSTITIAL_PID, IMOBILE_INTERSTITIAL_MID, IMOBILE_INTERSTITIAL_SID);
			IMobileSdkAdsUnityPlugin.start(IMOBILE_INTERSTITIAL_SID);
	
			#if UNITY_IPHONE
			IMobileSdkAdsUnityPlugin.loadFullScreen(IMOBILE_INTERSTITIAL_SID);
			#endif
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(IMOBILE_INTERSTITIAL_PID != string.Empty) {
			#if UNITY_IPHONE
			if (isloaded == false) {
				IMobileSdkAdsUnityPlugin.loadFullScreen(IMOBILE_INTERSTITIAL_SID);
			}
			#endif

			if( isloaded == true && autoshot == true ){
				autoshot = false;
				ShowInterStitial ();
			}
		}		
	}
	
	/// <summary>
	/// 広告準備完了通知
	/// </summary>
	/// <param name="value">Value.</param>
	private void imobileSdkAdsSpotDidReady(string value){
		if (value == IMOBILE_INTERSTITIAL_SID) {
			isloaded = true;
		}
	}
	
	public void ShowInterStitial(){
		//条件に成功
		if (IMOBILE_INTERSTITIAL_PID != string.Empty && isloaded == true) {
			Debug.Log ("広告表示成功");
			IMobileSdkAdsUnityPlugin.show(IMOBILE_INTERSTITIAL_SID);
		}
	}
	
}
