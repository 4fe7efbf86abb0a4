using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
	// Attach this script to any shuriken systems that don't wake up properly when enabled

	ParticleSystem[] systems;
	
	void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem>();

		foreach(ParticleSystem ps in systems)
		{
			ps.enableEmission = false;
		}
		// Emission stays off for one frame, then all child systems restart together.
		StartCoroutine("WaitFrame");
	}
	
	IEnumerator WaitFrame ()
	{
		yield return null;
	
		foreach(ParticleSystem ps in systems)
		{
			ps.enableEmission = true;
			ps.Play(true);		// Play also on children
		}
	}
}
