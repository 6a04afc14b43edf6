/*
 * Vibrates the device and logs a debug message.
 */
using UnityEngine;

public class Shouji_Script : MonoBehaviour {

	public void zhendong(){
		Handheld.Vibrate ();
		Debug.Log ("手机震动");
	}

}
