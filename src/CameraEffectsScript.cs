/*
 * Empty camera behaviour with no-op Start and Update.
 */
using UnityEngine;

public class CameraEffectsScript : MonoBehaviour {


	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
}
