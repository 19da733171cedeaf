/*
 * Calls GameTipsScript.Instance.HideTips when its private End method is invoked.
 */
using UnityEngine;

public class TipsScript : MonoBehaviour {

    void End() {
        GameTipsScript.Instance.HideTips();
    }
}
