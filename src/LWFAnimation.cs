/*
 * Plays one LWF Flash animation at a time on this object and queues any further requests until the
 * current one ends. PlayFlashAnimation loads the animation, adds the background scene if it is
 * absent, enables the collider and button, and registers handlers for the "waitButton" and
 * "finishAnimation" events. After "waitButton" fires, an arrow key or a direct GoToAndPlay call
 * sends "_root" to "_end". EndCallBack then removes the animation and background, calls the
 * caller's callback, and starts the oldest queued request.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;

public class LWFAnimation : MonoBehaviour
{
    string bytefilePath;
	private string textureDirPath;
	private LWFAnimation.CallBackFlashAnimation call;
    private LWFObject lwf;
    /// <summary>
    /// Requests are kept in arrival order. PlayFlashAnimation adds one while busy, and each
    /// EndCallBack takes one from the front.
    /// </summary>
    private List<FlashData> flashData = new List<FlashData>();
    private bool buttonFlg;
    /// <summary>
    /// This gates GoToAndPlay. Only a "waitButton" event sets it, so extra key presses do nothing
    /// until the next wait point.
    /// </summary>
    private bool useBtn;
    public bool isPlaying;
    
    public class FlashData
    {
        public FlashData(string _fileName, CallBackFlashAnimation _callAnim)
        {
            fileName = _fileName;
            callAnim = _callAnim;
        }

        public CallBackFlashAnimation callAnim;
        public string fileName = string.Empty;
    }

    private void Update()
    {
        // Flash表示中 or 使用中の場合
        if (isPlaying)
        {
            // キーの押下判定が行われたら、Goto＆Play関数を呼ぶようにしている
            if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                GoToAndPlay();
            }
        }
    }

    public bool PlayFlashAnimation(string _file, LWFAnimation.CallBackFlashAnimation _call, bool addFlag = true, bool btn = true)
    {
        // Flash表示中 or 使用中の場合
        if (isPlaying)
        {
            // With addFlag false, the request is dropped. In both cases, false means nothing was
            // started.
            if (addFlag)
            {
                // 使用中ならば、上書きせずにキューに加えておく。
                flashData.Add(new FlashData(_file, _call));
            }
            return false;
		}
			
		// 背景の追加

		if (GameObject.Find("DialogBackgroundN_UI Root") == null)
		{
			// シーンの追加。なので、LoadLevelしてはならない。
			Application.LoadLevelAdditive("DialogBackgroundN");
		}

		isPlaying = true;
		// For example, _file "Intro" gives the data path "Intro/Intro" and the texture folder
		// "Intro/".
		bytefilePath = _file + "/" + _file;
		textureDirPath = _file + "/";
		call = _call;
        // A new LWFObject is added for each play, and EndCallBack destroys it.
        lwf = gameObject.AddComponent<LWFObject>();
        lwf.Load(bytefilePath, textureDirPath);
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<UIButton>().isEnabled = true;
        // アニメーションが止まった時の挙動を定義。
        lwf.SetEventHandler("waitButton", (movie, button) =>
        {
            Logger.Log("waitButton");

            buttonFlg = true;
            useBtn = true;
        }
        );
        lwf.SetEventHandler("finishAnimation", (movie, button) =>
        {
            Logger.Log("end");

            // Flashの最後まで流し終えた時の挙動を定義
            EndCallBack();
            }
        );
        return true;
    }

    // ボタンイベント
    public void GoToAndPlay()
    {
        Logger.Log("GoToAndPlay");
        if (useBtn)
        {
			lwf.GotoAndPlayMovie("_root", "_end", false);
            buttonFlg = false;
            useBtn = false;
        }
    }

    public void EndCallBack()
    {
        // Once lwf is cleared, further calls do nothing until the next play starts.
        if (lwf != null)
        {
            GameObject go = GameObject.Find("DialogBackgroundN_UI Root");
            if (go != null)
            {
                // 次の再生やコールバックが開くダイアログが背景を読み直せるよう、先に非表示にする
                go.SetActive(false);
                Destroy(go);
            }
            Logger.Log("ForceDelete");

            if (call != null)
            {
                // isPlaying is still true at this point, so a PlayFlashAnimation called from
                // inside the callback is queued (or dropped) rather than started.
                call(-1);
            }

            Destroy(lwf);
            lwf = null;
            isPlaying = false;
            GetComponent<BoxCollider>().enabled = false;
            GetComponent<UIButton>().isEnabled = false;
            // 使用中予約リストの確認 
            // シーンチェンジとかだと、この時点で死ぬので大丈夫(GetComponentないって言われて返事が無い、look like dead...がくるから。)
            if (flashData.Count > 0)
            {
                // 停止中なら、キューに置いてある情報で再生させる。
                PlayFlashAnimation(flashData[0].fileName, flashData[0].callAnim);
                flashData.RemoveAt(0);
            }
        }
    }

    private void SetBackButtonCover(bool _flg)
    {
        // Shows or hides the first child of this object.
        transform.GetChild(0).gameObject.SetActive(_flg);
    }

	/// <summary>
	/// EndCallBack always passes -1 here.
	/// </summary>
	public delegate void CallBackFlashAnimation(int count);
}
