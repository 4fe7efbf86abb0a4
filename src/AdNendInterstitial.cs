/*
 * Requests a nend interstitial ad when the component starts and sets a flag once the load event
 * arrives. Showing works only after that flag is set, and OnDestroy removes the event handler.
 */
using UnityEngine;
using NendUnityPlugin.AD;

public class AdNendInterstitial : MonoBehaviour{
	private bool isloaded;

	void Start () {
		//SPOT取得の為のスクリプトこうしんのため、上と下は使わなくてもいい
		NendAdInterstitial.Instance.AdLoaded += OnFinishLoadInterstitialAd;

		//インタースティシャル広告
		//Loadメソッドを呼び出して次の広告を用意します。
		//API KEY、SPOT ID は「管理画面 > メディア設定 > メディア情報 （https://adnex.nend.net/media/mediaview）」で確認できます。
		NendAdInterstitial.Instance.Load ("YOUR_NEND_API_KEY", "YOUR_NEND_SPOT_ID");

	}

	public void OnDestroy(){
		// Without this, the shared Instance would still hold a reference to this destroyed
		// component.
		NendAdInterstitial.Instance.AdLoaded -= OnFinishLoadInterstitialAd;
	}

	/// <summary>
	/// ネンドのSPOTディスプレイリンクを使った。広告が読み込まれた時に呼び出される
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public void OnFinishLoadInterstitialAd(object sender, NendAdInterstitialLoadEventArgs args){
		Logger.Log("広告のロード完了イベントを受け取りました。");
		isloaded = true;
	}

	public bool isLoaded(){
		return isloaded;
	}

	//ネンドの広告の呼び出し、GameManageから呼び出される
	public void ShowNend(){
		// Calls made before the load event arrives do nothing.
		if (isloaded) {
			Debug.Log ("広告表示");
			NendAdInterstitial.Instance.Show ();

		} 

	}


}
