using UnityEngine;
using System.Collections;


/// <summary>
/// Fade man.
/// </summary>
public class FadeMan : Singleton<FadeMan> {
	float fadeAlpha;

	public bool isFading = false;
	public bool isLoading = false;
	
	private UI2DSprite fadeSprite;
	private Color workColor = new Color(255, 255, 255, 0);
	
	
	/// <summary>
	/// Raises the awake event.
	/// </summary>
	void Awake() {
		// A second copy, created when a scene that also holds a FadeMan loads, destroys itself so
		// only the persistent instance remains.
		if(this != I) {
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
		fadeSprite = GameObject.Find("fadeSprite").GetComponent<UI2DSprite>();
		fadeSprite.color = workColor;
	}
	
	
	/// <summary>
	/// Raises the late update event.
	/// </summary>
	void LateUpdate () {
		// Alpha is pushed to the sprite only while a fade runs, so each coroutine writes the final
		// color itself before clearing isFading.
		if(!isFading) return;
		
		workColor.a = fadeAlpha;
		fadeSprite.color = workColor;
	}
	
	
	/// <summary>
	/// Determines whether this instance is fading.
	/// </summary>
	/// <returns><c>true</c> if this instance is fading; otherwise, <c>false</c>.</returns>
	public bool IsFading() {
		return isFading;
	}


	/// <summary>
	/// Starts the fade.
	/// </summary>
	/// <param name="interval">Interval.</param>
	public void StartFade(float interval = 0.5f) {
		Logger.Log("StartFade");
		
		// A request made while a fade is running is ignored, not queued.
		if(isFading == false) {
			StartCoroutine(TransThis (interval));
		}
	}
	
	
	/// <summary>
	/// Loads the level.
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="interval">Interval.</param>
	public void LoadLevel(string scene, float interval = 0.5f) {
		Logger.Log("LoadLevel");
		
		if(isFading == false) {
			StartCoroutine(TransScene(scene, interval));
		}
	}


	/// <summary>
	/// Loads the level additive.
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="interval">Interval.</param>
	public void LoadLevelAdditive(string scene, float interval = 0.5f) {
		Logger.Log("LoadLevelAdditive");
		
		if(isFading == false) {
			StartCoroutine(TransSceneAdditive(scene, interval));
		}
	}
	
	
	
	/// <summary>
	/// Transs the scene.
	/// </summary>
	/// <returns>The scene.</returns>
	/// <param name="scene">Scene.</param>
	/// <param name="interval">Interval.</param>
	IEnumerator TransScene(string scene, float interval) {
		Logger.Log("TransScene");

		GameObject.Find("FadeCamera").GetComponent<Camera>().depth = 99;
		fadeSprite.enabled = true;
		
		isFading = true;
		float time = 0;
		
		// fade out
		while(time <= interval) {
			// With interval 0.5, time 0.25 gives alpha 0.5.
			fadeAlpha = Mathf.Lerp(0, 1, time / interval);
			// RealTime.deltaTime is unscaled, so the fade still advances when Time.timeScale is 0.
			time += RealTime.deltaTime;
			yield return 0;
		}
		
		fadeAlpha = 1;
		
		isLoading = true;
		Application.LoadLevel(scene);
		
		// The level is swapped at the end of the frame, so isLoading stays true for that one
		// frame.
		yield return 0;
		
		isLoading = false;
		
		time = 0;
		
		// fade in
		while(time <= interval) {
			fadeAlpha = Mathf.Lerp(1, 0, time / interval);
			time += RealTime.deltaTime;
			yield return 0;
		}
		
		fadeSprite.color = new Color(255, 255, 255, fadeAlpha);
		
		fadeSprite.enabled = false;
		isFading = false;
	}
	
	
	/// <summary>
	/// Transs this.
	/// </summary>
	/// <returns>The this.</returns>
	/// <param name="interval">Interval.</param>
	IEnumerator TransThis(float interval) {
		Logger.Log("TransThis");
		
		// This only fades in, starting from fully opaque.
		fadeSprite.enabled = true;
		fadeAlpha = 1;
		isLoading = false;
		isFading = true;
		
		float time = 0;
		
		while(time <= interval) {
			fadeAlpha = Mathf.Lerp(1, 0, time / interval);
			time += RealTime.deltaTime;
			yield return 0;
		}
		
		fadeSprite.color = new Color(255, 255, 255, fadeAlpha);
		
		fadeSprite.enabled = false;
		isFading = false;
	}


	/// <summary>
	/// Transs the scene additive.
	/// </summary>
	/// <returns>The scene additive.</returns>
	/// <param name="scene">Scene.</param>
	/// <param name="interval">Interval.</param>
	IEnumerator TransSceneAdditive(string scene, float interval) {
		Logger.Log("TransSceneAdditive");
		transform.Find("FadeCamera").GetComponent<Camera>().depth = 39;
		fadeSprite.enabled = true;
		
		isFading = true;
		float time = 0;
		
		// fade out
		while(time <= interval) {
			// The time scale is forced back to 1 on every fade-out frame.
			if(Time.timeScale != 1) {
				Time.timeScale = 1;
			}
			fadeAlpha = Mathf.Lerp(0, 1, time / interval);
			time += RealTime.deltaTime;
			yield return 0;
		}
		
		fadeAlpha = 1;
		
		isLoading = true;
		Application.LoadLevelAdditive(scene);
		
		yield return 0;
		
		isLoading = false;
		
		time = 0;
		
		// fade in
		while(time <= interval) {
			fadeAlpha = Mathf.Lerp(1, 0, time / interval);
			time += RealTime.deltaTime;
			yield return 0;
		}
		
		fadeSprite.color = new Color(255, 255, 255, fadeAlpha);
		
		fadeSprite.enabled = false;
		isFading = false;
	}
}
