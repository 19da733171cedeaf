/*
 * Holds back actions for each string key until a caller releases them, with a wait counter that
 * lets actions arriving after a release run at once. ExecuteActionQueue runs everything queued.
 * When nothing was queued, ExecuteActionQueueOrWaitAction records a wait entry instead, and later
 * AddActionToQueue calls for that key run immediately while the entry exists. All state is static
 * and shared.
 */
using DurakNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QueueActionManager {
    public static readonly string END_GAME = "END_GAME";
    private static readonly Dictionary<string, Queue<Action>> actionQueue = new Dictionary<string, Queue<Action>>();
    private static readonly Dictionary<string, int> waitActionQueue = new Dictionary<string, int>();

    public static void AddActionToQueue(string key, Action action) {
        Queue<Action> queue;
        if (!actionQueue.TryGetValue(key, out queue)) {
            queue = new Queue<Action>();
            actionQueue[key] = queue;
        }

        // While a wait entry exists, the action runs at once. The count only decreases down to 0
        // and the entry stays, so actions keep running until ClearWaitAction. With a wait of 1,
        // the first action lowers it to 0 and runs, and a second one still runs.
        if (DecrementWaitAction(key)) {
            action();
        }  else {
            queue.Enqueue(action);
        }
    }

    private static bool DecrementWaitAction(string key) {
        int countWait;
        if (waitActionQueue.TryGetValue(key, out countWait)) {
            if(countWait > 0) {
                countWait--;
                waitActionQueue[key] = countWait;
            }
            return true;
        }        
        return false;
    }

    public static bool ExecuteActionQueueOrWaitAction(string key, int countWaitAction) {
        bool result = ExecuteActionQueue(key);

        if(!result) {
            // Recorded only when the queue had nothing to run; any earlier entry is overwritten.
            waitActionQueue[key] = countWaitAction;
        }
        
        return result;
    }

    public static bool ExecuteActionQueue(string key) {
        bool result = false;

        Queue<Action> queue;
        if (actionQueue.TryGetValue(key, out queue)) {
            // The count is read before the loop, so actions that a running action enqueues for the
            // same key stay queued for a later call.
            int count = queue.Count;
            if (count > 0) {
                for(int i = 0; i < count; i++) {
                    Action action = queue.Dequeue();
                    action();
                }
                result = true;
            }                
        }

        return result;
    }

    public static bool IsEmptyActionQueue(string key) {
        Queue<Action> queue;
        if (actionQueue.TryGetValue(key, out queue) && queue.Count > 0) {
            return false;
        }

        return true;
    }

    public static void ClearWaitAction(string key) {
        if (waitActionQueue.ContainsKey(key)) {
            waitActionQueue.Remove(key);
        }
    }

    public static void ClearActionQueue(string key) {
        actionQueue[key] = new Queue<Action>();
        ClearWaitAction(key);
    }

    public static void ClearAllActionQueue() {
        actionQueue.Clear();
        waitActionQueue.Clear();
    }
}
