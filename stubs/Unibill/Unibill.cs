// Stand-in for Unibill (an in-app billing library, not served by any registry): only the members the game calls.
// A billing service is not rebuilt: it answers on a later frame from its own catalogue, and answers
// unpaid (a purchase fails; a restore finds only what a test marked owned with StandInOwn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unibill
{
	public enum UnibillState { SUCCESS, CRITICAL_ERROR }
	public enum PurchaseFailureReason { ItemAlreadyOwned, UserCancelled, Unknown }

	public class PurchasableItem
	{
		public readonly string Id, name, localizedPriceString;
		public PurchasableItem(string id, string n, string price) { Id = id; name = n; localizedPriceString = price; }
	}

	public class PurchaseEvent
	{
		public readonly PurchasableItem PurchasedItem;
		public readonly string Receipt;
		public PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
	}

	public class PurchaseFailedEvent
	{
		public readonly PurchasableItem PurchasedItem;
		public readonly PurchaseFailureReason Reason;
		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason r) { PurchasedItem = item; Reason = r; }
	}

	public static class Unibiller
	{
		static readonly PurchasableItem[] catalogue = { new PurchasableItem("stage_unlock", "ステージ開放", "¥120") };
		static readonly HashSet<string> owned = new HashSet<string>();
		static bool ready;

		public static event Action<UnibillState> onBillerReady;
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchasableItem> onPurchaseCancelled, onPurchaseDeferred;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
		public static event Action<bool> onTransactionsRestored;

		public static PurchasableItem[] AllPurchasableItems { get { return ready ? (PurchasableItem[])catalogue.Clone() : new PurchasableItem[0]; } }
		public static PurchasableItem GetPurchasableItemById(string id) { return Array.Find(catalogue, i => i.Id == id); }
		public static int GetPurchaseCount(PurchasableItem item) { return item != null && owned.Contains(item.Id) ? 1 : 0; }

		public static void Initialise()
		{
			Answers.Later(() => { ready = true; if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS); });
		}

		public static void initiatePurchase(string id)
		{
			PurchasableItem item = GetPurchasableItemById(id);
			Answers.Later(() =>
			{
				if (item == null) Debug.LogError("Unibiller: unknown item " + id);
				else if (onPurchaseFailed != null)
					onPurchaseFailed(new PurchaseFailedEvent(item, owned.Contains(item.Id) ? PurchaseFailureReason.ItemAlreadyOwned : PurchaseFailureReason.Unknown));
			});
		}

		public static void restoreTransactions()
		{
			Answers.Later(() =>
			{
				foreach (PurchasableItem item in catalogue)
					if (ready && owned.Contains(item.Id) && onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, "restored " + item.Id));
				if (onTransactionsRestored != null) onTransactionsRestored(ready);
			});
		}

		/// <summary>For tests only (a stand-in member; no game or example code calls it): marks an item as
		/// bought earlier on the store account, so a restore reports it.</summary>
		public static void StandInOwn(string id, bool own = true) { if (own) owned.Add(id); else owned.Remove(id); }
	}

	// 答えを次のフレーム以降に返す、シーンをまたいで残る隠れたオブジェクト
	internal class Answers : MonoBehaviour
	{
		static Answers live;
		readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

		public static void Later(Action a)
		{
			if (live == null)
			{
				GameObject go = new GameObject("Unibill (stand-in)");
				DontDestroyOnLoad(go);
				live = go.AddComponent<Answers>();
			}
			live.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, a));
		}

		void Update()
		{
			int now = Time.frameCount;
			List<KeyValuePair<int, Action>> due = queue.FindAll(p => p.Key < now);
			queue.RemoveAll(p => p.Key < now);
			foreach (KeyValuePair<int, Action> p in due)
				try { p.Value(); } catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}
}
