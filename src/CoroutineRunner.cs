/*
 * Empty MonoBehaviour that declares no members of its own.
 */
using UnityEngine;

public class CoroutineRunner : MonoBehaviour {
}
