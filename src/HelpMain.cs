/*
 * Pages a help screen through a centred scroll list. The page buttons shift a 1-based page index,
 * re-centre the list on the matching object, and disable a button once the next step that way
 * would leave the range 1 to page. Update counts a three-frame cooldown down so that presses right
 * after a page change are ignored.
 */
using UnityEngine;

public class HelpMain : MonoBehaviour {
    public UICenterOnChild  centerOnChild;
    public UIButton[]       btn;
    public GameObject[]     objs;
    int interval = 0;
    int centerOn = 1;
    int page = 3;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        if ( interval > 0 ) interval--;
    }
    public void OnButtonBack()
    {
        Singleton<SoundMan>.I.PlaySE( "OK", 1 );
        Singleton<Dialog>.I.DellDialogWindow();
    }
    public void OnButtonPage() {
        if ( interval > 0 ) return;
        int child = Common.GetIntFromString( UIButton.current.name );
        int dir = 0;
        if ( child == 1 ) {
            dir++;
        } else if ( child == 2 ) {
            dir--;
        }
        btn[0].isEnabled = true;
        btn[1].isEnabled = true;
        if ( CheckMax( centerOn + dir ) == 0 ) {
            centerOn += dir;
            InvokeInitPagePosition();
            UpdateButton( dir );
            interval = 3;
        }
    }
    public void InvokeInitPagePosition() {
        centerOnChild.CenterOn( objs[centerOn - 1].transform );
    }
    void UpdateButton( int _dir ) {
        int num = CheckMax( centerOn + _dir );
        if ( num >= 2 ) {
            btn[0].isEnabled = false;
            num -= 2;
        }
        if ( num >= 1 ) {
            btn[1].isEnabled = false;
        }
    }
    /// <summary>
    /// Returns bit flags: 1 when below the first page and 2 when past the last. For example, with
    /// page 3, CheckMax(0) is 1, CheckMax(4) is 2 and CheckMax(2) is 0.
    /// </summary>
    public int CheckMax( int _centeron ) {
        int result = 0;
        if ( _centeron < 1 ) result++;
        if ( _centeron > page ) result += 2;
        return result;
    }
}
