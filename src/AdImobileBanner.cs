using UnityEngine;

/// <summary>
/// 表示のみのシーンにて表示するUnityアドシちゃん
/// </summary>
public class AdImobileBanner : MonoBehaviour {
	
	/// <summary>
	/// パブリッシャーID
	/// </summary>
	public static readonly string IMOBILE_BANNER_PID = "YOUR_PUBLISHER_ID";
	
	/// <summary>
	/// メディアID
	/// </summary>
	public static readonly string IMOBILE_BANNER_MID = "YOUR_MEDIA_ID";

	/// <summary>
	/// スポットID
	/// </summary>
	public static readonly string IMOBILE_BANNER_SID = "YOUR_BANNER_SPOT_ID";
	
	// Use this for initialization
	void Start () {
		// The banner is registered, started and shown only when a publisher ID is set. An empty ID
		// leaves this scene without a banner.
		if(IMOBILE_BANNER_PID != string.Empty) {
			
			// The spot is registered before start and show, which refer to it by the same spot ID.
			IMobileSdkAdsUnityPlugin.registerInline(IMOBILE_BANNER_PID, IMOBILE_BANNER_MID, IMOBILE_BANNER_SID);
			IMobileSdkAdsUnityPlugin.start(IMOBILE_BANNER_SID);
			
			IMobileSdkAdsUnityPlugin.show(IMOBILE_BANNER_SID, IMobileSdkAdsUnityPlugin.AdType.Inline, IMobileSdkAdsUnityPlugin.AdAlignPosition.Center, IMobileSdkAdsUnityPlugin.AdValignPosition.Bottom);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
