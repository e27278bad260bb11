/*
 * Relays a string to the target GameObject through Unity's SendMessage, so target must be set
 * before Call runs.
 */
using UnityEngine;

public class AnimationEventProxy : MonoBehaviour {
    public GameObject target;

    public void Call(string message) {
        target.SendMessage(message);
    }
}
