/*
 * Shows one popup from the POPUPDATA entry held by GameDataMan. ReadData fills both labels and
 * shows the NG button unless TypeFlg is 1. Either button closes the dialog before running its
 * callback. ReadData loads only while data is still null, and the buttons call it too in case one
 * is pressed before Start.
 */
using UnityEngine;

/// <summary>
/// 汎用ポップアップ。GameDataMan の POPUPDATA のタイトルと本文を出し、押されたボタンの処理を呼ぶ。
/// </summary>
public class PopUP : MonoBehaviour
{
    public delegate void CallOKButton();

    public class PopUPData
    {
        //1: OKボタンのみ 0: OKとNG
        public int TypeFlg;
        public CallOKButton Ok;
        public CallOKButton Ng;
        public string title;
        public string text;
    }

    public UILabel titleLabel;
    public UILabel textLabel;
    public GameObject okButton;
    public GameObject ngButton;

    PopUPData data;
    bool pushed = false;

    // データはダイアログを開いた後にセットされることがあるので、Awake ではなく Start で読む
    void Start()
    {
        ReadData();
    }

    void ReadData()
    {
        if (data != null)
            return;
        data = Singleton<GameDataMan>.I.GetData<PopUPData>(GameDataMan.DATA_TAG.POPUPDATA);
        titleLabel.text = data.title;
        textLabel.text = data.text;
        okButton.SetActive(true);
        if (data.TypeFlg == 1)
        {
            //OKボタンのみ
            ngButton.SetActive(false);
        }
        else
        {
            ngButton.SetActive(true);
        }
    }

    public void OnButtonOK()
    {
        ReadData();
        Push(data.Ok);
    }

    public void OnButtonNG()
    {
        ReadData();
        Push(data.Ng);
    }

    //閉じてからコールバック（コールバックで次のダイアログを開けるように）
    void Push(CallOKButton _call)
    {
        // pushed makes any later press of either button do nothing.
        if (pushed)
            return;
        pushed = true;
        Singleton<SoundMan>.I.PlaySE("OK");
        Singleton<Dialog>.I.DellDialogWindow();
        if (_call != null)
            _call();
    }
}
