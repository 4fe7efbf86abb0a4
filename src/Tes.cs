/*
 * Empty MonoBehaviour: its button handler and Update do nothing.
 */
using UnityEngine;

public class Tes : MonoBehaviour {

	public void OnButton(){
		
	}
	
	
	public void Update(){
		
	}
	
}
