/*
 * Counts down the slot timer received through SET_SLOTS_TIMER and writes the time left into
 * currentView each frame; when the Timer reports it has ended, it zeroes the view's timer and
 * requests a fresh game.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SlotsTimer : MonoBehaviour
{
    Timer timer;
    [SerializeField]
    Text timerText;

    void Awake() 
    {
		Messenger<long>.AddListener(SLOT_EVENT.SET_SLOTS_TIMER, setTimer, gameObject);
    }

    private void Update()
    {
		// Pauses while there is no view, for example after a disconnect.
		if (timer != null && SlotsController.currentView != null) {
			if (timer.OnUpdate()) {
				SlotsController.currentView.timer = timer.GetTimeLeft ();
				timerText.text = timer.timerText;
			} else {
				SlotsController.currentView.timer = 0;
				MiniGamesBuffer.GetSlotMiniGame ();
				timer = null;
			}
		}
    }

    void setTimer(long time)
    {
        // A value of 0 or below keeps no timer and only shows the text of a zero timer once.
        if (time > 0)
        {
            timer = new Timer(time);
        }
        else
        {
            Timer t = new Timer(0);
            t.OnUpdate();
            timerText.text = t.timerText;
        }
    }
}
