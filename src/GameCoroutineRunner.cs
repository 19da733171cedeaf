/*
 * MonoBehaviour that only logs a message when it wakes.
 */
using UnityEngine;

public class GameCoroutineRunner : MonoBehaviour {
    private void Awake() {
        Debug.Log("Init gameCoroutine monoBehaviour");
    }
}
