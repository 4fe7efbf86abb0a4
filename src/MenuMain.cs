/*
 * Handles the in-game menu dialog. It can return to stage select, close the dialog, switch between
 * flick and on-screen key controls, or enter a mode for dragging the on-screen key panel to a new
 * position. Both the control choice and the key position are saved to PlayerData, and Main is told
 * to refresh its controls.
 */
using UnityEngine;

public class MenuMain : MonoBehaviour
{

    public UI2DSprite[] toggles;

    private Transform targetKeyPanel;

    public Transform moveKeyPanel;

    public Transform mainButtonsParent;

    /// <summary>
    /// Number of the last menu button pressed; while it is nonzero, OnButton ignores presses. Only
    /// FinishKeyMoveMode sets it back to 0.
    /// </summary>
    private int state;
    // Use this for initialization
    void Start()
    {
        PlayerData playerData = Singleton<GameDataMan>.I.GetData<PlayerData>(GameDataMan.DATA_TAG.PLAYER_DATA);
        Singleton<GameDataMan>.I.useFlick = playerData.UseFlick;
        UpdateToggle();
        // Requires an object tagged ControllKey; its first child is the key panel being moved.
        targetKeyPanel = GameObject.FindGameObjectWithTag( "ControllKey" ).transform.GetChild( 0 );
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnButton()
    {
        if ( state != 0 ) {
            return;
        }
        Singleton<SoundMan>.I.PlaySE( "OK", 1 );
        int child = Common.GetIntFromString( UIButton.current.name );
        state = child;
        if ( child == 1 ) {
            Singleton<Dialog>.I.DellDialogWindow();
            Singleton<FadeMan>.I.LoadLevel( "StageSelect", 0.5f );

        } else if ( child == 2 ) {
            Singleton<Dialog>.I.DellDialogWindow();
        } else if ( child == 3 ) {
            StartKeyMoveMode();
        }
    }

    public void StartKeyMoveMode() {
        moveKeyPanel.localPosition = targetKeyPanel.localPosition;
        moveKeyPanel.parent.gameObject.SetActive( true );
        targetKeyPanel.gameObject.SetActive( false );
        mainButtonsParent.gameObject.SetActive( false );
    }

    public void FinishKeyMoveMode() {
        Singleton<SoundMan>.I.PlaySE( "OK", 1 );
        float margin = 130;
        state = 0;
        // Scales the screen into a space 640 units high, so the x limits follow the aspect ratio.
        // For example, at 1920 by 1080 the coefficient is 1.6875, fW is about 1137.8, and x is
        // clamped to about ±438.9.
        float coeffcient = Screen.height / 640f;
        float fW = Screen.width / coeffcient;
        var keyPos = moveKeyPanel.localPosition;
        keyPos.x = Mathf.Clamp( keyPos.x, -fW / 2.0f + margin, fW / 2.0f - margin );
        keyPos.y = Mathf.Clamp( keyPos.y, -195, 120 );
        moveKeyPanel.transform.localPosition = keyPos;
        targetKeyPanel.localPosition = keyPos;
        moveKeyPanel.parent.gameObject.SetActive( false );
        targetKeyPanel.gameObject.SetActive( true );
        mainButtonsParent.gameObject.SetActive( true );
        var playerData = Singleton<GameDataMan>.I.GetData<PlayerData>( GameDataMan.DATA_TAG.PLAYER_DATA );
        playerData.ControllKeyPosition = targetKeyPanel.transform.localPosition;
        playerData.Save();
    }
    /// <summary>
    /// Any drag event ends the move mode straight away and saves the current position.
    /// </summary>
    public void OnDrag( Vector2 delta ) {
        Logger.Log( "OnDrag" );
        FinishKeyMoveMode();
    }
    public void OnToggle() {
        Singleton<GameDataMan>.I.useFlick = !Singleton<GameDataMan>.I.useFlick;
        var playerData = Singleton<GameDataMan>.I.GetData<PlayerData>( GameDataMan.DATA_TAG.PLAYER_DATA );
        playerData.UseFlick = Singleton<GameDataMan>.I.useFlick;
        playerData.Save();
        UpdateToggle();
        GameObject.Find( "Main Root" ).GetComponent<Main>().InitCubeControll();
    }
    void UpdateToggle() {
        // toggles[0] is shown when flick is on and toggles[1] when it is off.
        toggles[0].enabled = Singleton<GameDataMan>.I.useFlick;
        toggles[1].enabled = !Singleton<GameDataMan>.I.useFlick;
    }
}
