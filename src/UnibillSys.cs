/*
 * Wraps the static Unibiller billing API in a singleton that persists across scenes. Each request
 * stores the caller's callbacks in fields and then starts the Unibiller call. The answer arrives
 * later through static event handlers, which pass it to whichever instance is currently live. Init
 * and restore callbacks are cleared before they run, while purchase callbacks stay set until the
 * next BuyItem or ResetCallBack. During a restore, a returned stage unlock is saved into the
 * player data and reported to the restore callback instead of the purchase callback.
 */
using System;
using UnityEngine;
using Unibill;

/// <summary>
/// 課金の窓口。Title シーンの "UnibillSys" に置き、シーンをまたいで残る。
/// 呼び出し元のコールバックを預かり、Unibiller の答えが来たら返す。
/// </summary>
public class UnibillSys : Singleton<UnibillSys>
{
	/// <summary>ステージ開放の商品ID</summary>
	public string PURCHASE_STAGE_ID = "stage_unlock";

	// Unibiller のイベントは一度だけ登録し、いま生きている窓口へ渡す
	static UnibillSys live;
	/// <summary>
	/// Unibiller's events are static, so the handlers are added only once, and they look up live
	/// each time they fire; an instance that becomes live later receives the answers without a
	/// second set of handlers being added.
	/// </summary>
	static bool hooked;

	Action<UnibillState, PurchasableItem[]> initCall;
	Action<PurchaseEvent> purchasedCall;
	Action<PurchasableItem> cancelledCall, deferredCall;
	Action<PurchaseFailedEvent> failedCall;
	Action<bool> restoreCall;
	bool restoring, restoredStage;

	void Awake()
	{
		// An instance that fails this check is destroyed before it sets live or touches the
		// Unibiller events.
		if (this != Singleton<UnibillSys>.I)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		base.Awake();
		live = this;
		if (hooked) return;
		hooked = true;
		Unibiller.onBillerReady += s => { if (live) live.OnBillerReady(s); };
		Unibiller.onPurchaseCompleteEvent += e => { if (live) live.OnPurchased(e); };
		Unibiller.onPurchaseCancelled += i => { if (live && live.cancelledCall != null) live.cancelledCall(i); };
		Unibiller.onPurchaseDeferred += i => { if (live && live.deferredCall != null) live.deferredCall(i); };
		Unibiller.onPurchaseFailed += e => { if (live && live.failedCall != null) live.failedCall(e); };
		Unibiller.onTransactionsRestored += ok => { if (live) live.OnRestored(ok); };
	}

	public void initStart(Action<UnibillState, PurchasableItem[]> callback)
	{
		initCall = callback;
		Unibiller.Initialise();
	}

	public void BuyItem(string id, Action<PurchaseEvent> onPurchased, Action<PurchasableItem> onCancelled,
		Action<PurchasableItem> onDeferred, Action<PurchaseFailedEvent> onFailed)
	{
		purchasedCall = onPurchased;
		cancelledCall = onCancelled;
		deferredCall = onDeferred;
		failedCall = onFailed;
		Unibiller.initiatePurchase(id);
	}

	/// <summary>リストア。callback にはステージ開放が戻ったかどうかを渡す。</summary>
	public void Restore(Action<bool> callback)
	{
		restoreCall = callback;
		// restoring must be true before restoreTransactions runs, so that the purchase events
		// raised by the restore go to the restore branch of OnPurchased rather than to
		// purchasedCall.
		restoring = true;
		restoredStage = false;
		Unibiller.restoreTransactions();
	}

	public void ResetCallBack()
	{
		initCall = null;
		purchasedCall = null;
		cancelledCall = deferredCall = null;
		failedCall = null;
		restoreCall = null;
	}

	void OnBillerReady(UnibillState state)
	{
		Action<UnibillState, PurchasableItem[]> call = initCall;
		initCall = null;
		if (call != null) call(state, Unibiller.AllPurchasableItems);
	}

	void OnPurchased(PurchaseEvent e)
	{
		// リストア中に戻った購入は、購入済みとして保存する
		if (!restoring)
		{
			if (purchasedCall != null) purchasedCall(e);
			return;
		}
		// Only the stage unlock counts during a restore; any other restored item is dropped
		// without reaching a callback.
		if (e.PurchasedItem.Id != PURCHASE_STAGE_ID) return;
		restoredStage = true;
		PlayerData pd = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
		pd.BuyStage = true;
		pd.Save();
	}

	void OnRestored(bool success)
	{
		restoring = false;
		Action<bool> call = restoreCall;
		restoreCall = null;
		// The callback gets true only if the restore succeeded and a stage unlock came back during
		// it; a successful restore with no stage item gives false.
		if (call != null) call(success && restoredStage);
	}
}
