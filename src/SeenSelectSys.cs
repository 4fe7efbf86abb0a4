/*
 * Switches between the scenes listed in SeenData through one persistent instance. SelectSeen or
 * ForcingSelectSeen starts an additive load of the new scene through FadeMan. Update then waits
 * for the new scene's root object and destroys the previous scene's root.
 */
using UnityEngine;

/// <summary>
/// シーン管理クラス
/// </summary>
public class SeenSelectSys : Singleton<SeenSelectSys>
{
    //シーン識別番号
    public enum SEEN_DATA
    {
        SEEN_00,
        SEEN_01,
        SEEN_02,
        SEEN_03,
        SEEN_04,
        SEEN_05,
        SEEN_06,
        SEEN_07,
        SEEN_08,
        SEEN_09,
        SEEN_10,
    }
    bool Select = false;
    int SelectSeenNo = 0;
    int OldSelectSeenNo = 0;

    /// <summary>
    /// The row index is the scene number, in SEEN_DATA order. Column 0 is the scene to load and
    /// column 1 the name of its root object.
    /// </summary>
    string[,] SeenData = {
                       {"GameMain","GameMainUIRoot"},
                       {"ShopItem","ShopItem_UI_Root"},    
                       {"ShopItemListDiarog","ShopItemList_UI_Root"},
                       {"FriendListDiarog","FriendList_UI_Root"},     
                       {"ShopBuyCoinList","ShopBuyCoinList_UI_Root"},       
                       {"ShopTypeList","ShopTypeList_UI_Root"},      
                       {"FriendListSet","SetFriendList_UI_Root"},      
                       {"WorldMapDialog","WorldMapDialog_UI_Root"},      
                       {"Battle","Battle_UI_Root"},    
                       {"GameOver","GameOver_UI_Root"},  
                       {"History","History_UI_Root"},  
                       };

    string rootname = string.Empty;

    // Use this for initialization
    void Awake()
    {
        if (this != Singleton<SeenSelectSys>.I)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    // Update is called once per frame
    void Update()
    {
        if (Select)
        {
            //生成されたかどうか
            if (GameObject.Find(SeenData[SelectSeenNo, 1]) != null)
            {
                Logger.Log("生成されている" + SeenData[OldSelectSeenNo, 1]);
                //生成済みだったら
                Destroy(GameObject.Find(SeenData[OldSelectSeenNo, 1]));
                Select = false;
            }
        }
    }


    //シーンを選択する
    public void SelectSeen(int SeenNo)
    {
        // Ignored when the number is already current or a switch is still pending.
        if (SelectSeenNo != SeenNo)
            if (!Select)
            {
                OldSelectSeenNo = SelectSeenNo;
                SelectSeenNo = SeenNo;
                Select = true;

                Singleton<FadeMan>.I.LoadLevelAdditive("" + SeenData[SelectSeenNo, 0],0.5f);

            }
    }


    //シーンを無理矢理選択する
    public void ForcingSelectSeen(int SeenNo)
    {


        // Skips both of SelectSeen's checks, so it runs even while a switch is pending.
        OldSelectSeenNo = SelectSeenNo;
        SelectSeenNo = SeenNo;
        Select = true;

        Singleton<FadeMan>.I.LoadLevelAdditive("" + SeenData[SelectSeenNo, 0],0.5f);


    }

    public void InitSelectSeen(int SeenNo)
    {
        // Records the scene already on screen without loading, so the next switch destroys the
        // right root.
        SelectSeenNo = SeenNo;
    }
}
