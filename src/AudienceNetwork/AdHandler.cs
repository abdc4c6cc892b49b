/*
 * Queues actions from any thread and runs them later on Unity's main thread during Update. The
 * queue is static, so every AdHandler instance adds to and drains the same queue. Enqueue and
 * dequeue both happen under a lock on it, and each action runs after the lock is released, so
 * other threads are not blocked while it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    public class AdHandler : MonoBehaviour
    {
        private static readonly Queue<System.Action> executeOnMainThreadQueue = new Queue<System.Action>();

        public void ExecuteOnMainThread(System.Action action)
        {
            lock (AdHandler.executeOnMainThreadQueue)
            {
                AdHandler.executeOnMainThreadQueue.Enqueue(action);
            }
        }

        private void Update()
        {
            while (AdHandler.executeOnMainThreadQueue.Count > 0)
            {
                System.Action action = null;
                lock (AdHandler.executeOnMainThreadQueue)
                {
                    try
                    {
                        action = AdHandler.executeOnMainThreadQueue.Dequeue();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
                if (action != null)
                    action();
            }
        }

        /// <summary>
        /// Destroys only this component; the GameObject it sits on stays alive.
        /// </summary>
        public void RemoveFromParent() { Destroy(this); }
    }
}
