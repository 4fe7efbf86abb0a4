/*
 * Runs one puzzle stage. It builds the field from the stage's saved integer grid in StageMaster,
 * or builds a blank grid in edit mode. On the first frame it places the player and goal marker,
 * then it counts moves and handles clear, miss and scene changes. Save encodes the blocks under
 * FieldParent back into that grid. After Goal sets goalFlag, Reset only hides the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Main : MonoBehaviour {
    public int stage = 1;
    public int count = 100;
    public StageMaster.StageData stageData;
    /// <summary>
    /// Stored as its int in StageData.goalType, and that int also indexes the rule label text in
    /// SetLabel, so the order must stay 0, 1, 2.
    /// </summary>
    public enum GoalType
    {
        TATE,
        YOKO,
        TATEALL,
    }
    public GoalType   goalType = GoalType.TATE;
    public UILabel    ruleLabel;
    public UILabel    stokLabel;
    public UILabel    stageNameLabel;
    public GameObject Player;
    public GameObject GoalEffectPlayer;
    public MeshRenderer GoalEffectPlayerSprite;
    public Transform  FieldParent;
    public GameObject[] editPrefab;
    public static int EDIT_STAGE_WIDTH = 20;
    public static int EDIT_STAGE_HEIGHT = 10;
    /// <summary>
    /// Stays true until the first Update runs the one-time setup. Reset reads it to skip the miss
    /// sound, effect and ad during the call made from Awake.
    /// </summary>
    bool      startFlg = true;
    bool      usePlayerPrefs = false;
    public GameObject controller;
    int moveCount;
    int gameCount;
    public bool loadFlg = false;
    public bool isPlayingStartAnim = false; // スタート時のアニメーション
    string saveID = string.Empty;
    bool goalFlag = false;
    public  GameObject KeyButtonParent;
    public GameObject FlickParent;
    public Sprite StartEffectSprite;
    public Sprite MissEffectSprite1;
    public Sprite MissEffectSprite2;
    public Camera mainCamera;
    public AdImobileInterstitial imobile;
    /// <summary>
    /// Number of zero points of the goal fade between flips of the marker; it is used only on
    /// TATEALL stages.
    /// </summary>
    const int FADE_COUNT_MAX = 2;
    int fadeCount = 0;
    void Awake()
    {
        saveID = string.Empty + Singleton<GameDataMan>.I.saveDataID;
        // In play mode, Reset runs here while startFlg is still true, so it only sets position and
        // counters. In edit mode, the EditMode scene is added and the move controller stays off.
        if (!Singleton<GameDataMan>.I.editMode) {
            controller.SetActive( true );
            stage = Singleton<GameDataMan>.I.stage;
            Load();
            Reset();
            stageNameLabel.text = string.Empty + stage;
        } else {
            controller.SetActive(false);
            Application.LoadLevelAdditive("EditMode");
            Load();
        }
    }
    
	
	void Start ()
    {
        PlayerData playerData = Singleton<GameDataMan>.I.GetData<PlayerData>( GameDataMan.DATA_TAG.PLAYER_DATA );
        Singleton<GameDataMan>.I.useFlick = playerData.UseFlick;
        KeyButtonParent.transform.localPosition = playerData.ControllKeyPosition;
        InitCubeControll();
        isPlayingStartAnim = true;
    }
	
	void Update () {
        if ( startFlg ) {
            startFlg = false;
            SetCameraAnimation();
            SetGoalPointEffect();
            SetStartPoint();
        }
    }
    public void End()
    {

    }

    /// <summary>
    /// Starts the camera 40% of the way from the first goal cell toward the overview point (Lerp
    /// with t 0.4). After a 1 second delay it eases the camera back to that point over 3 seconds.
    /// CallStartAnimFinish then clears isPlayingStartAnim, which unblocks CanUseBUtton, and the
    /// start sprite plays 2 seconds in.
    /// </summary>
    void SetCameraAnimation()
    {
        Vector3 originPos = new Vector3(9.1f, 10.7f, -16.2f);
        for(int i = 0 ; i < FieldParent.childCount ; i++)
        {
            Transform tr = FieldParent.GetChild(i);
            if(tr.name == "GoalForward" || tr.name == "GoalBack")
            {
                 mainCamera.transform.position = Vector3.Lerp(tr.position, originPos, 0.4f);
                break;
            }
        }

        Hashtable cameraMoveHashTable = iTween.Hash(
        "x",
        originPos.x,
        "y",
        originPos.y,
        "z",
        originPos.z,
        "time",
        3,
        "delay",
        1,
        "easetype",
        iTween.EaseType.easeInCubic,
        "oncompletetarget",
        this.gameObject,
        "oncomplete",
        "CallStartAnimFinish"
        );
        iTween.MoveTo(mainCamera.gameObject, cameraMoveHashTable);


        this.Invoke("InvokePlayTween", 2.0f);
    }

    public void CallStartAnimFinish()
    {
        Debug.Log("CallStartAnimFinish");
        isPlayingStartAnim = false;
    }

    public void InvokePlayTween()
    {
        Common.PlayTween(StartEffectSprite, End);
    }
    /// <summary>
    /// Puts the player at y 1 above the cell named Start. If several such cells exist the last one
    /// wins; if there is none the player stays where it is.
    /// </summary>
    void SetStartPoint() {
        for ( int i = 0; i < FieldParent.childCount; i++ ) {
            Transform child = FieldParent.GetChild(i);
            if ( child.name == "Start" ) {
                Player.transform.localPosition = new Vector3( child.localPosition.x, 1, child.localPosition.z );
            }
        }
    }
    /// <summary>
    /// Moves the goal marker onto each goal cell in turn, flipping it 180 degrees about z for
    /// GoalForward. With two or more goal cells, the first two set it at their midpoint at y 0.5,
    /// facing from g to f and tilted 90 degrees about x. Here f is the first listed cell if it is
    /// GoalForward and the second otherwise. TATEALL stages get a red tint, and a looping 2 second
    /// ping-pong tween drives UpdateHandler.
    /// </summary>
    void SetGoalPointEffect() {
        List<Transform> childList = new List<Transform>();
        for ( int i = 0; i < FieldParent.childCount; i++ ) {
            Transform child = FieldParent.GetChild(i);
            bool   result = false;
            Vector3 rotate = new Vector3(0.0f, 0.0f, 0.0f);
            if ( child.name == "GoalForward" ) {
                result = true;
                rotate.Set(0.0f, 0.0f, 180.0f);
                childList.Add(child);
            } else if ( child.name == "GoalBack" ) {
                result = true;
                childList.Add(child);
            }
            if ( result ) {
                GoalEffectPlayer.transform.localPosition = new Vector3( child.localPosition.x, 1, child.localPosition.z );
                GoalEffectPlayer.transform.localEulerAngles  = rotate;
            }
        }

        if(childList.Count >= 2)
        {

            Transform f;
            Transform g;
            if(childList[0].name == "GoalForward")
            {
                f = childList[0];
                g = childList[1];
            }
            else
            {
                f = childList[1];
                g = childList[0];
            }
            GoalEffectPlayer.transform.localPosition = new Vector3((f.localPosition.x + g.localPosition.x)/ 2, 0.5f, (f.localPosition.z + g.localPosition.z) / 2);
            GoalEffectPlayer.transform.localRotation = Quaternion.LookRotation(f.localPosition - g.localPosition);
            GoalEffectPlayer.transform.eulerAngles += new Vector3(90.0f, 0.0f, 0.0f);
        }

        if(stageData.goalType == (int)GoalType.TATEALL)
        { 
            Color color= GoalEffectPlayerSprite.material.color;
            color.g = 0;
            color.b = 0;
            GoalEffectPlayerSprite.material.color = color;
        }
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 100, "to", 0, "time", 2.0f, "onupdate", "UpdateHandler", "looptype", iTween.LoopType.pingPong));
    }
    /// <summary>
    /// Receives values running from 100 to 0 and back. Alpha is value/200 + 0.3, so 100 gives 0.8
    /// and 0 gives 0.3.
    /// </summary>
    void UpdateHandler(float value)
    {
        Color color = GoalEffectPlayerSprite.material.color;
        color.a = (value / 200.0f) + 0.3f;
        GoalEffectPlayerSprite.material.color = color;

        // On TATEALL stages, each update that lands exactly on 0 is counted. On the second one,
        // the z rotation flips between 0 and 180 (170 or more counts as flipped), and the modulo
        // wraps the count back to 0.
        if(stageData.goalType == (int)GoalType.TATEALL)
        {
            if(value == 0)
            {
                fadeCount++;
                if(fadeCount == FADE_COUNT_MAX)
                {
                    Vector3 rotate =  GoalEffectPlayer.transform.eulerAngles;
                    if(rotate.z >= 170.0f)
                        rotate.z = 0.0f;
                    else
                        rotate.z = 180.0f;
                    GoalEffectPlayer.transform.eulerAngles = rotate;
                    Logger.Log("Change");
                }
            }
            fadeCount %= FADE_COUNT_MAX;
        }
    }
    /// <summary>
    /// cubecont picks which miss sprite is shown. When the stage is not yet cleared, Reset
    /// reinitialises the cube and returns it to Start. It also refills the move stock from count
    /// and sends Reset to every field child; children without a handler are skipped, because the
    /// message does not require a receiver.
    /// </summary>
    public void Reset(bool cubecont = false) {
        if ( goalFlag == false && startFlg == false ) {
            Singleton<SoundMan>.I.PlaySE( "Miss", 1 );
            if ( cubecont )
                Common.PlayTween(MissEffectSprite1, CallFinishTween, true);
            else
                Common.PlayTween(MissEffectSprite2, CallFinishTween, true);

            imobile.ShowInterStitial();
        } else if ( goalFlag == true ) {
            Player.gameObject.SetActive( false );
            return;
        }
        Player.GetComponent<CubeController>().Init();
        SetStartPoint();
        moveCount = count;
        gameCount = 0;
        stokLabel.text = string.Empty + count;
        SetCount();
        for ( int i = 0; i < FieldParent.childCount ; i++ ) {
            FieldParent.GetChild(i).SendMessage( "Reset", SendMessageOptions.DontRequireReceiver );
        }
    }
    public void CallFinishTween()
    {
    }
    public void CallEffectFinish() {

    }
    void InitField() {
        for ( int i = 0; i < FieldParent.childCount ; i++ ) {
            Destroy( FieldParent.GetChild( i ).gameObject );
        }
    }

    /// <summary>
    /// Writes the field into this stage's StageMaster entry, creating the entry if it is missing.
    /// Each child's row is the absolute z (blocks sit at negative z) and its column is the
    /// truncated x. The cell value is the prefab index found by name plus 10 times the BlockParam
    /// status, so index 3 with status 12 stores 123.
    /// </summary>
    public void Save() {
        StageMaster stageMaster = Singleton<GameDataMan>.I.LoadData<StageMaster>( GameDataMan.DATA_TAG.STAGE_MASTER, usePlayerPrefs, saveID );
        StageMaster.StageData saveData = stageMaster.GetStageDataByID( stage );
        if ( saveData == null ) {
            saveData = new StageMaster.StageData( stage );
            stageMaster.stageData.Add( saveData );
        }
        saveData.count = count;
        saveData.goalType = (int)goalType;
        for ( int i = 0; i < FieldParent.childCount; i++ ) {
            Transform child     = FieldParent.GetChild( i );
            Vector3   childPos  = child.localPosition;
            int posx    = (int)childPos.x;
            int posz    = (int)Mathf.Abs(childPos.z);
            int status  = Common.GetStringNumByObjects(editPrefab, child.name);
            BlockParam blockParam = child.GetComponent<BlockParam>();
            if ( blockParam != null ) {
                status += 10 * blockParam.GetStatus();
            }
            saveData.map[posz][posx] = status;
        }
        Singleton<GameDataMan>.I.SaveData<StageMaster>( stageMaster, GameDataMan.DATA_TAG.STAGE_MASTER, usePlayerPrefs, saveID );
    }
    public void Load() {
        InitField();
        GameDataMan dataMan = Singleton<GameDataMan>.I;
        StageMaster stageMaster = dataMan.LoadData<StageMaster>( GameDataMan.DATA_TAG.STAGE_MASTER, usePlayerPrefs, saveID );
        StageMaster.StageData saveData = stageMaster.GetStageDataByID( stage );
        if ( saveData != null ) {
            stageData = saveData;
            count = saveData.count;
            goalType = (GoalType)saveData.goalType;
            SetLabel( saveData.count, saveData.goalType );
            for ( int posz = 0; posz < saveData.map.Length; posz++ ) {
                for ( int posx = 0; posx < saveData.map[posz].Length; posx++ ) {
                    int status = saveData.map[posz][posx];
                    // Empty cells create nothing during play, but in edit mode they still get an
                    // index-0 block so they can be edited.
                    if ( status == 0 && Singleton<GameDataMan>.I.editMode == false ) continue;
                    // The ones digit is the prefab index; the remaining digits form the option,
                    // which goes to the block. The option's tens digit is rotateState and its
                    // thousands digit is stageNum. For example, status 10234 gives index 4, option
                    // 1023, rotateState 2 and stageNum 1, so the index becomes 3 + 2 + 2 = 7.
                    // rotateState 4 gives index 9.
                    int createIndex = status % 10;
                    int option = status / 10;
                    int rotateState = (option / 10) % 10;
                    int stageNum = (option / 1000) % 10;
                    if ( rotateState == 2 || rotateState == 3 ) {
                        createIndex = 3 + rotateState;
                        if(stageNum == 1)
                        {
                            createIndex += 2;
                        }
                    }
                    if ( rotateState == 4 ) {
                        createIndex = 9;
                    }
                    CreateBlock( posx, posz, createIndex, option );
                }
            }
        } else {
            CreateEdit();
        }
        loadFlg = true;
    }
    /// <summary>
    /// Used when the stage has no saved entry: a 20 by 10 grid of index-0 blocks, with the default
    /// move count and the TATE rule.
    /// </summary>
    void CreateEdit() {
        stageData = new StageMaster.StageData( stage );
        count = 100;
        goalType = GoalType.TATE;
        for ( int z = 0; z < EDIT_STAGE_HEIGHT; z++ ) {
           for ( int x = 0; x < EDIT_STAGE_WIDTH; x++ ) {
                int createIndex = 0;
               CreateBlock( x, z, createIndex, 0 );
           }
        }
    }
    /// <summary>
    /// Each instance takes the prefab's name, so Save can map it back to a prefab index. It sits at
    /// local (x, prefab height, -z), and the option reaches any SetStatus handler on it.
    /// </summary>
    public void CreateBlock( int _x, int _z, int _index, int _Send ) {
         GameObject prefab = editPrefab[_index];
         GameObject prefabInstance = (GameObject)Instantiate( prefab );
         Transform prefabTransform = prefabInstance.transform;
         prefabTransform.name = prefab.name;
         prefabTransform.parent = this.FieldParent;
         prefabTransform.localScale = prefab.transform.localScale;
         prefabTransform.localPosition = new Vector3( _x, prefab.transform.localPosition.y, -_z );
        prefabInstance.SendMessage( "SetStatus", _Send, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Called once per move. Outside edit mode it takes one move from the stock, and reaching 0
    /// forces a miss through Reset.
    /// </summary>
    public void CountDown() {
        gameCount++;
        SetCount();
        if ( !Singleton<GameDataMan>.I.editMode ) {
            moveCount--;
            stokLabel.text = string.Empty + moveCount;
            if ( moveCount <= 0 ) {
                Reset();
            }
        }
    }

    /// <summary>
    /// rule must be 0 to 2; any other value makes the array lookup throw.
    /// </summary>
    void SetLabel( int count, int rule ) {
        stokLabel.text = string.Empty + count;
        string[] ruleStr = new string[] {
            "0.縦",
            "1.横",
            "2.縦ならなんでも"};
        ruleLabel.text = ruleStr[rule];
    }
    /// <summary>
    /// ClearStage rises by one only when this stage is beyond it, so replaying an earlier stage
    /// leaves it unchanged. The clear flash starts one second later.
    /// </summary>
    public void Goal() {
        goalFlag = true;
        controller.SetActive( false );
        PlayerData playerData = Singleton<GameDataMan>.I.GetData<PlayerData>( GameDataMan.DATA_TAG.PLAYER_DATA );
        if ( playerData.ClearStage < this.stage ) {
            playerData.ClearStage ++;
        }
        playerData.NewClearNum = stage;
        playerData.Save();
        this.Invoke("PlayFlashInvoke", 1.0f);
        GoalEffectPlayer.SetActive( false );
        Player.GetComponent<CubeController>().PlayGoalAnimation();
        Singleton<SoundMan>.I.PlaySE( "Clear", 1 );
        Vector3 particleSetVec = Player.transform.localPosition; particleSetVec.y = 0.0f;
        Common.PlayParticle( ParticleAnimation.NAME_TAG.ClearParticle, particleSetVec, CallEffectFinish );
    }
    public void PlayFlashInvoke()
    {
        Common.PlayFlash("GameClear", CallFinishAnimation);
    }
    /// <summary>
    /// Advances the stage index first, then increments the saved option counter. When the counter
    /// passes 10, it resets to 0 and a popup opens whose OK and NG both reach NextSecene; otherwise
    /// the next scene loads at once.
    /// </summary>
    public void CallFinishAnimation(int _cnt)
    {
        Singleton<GameDataMan>.I.stage++;
        SoundMan.OptionData data = Singleton<GameDataMan>.I.LoadData<SoundMan.OptionData>(GameDataMan.DATA_TAG.OPTION_DATA, true);
        data.OsiraseCnt+=1;
        if (data.OsiraseCnt> 10)
        {

            data.OsiraseCnt = 0;
            PopUP.PopUPData dt = new PopUP.PopUPData();
            dt.TypeFlg = 0;
            dt.title = "お知らせ";
            dt.text = "よろしければ本アプリの\nレビューを書いてみませんか？";
            dt.Ok = OnOK;
            dt.Ng = NextSecene;
            Singleton<GameDataMan>.I.SetData<PopUP.PopUPData>(dt, GameDataMan.DATA_TAG.POPUPDATA);
            Singleton<Dialog>.I.SetDialogWindow("PopUP", "PopUP_UI_Root", "PopUP_Panel");
        }
        else
        {
            NextSecene();
        }

        Singleton<GameDataMan>.I.SaveData<SoundMan.OptionData>(data, GameDataMan.DATA_TAG.OPTION_DATA, true);
    }
    public void OnOK()
    {
        NextSecene();
        Debug.Log("OK");
        Application.OpenURL("https://play.google.com/store/apps/details?id=jp.co.garlebex017");
    }
    /// <summary>
    /// Uses the already-advanced stage. Past the last stored stage it goes to StageSelect. Past
    /// MustChargeStage, BlockMain reloads only if the stage is bought; otherwise StagePurchase
    /// opens with Title as its back scene.
    /// </summary>
    public void NextSecene()
    {
        StageMaster stageMaster = Singleton<GameDataMan>.I.GetData<StageMaster>(GameDataMan.DATA_TAG.STAGE_MASTER);
        if (Singleton<GameDataMan>.I.stage > stageMaster.stageData.Count)
        {
            Singleton<FadeMan>.I.LoadLevel("StageSelect", 0.5f);
        }
        else if (Singleton<GameDataMan>.I.stage > Singleton<GameDataMan>.I.MustChargeStage)
        {
            bool isBuyStage = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA).BuyStage;
            if (isBuyStage)
            {
                Singleton<FadeMan>.I.LoadLevel("BlockMain", 0.5f);
            }
            else
            {
                GameDataMan.BackSceneParam backSceneParam = new GameDataMan.BackSceneParam();
                backSceneParam.sceneName = "Title";
                Singleton<GameDataMan>.I.SetData<GameDataMan.BackSceneParam>(backSceneParam, GameDataMan.DATA_TAG.BACK_SCENE);
                Singleton<FadeMan>.I.LoadLevel("StagePurchase", 0.5f);
            }
        }
        else
        {
            Singleton<FadeMan>.I.LoadLevel("BlockMain", 0.5f);
        }
    }
    void SetCount() {
    }
    public void OnButtonBackTitle() {
        Singleton<FadeMan>.I.LoadLevel("Title", 0.5f);
    }
    /// <summary>
    /// Blocks buttons during the opening camera move, while Common disallows game buttons, or while
    /// the cube reports a key held down.
    /// </summary>
    public bool CanUseBUtton() {
        if(isPlayingStartAnim)
            return false;
        if ( !Common.CanUseButtonGame() ) {
            return false;
        }
        if ( Player.GetComponent<CubeController>().keyDown ) {
            return false;
        }
        return true;
    }
    public void OnButtonMenu() {
        if(!CanUseBUtton())
            return;
        Singleton<SoundMan>.I.PlaySE( "OK", 1 );
        Singleton<Dialog>.I.SetDialogWindow( "Menu", "Menu_Root","Menu_Root" );
    }
    public void InitCubeControll() {
    
        if ( !Singleton<GameDataMan>.I.useFlick ) {
            KeyButtonParent.SetActive(true);
        } else {
             KeyButtonParent.SetActive(false);
        }
    }
}
