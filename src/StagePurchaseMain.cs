/*
 * Runs the stage purchase screen. On start it either waits for the billing system to initialize
 * behind a loading dialog, or fills the label at once from saved player data and the cached price.
 * The buy and restore buttons pass callbacks to the UnibillSys singleton. Its purchase, cancel,
 * defer and failure callbacks clear buyflg and close or open popups through the Dialog singleton,
 * and a stage purchase sets and saves PlayerData.BuyStage. Each popup is described by a PopUPData
 * stored under POPUPDATA in GameDataMan. The back button and the popups' OK return to the scene
 * stored under BACK_SCENE by the calling screen.
 */
using UnityEngine;
using Unibill;

public class StagePurchaseMain : MonoBehaviour {

	private const string DLC_ID = "episode2";
	
	
	
	private int selectedItemIndex = 0;
	
	
	
	/// <summary>
	/// 表示するフォント
	/// </summary>
	public Font font;
	
	/// <summary>
	/// 購入実行中
	/// </summary>
	private bool buyflg;
	
	/// <summary>
	/// 値段ラベル
	/// </summary>
	public UILabel label;
	
	public UIButton stageBuyButton;
	
	private int unityadsCoin = 500;
	
	private void Start(){
		
		// purcha_ready is set only by a successful onBillerReady2, so billing is initialized once
		// and later visits skip straight to Init.
		if( !Singleton<GameDataMan>.I.purcha_ready ){
			
			Logger.Log("初期化パターン");
			
			// This loading dialog stays open until onBillerReady2 removes it.
			Singleton<Dialog>.I.SetDialogWindow("PopUpLorde", "Lorde_UI_Root", "Lorde_Panel");
			
			Singleton<UnibillSys>.I.initStart(onBillerReady2);
		}
		else{
			Logger.Log("初期化しない");
			Init();
		}
		
		// Init fills the label before billing reports back, so onBillerReady2 calls it again once
		// the price is cached.
		Init();
	}
	
	private void Init(){
		//課金状態を調べる
		PlayerData pd = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
		
		//課金済み
		if( pd.BuyStage ){
			stageBuyButton.isEnabled = false;
			label.text = "[000000]既に購入されています。\n\nアプリを削除した後再びインストールした際、[ff0000]リストア[000000]ボタンを押すことで購入情報を取得できます。[-]";
		}
		else{
			string cost = Singleton<GameDataMan>.I.purcha_cost;
			label.text = "[000000]19ステージからは有料ステージとなります。\n\n一度ステージを購入する事で、\n以降全てのステージがプレイできるようになります。\n引き続き「あざころ」をお楽しみください！！\n\nステージ購入（価格 "+cost+"）[-]";
		}
		
	}
	
	#region ビリング関数

	/// <summary>
	/// Callback handed to initStart. On success it marks billing ready and caches the localized
	/// price of the item whose Id equals PURCHASE_STAGE_ID; if no item matches, purcha_cost keeps
	/// its earlier value. On failure the loading dialog is swapped for an error popup whose OK
	/// leads to OnBackTitle.
	/// </summary>
	public void onBillerReady2( UnibillState state, PurchasableItem[] items ){
	
		buyflg = false;
		
		Logger.Log("onBillerReady2:" + state );
		if (state == UnibillState.SUCCESS){
			Singleton<GameDataMan>.I.purcha_ready = true;
		    foreach(PurchasableItem pi in items){
				if( Singleton<UnibillSys>.I.PURCHASE_STAGE_ID == pi.Id ){
					Singleton<GameDataMan>.I.purcha_cost = pi.localizedPriceString;
				}
		    }
		
			Logger.Log("作成");
			Singleton<Dialog>.I.DellDialogWindowInvoke();
		}
		else{
			Singleton<Dialog>.I.DellDialogWindow();
			
			Singleton<Dialog>.I.SetDialogWindow("PopUP", "PopUP_UI_Root", "PopUP_Panel");
			
			PopUP.PopUPData data = new PopUP.PopUPData();
			data.TypeFlg = 1;
			data.Ok = OnBackTitle;
			data.Ng = null;
			data.title = "エラー";
			data.text  = "課金処理の初期化に失敗しました。";
			Singleton<GameDataMan>.I.SetData<PopUP.PopUPData>(data, GameDataMan.DATA_TAG.POPUPDATA);
		}
		
		// Runs after either result so the label shows the newly cached price or the purchase
		// state.
		Init();
	}
	
	/// <summary>
	/// Loads the stored return scene at once, unlike the back button, which fades through FadeMan.
	/// </summary>
	public void OnBackTitle(){
		GameDataMan.BackSceneParam data = Singleton<GameDataMan>.I.GetData<GameDataMan.BackSceneParam>(GameDataMan.DATA_TAG.BACK_SCENE);
		Logger.Log("sceneName : " + data.sceneName);
		Application.LoadLevel(  data.sceneName );
	}
	
	public void OnClose(){
		
	}
	
	/// <summary>
	/// 購入成功給与
	/// </summary>
	/// <param name='e'>
	/// E.
	/// </param>
	private void onPurchased( PurchaseEvent e = null){
		
		// With a null event, saving and the label refresh are skipped, but the completion popup
		// below is still shown.
		if( e != null ){
			Logger.Log("buyflg: " + buyflg);
			Logger.Log( "Purchase OK: " + e.PurchasedItem.Id );
			Logger.Log( "Receipt: " + e.Receipt );
			Logger.Log( string.Format( "{0} has now been purchased {1} times.",
				e.PurchasedItem.name,
				Unibiller.GetPurchaseCount( e.PurchasedItem ) ) );
			
			
			// Only the stage item unlocks anything; other item Ids still reach the completion
			// popup.
			if( e.PurchasedItem.Id == Singleton<UnibillSys>.I.PURCHASE_STAGE_ID ){
				PlayerData pd = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
				pd.BuyStage = true;
				// Saved so Init here and the stage select screen read BuyStage as true.
				pd.Save();
				
				Logger.Log("Save By Data");
				
			}
			
			
			Init();
		}
		
		Logger.Log("buyflg: " + buyflg);
		//完了ポップ
		PopUP.PopUPData data = new PopUP.PopUPData();
		data.TypeFlg = 1;
		data.title = "確認";
		data.text  = "ステージ開放を購入しました。";
		data.Ok   = OnBackTitle;
		data.Ng   = null;
		Singleton<GameDataMan>.I.SetData<PopUP.PopUPData>(data, GameDataMan.DATA_TAG.POPUPDATA);
		Singleton<Dialog>.I.SetDialogWindow("PopUP", "PopUP_UI_Root", "PopUP_Panel");
		
		buyflg = false;
	
	}
	
	/// <summary>
	/// 購入キャンセル
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void onCancelled( PurchasableItem item ){
		buyflg = false;
		Singleton<Dialog>.I.DellDialogWindow();
		Logger.Log( "Purchase cancelled: " + item.Id );
	}
	
	/// <summary>
	/// 購入保護
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void onDeferred( PurchasableItem item ){
		buyflg = false;
		Debug.Log( "Purchase deferred blud: " + item.Id );
		Singleton<Dialog>.I.DellDialogWindow();
	}
	
	/// <summary>
	/// 失敗
	/// </summary>
	/// <param name='item'>
	/// Item.
	/// </param>
	private void onFailed( PurchaseFailedEvent item ){
		buyflg = false;
		Singleton<Dialog>.I.DellDialogWindow();
		if( item != null ){
			Logger.Log( "Purchase failed: " + item.PurchasedItem.Id );
		}
		// A user-cancelled failure returns quietly once the dialog is closed, ItemAlreadyOwned
		// points the player to restore, and any other reason or a null item gets this network
		// message.
		string message = "購入に失敗しました。\n通信環境の良い場所でもう一度お試しください。";
		if( item != null && item.Reason == PurchaseFailureReason.ItemAlreadyOwned ){
			message = "このアイテムはすでに購入しています。\nリストアボタンをお試しください";
		}
		else if( item != null && item.Reason == PurchaseFailureReason.UserCancelled ){
			return;
		}
		PopUP.PopUPData data = new PopUP.PopUPData();
		data.TypeFlg = 1;
		data.title = "エラー";
		data.text  = message;
		PopUP.CallOKButton      call = new PopUP.CallOKButton(OnClose);
		data.Ok   = null;
		data.Ng   = null;
		Singleton<GameDataMan>.I.SetData<PopUP.PopUPData>(data, GameDataMan.DATA_TAG.POPUPDATA);
		Singleton<Dialog>.I.SetDialogWindow("PopUP", "PopUP_UI_Root", "PopUP_Panel");
		
		
	}
	#endregion
	
	public void Update(){
	}
	
	
	
	/// <summary>
	/// Dispatches on the clicked button's name. Taps during a fade are dropped before any sound.
	/// </summary>
	public void OnButton(){
		if( Singleton<FadeMan>.I.isFading ){
			return;
		}
		
		Singleton<SoundMan>.I.PlaySE("OK");
		Logger.Log("OnButton::::" + buyflg );
		if( buyflg == true ){
			
		}
		else{
			
			string name = UIButton.current.name;
			
			//戻る
			if( name == "ButtonBack1" ){
				GameDataMan.BackSceneParam data = Singleton<GameDataMan>.I.GetData<GameDataMan.BackSceneParam>(GameDataMan.DATA_TAG.BACK_SCENE);
				Logger.Log("sceneName : " + data.sceneName);
				Singleton<FadeMan>.I.LoadLevel(  data.sceneName,0.5f);
			}
			// 購入
			else if( name == "ButtonBuy2" ){
				
				// Set before BuyItem so that repeated taps are ignored until a billing callback
				// clears the flag.
				buyflg = true;
				Logger.Log("OnButton buyflg: " + buyflg );
				
				int count = 0;
				Singleton<UnibillSys>.I.BuyItem( Singleton<UnibillSys>.I.PURCHASE_STAGE_ID, onPurchased ,onCancelled ,onDeferred ,onFailed);
			}
			//リストア
			else if( name == "ButtonRestore3" ){
				//リストア条件に変更
				Logger.Log("start restore");
				Singleton<UnibillSys>.I.Restore(OnRestore);
			}

		}
	}
	
	/// <summary>
	/// Callback from Restore. It returns with no popup if a fade is running. Init runs first so the
	/// label matches the current PlayerData. The "not purchased" text is used only when restore
	/// reports false and BuyStage is still false; any other combination reports success.
	/// </summary>
	public void OnRestore(bool restoreFlg){
		
		if( Singleton<FadeMan>.I.isFading ){
			return;
		}
		
		Logger.Log("RestoreComplete");
		
		Init();
		
		string message = "課金情報を取得しました。";
		
		PlayerData pd = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
		
		
		if( restoreFlg == false && pd.BuyStage == false ){
			//リストアの情報がない場合
			message = "ステージを購入していません。";
		}
		
		//完了ポップ
		PopUP.PopUPData data = new PopUP.PopUPData();
		data.TypeFlg = 1;
		data.title = "リストア";
		data.text  = message;
		PopUP.CallOKButton      call = new PopUP.CallOKButton(OnClose);
		data.Ok   = null;
		data.Ng   = null;
		Singleton<GameDataMan>.I.SetData<PopUP.PopUPData>(data, GameDataMan.DATA_TAG.POPUPDATA);
		Singleton<Dialog>.I.SetDialogWindow("PopUP", "PopUP_UI_Root", "PopUP_Panel");
		
	}
	
	/// <summary>
	/// 特定商取引法に基づく表示
	/// </summary>
	public void OnClickTokusyo(){
		
		if( Singleton<FadeMan>.I.isFading ){
			return;
		}
		
		if( buyflg == true ){
			
		}
		else{
			Singleton<SoundMan>.I.PlaySE("OK");
			//ダイアログ
			Singleton<Dialog>.I.SetDialogWindow("PopUPTokusho", "PopUPTokusho_UI_Root", "PopUPTokusho_Panel");
		}
		
	}
	
	/// <summary>
	/// Has UnibillSys drop the callbacks this screen registered once the screen is gone.
	/// </summary>
	public void OnDestroy(){
		Logger.Log("OnDestroy");
		Singleton<UnibillSys>.I.ResetCallBack();
	}
}
