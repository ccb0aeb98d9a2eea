/*
 * Ensures a LocalNotificationManager instance on Start and shows a register button that only
 * prints a message.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class LocalNotificationTester : MonoBehaviour {

	void Start () {
		LocalNotificationManager.AssertInstance();
	}
	
	void OnGUI () {
		
		if (GUI.Button(new Rect (10, 10, 150, 100), "register")) {
			print ("You clicked the button!");

		}
	}
}
