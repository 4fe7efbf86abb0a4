/*
 * Builds the stage select pager in Awake. From the stage count and PlayerData it finds the highest
 * unlocked stage. It clones baseObject once for each page of ten stages, numbers every slot and
 * locks those that are not unlocked or have no data. centerOn is the 1-based page on show: the
 * page arrows move it, recenter through UICenterOnChild and disable an arrow at either end, while
 * interval adds a short cooldown in frames. A stage button stores the number parsed from its name
 * in GameDataMan.stage and loads BlockMain.
 */
using UnityEngine;

public class StageSelectMain : MonoBehaviour {

	public GameObject baseObject;
	
	public Transform pageParent;
	
	/// <summary>
	/// ページ作成した情報
	/// </summary>
	private GameObject[] objs;
	
	/// <summary>
	/// ページ数
	/// </summary>
	private int page;
	
	/// <summary>
	/// Frames left before another page tap is taken; set to 3 on each page change and counted down
	/// in Update.
	/// </summary>
	private int interval;
	
	public UIButton[] btn;
	
	public UICenterOnChild centerOnChild;
	
	/// <summary>
	/// デバックフラグ
	/// </summary>
	private bool debug = true;
	
	/// <summary>
	/// 現在のステージ
	/// </summary>
	private int stage = 1;
	
	/// <summary>
	/// 中央におくページ番号
	/// </summary>
	private int centerOn = 4;
	
	/// <summary>
	/// ページ当たりのステージ数
	/// </summary>
	private int MaxPageStage = 10;
	
	void Awake () {
		//デバックフラグ取得
		debug = Singleton<GameDataMan>.I.debug_stage;
		
		// ステージデータロード
		StageMaster sm = Singleton<GameDataMan>.I.GetData<StageMaster>(GameDataMan.DATA_TAG.STAGE_MASTER);
		
		PlayerData pd = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
		
		int stage_max = sm.stageData.Count;
		
		// デバック時は無条件でアンロック
		if( debug == true ){
			stage = stage_max;
		}
		else{
			//クリアしていればアンロック
			stage = pd.ClearStage + 1;
			if( pd.BuyStage == false ){
				// Without the purchase the reachable stage is capped; for example ClearStage 25
				// gives 26, which is clamped down to MustChargeStage.
				stage = Mathf.Clamp( stage, 1, Singleton<GameDataMan>.I.MustChargeStage );
			}
		}
		//DLCのステージ
		if( stage > stage_max ){
			stage += 9;
		}
		
		// Ceiling division: 23 stages gives 23/10 = 2, and the remainder 3 adds a page, so 3
		// pages.
		page = sm.stageData.Count/MaxPageStage;
		if( sm.stageData.Count%MaxPageStage > 0 ){
			page++;
		}
		
		// Page that holds stage NewClearNum, clamped to 1..last page; NewClearNum 15 gives 14/10+1
		// = 2, and NewClearNum 0 gives -1/10+1 = 1 because integer division truncates toward zero.
		centerOn = Mathf.Clamp( ((pd.NewClearNum-1)/MaxPageStage)+1, 1,((sm.stageData.Count-1)/MaxPageStage)+1 );
		
		Logger.Log("stage_max : " + stage_max + " stage : " + stage + "  page : " + page);
		objs = new GameObject[page];
		for( int i = 0 ; i < page ; i++ ){
			objs[i] = (GameObject)Instantiate(baseObject);
			GameObject obj = objs[i];
			obj.name = baseObject.name + (i+1);
			obj.transform.parent = pageParent;
			obj.transform.localScale = new Vector3(1,1,1);
			for( int j = 0 ; j < MaxPageStage ; j++ ){
				// Each page clone must contain Root/Stage1..Stage10, each with a UIButton, a
				// UILabel child and a Lock child carrying a UI2DSprite.
				Transform trs = obj.transform.Find("Root").Find("Stage" + (j+1));
				//ボタン作成
				int number = j+1+(i*MaxPageStage);
				// The slot is renamed to its global number so OnButtonSelectStage can parse the
				// stage back out of the button name.
				trs.name = "Stage"+number;
				trs.GetComponentInChildren<UILabel>().text = string.Empty+number;
				
				if( stage < number ){
					trs.GetComponent<UIButton>().isEnabled = false;
					trs.Find("Lock").GetComponent<UI2DSprite>().enabled = true;
				}
				//ステージが登録してなければ無効
				if( stage_max < number ){
					trs.GetComponent<UIButton>().isEnabled = false;
					trs.Find("Lock").GetComponent<UI2DSprite>().enabled = true;
				}
			}
			
		}
		
		
		Destroy(baseObject);
		
		pageParent.GetComponent<UIGrid>().Reposition();
		
		Invoke("InvokeInitPagePosition",0.1f);
		
		btn[0].isEnabled = true;
		btn[1].isEnabled = true;
		// With both arrows enabled, checking one page before and one after turns off whichever
		// arrow would leave the range.
		UpdateButton(-1);
		UpdateButton(1);
	}
	
	void Update () {
		if( interval > 0 ){
			interval--;
		}
	}
	
	
	/// <summary>
	/// ページ位置を初期位置にする
	/// </summary>
	public void InvokeInitPagePosition(){
		centerOn = Mathf.Clamp(centerOn,1,objs.Length);
		centerOnChild.CenterOn(objs[centerOn-1].transform);
	}
	
	/// <summary>
	/// ステージ選択
	/// </summary>
	public void OnButtonSelectStage(){
		
		if( Singleton<FadeMan>.I.isFading ){
			return;
		}
		
		Singleton<SoundMan>.I.PlaySE("OK");
		
		// Number taken from the name that Awake gave the slot, such as Stage12 giving 12.
		int num = Common.GetIntFromString(UIButton.current.name);
		
		Logger.Log("num : " + num);
		Singleton<GameDataMan>.I.stage = num;
		Singleton<GameDataMan>.I.saveDataID = 99;
		Singleton<FadeMan>.I.LoadLevel("BlockMain",0.5f);
	}
	
	/// <summary>
	/// ゲームシーン遷移
	/// </summary>
	public void OnButtonScene(){
		
		if( Singleton<FadeMan>.I.isFading ){
			return;
		}
		
		Singleton<SoundMan>.I.PlaySE("OK");
		
		string type = UIButton.current.name;
		
		//ヘルプ
		if( type == "Help3"){
			Singleton<Dialog>.I.SetDialogWindow("HelpMain", "HelpMain_Root", "HelpMain_Root");
		}
		//課金
		else if( type == "Buy4"){
			GameDataMan.BackSceneParam data = new GameDataMan.BackSceneParam();
			data.sceneName = Application.loadedLevelName;
			Debug.Log("data.sceneName : " + data.sceneName);
			Singleton<GameDataMan>.I.SetData<GameDataMan.BackSceneParam>(data, GameDataMan.DATA_TAG.BACK_SCENE);
			Singleton<FadeMan>.I.LoadLevel("StagePurchase",0.5f);
		}
	}
	
	/// <summary>
	/// ページボタンの処理
	/// </summary>
	public void OnButtonPage(){
		if( Singleton<FadeMan>.I.isFading ){
			return;
		}
		if( interval > 0 ){
			return;
		}
		
		Singleton<SoundMan>.I.PlaySE("OK");
		
		int num = Common.GetIntFromString(UIButton.current.name);
		int dir = 0;
		// A button whose name holds 1 moves one page forward, and 2 moves one page back.
		if( num == 1 ){
			dir++;
		}
		else if(num == 2){
			dir--;
		}
		btn[0].isEnabled = true;
		btn[1].isEnabled = true;
		
		
		// Moves only when the target page lies in 1..page; UpdateButton then looks one more step
		// the same way, so reaching the last page disables btn[0].
		if( CheckMax(centerOn + dir) == 0 ){
			centerOn += dir;
			InvokeInitPagePosition();
			UpdateButton(dir);
			
			interval = 3;
		}
	}
	
	/// <summary>
	/// Uses the CheckMax flags for centerOn+_dir: flag 2 (past the last page) disables btn[0], and
	/// flag 1 (before the first page) disables btn[1].
	/// </summary>
	private void UpdateButton(int _dir){
		int z = CheckMax(centerOn + _dir);
		
		if( z >= 2 ){
			btn[0].isEnabled = false;
			z -= 2;
		}
		
		if( z >= 1 ){
			btn[1].isEnabled = false;
		}
	}
	
	/// <summary>
	/// Returns bit flags: 1 below the first page, 2 past the last; for example with 3 pages, 0
	/// gives 1, 4 gives 2 and 2 gives 0.
	/// </summary>
	public int CheckMax(int _centeron){
		int ret = 0;
		if( _centeron < 1 ){
			ret += 1;
		}
		if( _centeron > page ){
			ret += 2;
		}
		return ret;
	}
	
}
