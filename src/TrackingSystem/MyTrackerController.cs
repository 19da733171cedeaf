/*
 * Sets up the MyTracker library with the serialized Android key, keeps this object across scenes,
 * and forwards tracking events from the messenger to the tracker. SEND_TRACKING_EVENT and
 * PURCHASE_CONFIRM both carry a TrackingEventView. Its name and parameter dictionary are tracked
 * and then flushed at once.
 */
using System.Collections.Generic;
using Mycom.Tracker.Unity;
using UnityEngine;

namespace TrackingSystem {
    public class MyTrackerController : MonoBehaviour {
        [SerializeField]
        private string androidKey;
        [SerializeField]
        private string iOSKey;

        private void Awake() {
            MyTracker.Create(androidKey);
            DontDestroyOnLoad(gameObject);
            MyTracker.Init();
            Messenger<TrackingEventView>.AddListener(USER_COMMAND.SEND_TRACKING_EVENT, this.SendEvent, gameObject);
            Messenger<TrackingEventView>.AddListener(SHOP_COMMAND.PURCHASE_CONFIRM, this.SendEvent, gameObject);
        }

        private void SendEvent(TrackingEventView trackingEvent) {
            MyTracker.TrackEvent(trackingEvent.eventName, trackingEvent.param);
            // Flush is called after every event rather than once per batch.
            MyTracker.Flush();
        }

        private void OnApplicationPause(bool pause) {
            MyTracker.OnPause(pause);
        }
    }

    [System.Serializable]
    public class TrackingEventView {
        public string eventName;
        public Dictionary<string, string> param;
    }
}
