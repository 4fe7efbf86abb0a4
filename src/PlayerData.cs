/*
 * Holds the player's progress and settings. Save hands this object to GameDataMan under the player
 * data tag, first setting it and then saving it.
 */
using UnityEngine;

public class PlayerData {
	public int ClearStage;
	public int NewClearNum;
	public bool UseFlick = false;
	public bool BuyStage = false;

	public Vector3 ControllKeyPosition = new Vector3(-360f, -107f,0f);

	public void Save () {
		GameDataMan gameDataMan = Singleton<GameDataMan>.I;
		gameDataMan.SetData (this, GameDataMan.DATA_TAG.PLAYER_DATA);
		gameDataMan.SaveData( this , GameDataMan.DATA_TAG.PLAYER_DATA);
	}
}
