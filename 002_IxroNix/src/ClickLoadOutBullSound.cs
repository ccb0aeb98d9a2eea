using UnityEngine;

public class ClickLoadOutBullSound : MonoBehaviour
{
    bool wasUp = true;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    // One click sound per press. wasUp blocks repeats until the mouse button is released.
	    if(Input.GetMouseButtonDown(0) && wasUp)
        {
            wasUp = false;
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        }
 
        if(!wasUp)
        {
            if (Input.GetMouseButtonUp(0))
                wasUp = true;
        }
	}
}
