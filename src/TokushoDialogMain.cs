using UnityEngine;

public class TokushoDialogMain : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnButtonBack(){
		// Closes this dialog window and returns to the screen below.
		Singleton<Dialog>.I.DellDialogWindow();
	}
	
	
}
