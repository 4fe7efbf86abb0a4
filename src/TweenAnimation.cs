/*
 * Slides this object in from 1200 units to the right of its default local position in 0.2 s, holds
 * it, then slides it out to the left and hides it. state runs 0 (showing), 1 (exit due) and 2
 * (exiting). Update counts waitTime down and moves state from 0 to 1 when it runs out.
 * EndTweenAnimation, called by iTween on completion, disables the sprite, button and collider,
 * runs the stored callback and resets position, isMoving and state.
 */
using UnityEngine;

public class TweenAnimation : MonoBehaviour {

	public bool isMoving = false;

	public delegate void CallBackTweenAnimation ();
	private CallBackTweenAnimation endCallBack;
	
	private readonly Vector3 movePoint = new Vector3 (1200f, 0f, 0f);
	private Vector3 defaultPoint = new Vector3 (0f, 0f, 0f);
	
	private readonly float TIME = 0.2f;//モデルカメラの移動と合わせておく
	
	private float waitTime = 4f;
		
	private float delayCount = 0f;
	
	private int state = 0;
	
	void Update () {
		// タップ停止
		if (isMoving == true && state == 0) {
			if (Input.GetKeyDown (KeyCode.RightArrow)
				|| Input.GetKeyDown (KeyCode.LeftArrow)
				|| Input.GetKeyDown (KeyCode.UpArrow)
				|| Input.GetKeyDown (KeyCode.DownArrow)
			    ) {
				OnTap ();
			}
		}
		
		//戻り判定
		if( state == 1 ){
			// state moves to 2 before the tween starts, so the slide-out is started only once.
			state = 2;
			
			iTween.MoveTo (gameObject, iTween.Hash(
						"islocal", true, 
						"x", -movePoint.x, 
						"y", movePoint.y, 
						"time", TIME, 
						"OnComplete", "EndTweenAnimation", 
						"easeType", iTween.EaseType.linear));
		}
		
		if (waitTime > 0f) {
			waitTime -= Time.deltaTime;
			
			// The exit is queued only from state 0, when the hold time runs out.
			if (waitTime <= 0f && state == 0) {
				state = 1;
			}
		}
	}
	
	//文字変更
	public bool PlayTweenAnimation(Sprite _sp, CallBackTweenAnimation _call ,bool useTap = true) {
		
		// Returns false while an animation is running, so a second call cannot replace the sprite
		// or callback.
		if (isMoving == true) { // NGの時
			return false;
		}
		
		//文字描画
		isMoving = true;                                      // 動作開始
		GetComponent<UIButton> ().normalSprite2D = _sp;
		GetComponent<UIButton> ().isEnabled = true;
		GetComponent<BoxCollider> ().enabled = true;
		GetComponent<UI2DSprite> ().enabled = true;
		endCallBack = _call;
		
		transform.localPosition = movePoint;
		
		
		// 0.2 + 0.7 = 0.9 s: the slide-in takes 0.2 s, so the object rests in place about 0.7 s
		// before leaving.
		waitTime = TIME+0.7f;
		iTween.MoveTo (gameObject, iTween.Hash(
					"islocal", true, 
					"x", defaultPoint.x, 
					"y", defaultPoint.y, 
					"time", TIME, 
					"OnComplete", "NextTweenAnimation", 
					"easeType", iTween.EaseType.linear));
		
		return true; // OK
	}
	
	
	/// <summary>
	/// 次ステージへの移動
	/// </summary>
	public void OnTap(){
		if( state == 0 ){
			
			
		}
	}
	
	/// <summary>
	/// 再生ポイント
	/// </summary>
	public void NextTweenAnimation(){

	}
	
	/// <summary>
	/// 終了時
	/// </summary>
	public void EndTweenAnimation(){
		
		GetComponent<UI2DSprite>().enabled = false;
		GetComponent<UIButton>().isEnabled = false;
		GetComponent<BoxCollider>().enabled = false;
		if( endCallBack != null ){
			endCallBack();
		}
		// The position is restored after the callback so the next call starts from the default
		// point.
		transform.localPosition = defaultPoint;
		
		isMoving = false;
		state = 0;
	}
}
