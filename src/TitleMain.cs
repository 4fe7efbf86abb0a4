/*
 * Runs the title screen. It caps the frame rate at 30, starts the "Common" BGM on the first
 * Update, and routes button clicks by the clicked button's name to scene loads, the help dialog or
 * a panel swap, setting GameDataMan flags first.
 */
using UnityEngine;

public class TitleMain : MonoBehaviour {

	public GameObject[]         Panels;
	
	private bool start = true;
	
	// Use this for initialization
	void Start () {
		//60FPSもいらんだろ
		Application.targetFrameRate = 30;
	}
	
	
	// Update is called once per frame
	void Update () {
		
		// The flag makes the BGM start exactly once, on the first frame.
		if( start == true ){
			start = false;
			Singleton<SoundMan>.I.PlayBGM("Common");
		}
	}
	
	/// <summary>
	/// タイトル画面ボタン判定
	/// </summary>
	public void OnButtonClick(){
		Singleton<SoundMan>.I.PlaySE("OK");
		
		string type = UIButton.current.name;
		
		// Every click resets saveDataID to 0; only the Start branch replaces it with 99.
		Singleton<GameDataMan>.I.saveDataID = 0;
		
		//スタート
		if( type.Equals("Start") == true){
			
			Singleton<GameDataMan>.I.editMode = false;
			Singleton<GameDataMan>.I.saveDataID = 99;
			
			Singleton<FadeMan>.I.LoadLevel("StageSelect",0.5f);
		}
		else if(type.Equals("Help") == true){
			Singleton<Dialog>.I.SetDialogWindow("HelpMain", "HelpMain_Root", "HelpMain_Root");
		}
		else if(type.Equals("BuyStage") == true){
			GameDataMan.BackSceneParam data = new GameDataMan.BackSceneParam();
			// The current scene name is stored so the purchase screen's back button and popups
			// return here.
			data.sceneName = Application.loadedLevelName;
			Singleton<GameDataMan>.I.SetData<GameDataMan.BackSceneParam>(data, GameDataMan.DATA_TAG.BACK_SCENE);
			Singleton<FadeMan>.I.LoadLevel("StagePurchase",0.5f);
		}
		else if( type.Equals("Normal") == true){
			Singleton<GameDataMan>.I.editMode = false;
			// Normal swaps Panels[0] for Panels[1] within this scene, with no scene load.
			Panels[1].SetActive(true);
			Panels[0].SetActive(false);
		}
		else if( type.Equals("Edit") == true){
			Singleton<GameDataMan>.I.editMode = true;
			Singleton<FadeMan>.I.LoadLevel("BlockMain",0.5f);
		}
	}
	
	public void OnButtonStage(){
		// The stage number is parsed from the clicked button's name.
		int num = Common.GetIntFromString(UIButton.current.name);
		
		Singleton<GameDataMan>.I.stage = num;
		
		Singleton<FadeMan>.I.LoadLevel("BlockMain",0.5f);
	}
	
	
	
	
	
	
}
