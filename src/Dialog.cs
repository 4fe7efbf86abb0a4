/*
 * Opens and closes dialog scenes over the current one through a single persistent instance.
 * SetDialogWindow loads a shared background and the dialog additively. Update waits for the dialog
 * root and scales it in, and the completion handler pauses time. DellDialogWindow destroys both
 * and restores time.
 */
using UnityEngine;
using System.Collections;

public class Dialog : Singleton<Dialog>
{
    /// <summary>
    /// Stays true from a load until the open animation starts; while it is true, SetDialogWindow
    /// ignores new requests.
    /// </summary>
    bool Status = false;
    string backrootname = "DialogBackgroundN_UI Root";
    string rootname = "";
    string attchname = "";

    public bool DiarogShoweFlgf = true;




    // Use this for initialization
    void Awake()
    {
        if (this != Singleton<Dialog>.I)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }
    void Start()
    {

    }

    void Update()
    {
        //中心で無かったら
        if (Status)
        {
            GameObject child =
              GameObject.Find(rootname);
            // Additive loads finish in a later frame, so each frame checks for the root before
            // scaling the object named attch to 1 with easeOutBack.
            if (child != null)
            {
                GameObject parent =
                    GameObject.Find(attchname);

                Hashtable setting = new Hashtable();
                setting.Add("x", 1);
                setting.Add("y", 1);
                setting.Add("time", 0.5f);
                setting.Add("oncomplete", "CompleteHandler");
                setting.Add("oncompletetarget", gameObject);
                setting.Add("easetype", iTween.EaseType.easeOutBack);

                iTween.ScaleTo(parent, setting);
                Status = false;
            }
        }
    }

    //ダイアログ生成
    public void SetDialogWindow(string seen, string root, string attch)
    {
        if (Status)//動き終わってない時に呼ばれたら
            return;


        //ルートの名前が　もしとれていたら
        if (rootname != "")
        {
            // A dialog still open from an earlier call is destroyed before the next one loads.
            if (GameObject.Find(rootname) != null)
            {
                Destroy(GameObject.Find(rootname));
            }
        }

        DiarogShoweFlgf = false;
        attchname = attch;
        rootname = root;
        // 背景がまだ無ければ読み込む（閉じる側は同じ名前の背景を消す）
        if (GameObject.Find(backrootname) == null)
        {
            Application.LoadLevelAdditive("DialogBackgroundN");
        }
        Application.LoadLevelAdditive("" + seen);
        Status = true;
    }

    void CompleteHandler()
    {
        // Pauses the game once the dialog has scaled in; DellDialogWindow sets time back to 1.
        Time.timeScale = 0.0f;
    }

    public void DellDialogWindowInvoke()
    {
        // The close is delayed by a frame so that the button handler that called it can finish
        // first. A coroutine waits the frame even while the open dialog holds the time scale at 0.
        StartCoroutine(DellDialogWindowNextFrame());
    }

    IEnumerator DellDialogWindowNextFrame()
    {
        yield return null;
        DellDialogWindow();
    }


    //ダイアログ削除
    public void DellDialogWindow()
    {
        if (rootname != "")
        {
            Logger.Log("root name : " + rootname);
            Destroy(GameObject.Find(rootname));
            GameObject backroot =
                GameObject.Find(backrootname);

            if (backroot != null)
            {
                // 同じフレームで次のダイアログが背景を探しても見つからないよう、先に非表示にする
                backroot.SetActive(false);
                Destroy(backroot);
            }
            DiarogShoweFlgf = true;
            Time.timeScale = 1.0f;
        }

    }

    void OnDestroy()
    {
        // Restores normal time if this object is destroyed while a dialog has the game paused.
        if (Time.timeScale != 1.0f)
        {
            Logger.Log("タイムスケール修正");
            Time.timeScale = 1.0f;
        }
    }
}
