/*
 * Tracks press state and, while held, sends direction to targetReceiver every frame as the named
 * message, ignoring receivers without a matching method.
 */
using UnityEngine;

public class VirtualArrowControl : MonoBehaviour {

    public string receiverMessageName ="OnHold";
    public Vector3 direction = Vector3.up;
    public GameObject targetReceiver;
    
    bool isDown = false;



	void OnPress (bool active) {
        isDown = active;
	}

    void Update() {
        if (isDown) {
            if (targetReceiver != null)
                targetReceiver.SendMessage(receiverMessageName, direction, SendMessageOptions.DontRequireReceiver);
        }
    }

}
