/*
 * On the result screen, Start calls ShowNend when Random.Range(0, 5) returns 3, a 1 in 5 chance.
 * Button 1 opens stage select, and button 2 advances the stage and reloads BlockMain.
 */
using UnityEngine;

public class ResultMain : MonoBehaviour {
	void Start () {
        int num = Random.Range(0, 5);
        if (num == 3)
            ShowNend();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OnButton() {
        int child = Common.GetIntFromString( UIButton.current.name );
        if ( child == 1 ) {
            Singleton<FadeMan>.I.LoadLevel( "StageSelect", 0.5f );
        }
        if ( child == 2 ) {
            Singleton<GameDataMan>.I.stage++;
            Singleton<FadeMan>.I.LoadLevel( "BlockMain", 0.5f );
        }
    }

    void ShowNend()
    {

    }
}
