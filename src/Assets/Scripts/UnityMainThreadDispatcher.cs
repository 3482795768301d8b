/*
 * Runs queued actions on Unity's main thread: any thread can call Enqueue, and each frame Update
 * empties the shared queue under a lock and invokes every action. Instance() finds or creates the
 * component, and Awake keeps the first one across scene loads while destroying later duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _instance;

    public static UnityMainThreadDispatcher Instance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<UnityMainThreadDispatcher>();
            if (_instance == null)
            {
                var singleton = new GameObject("UnityMainThreadDispatcher");
                // AddComponent runs Awake at once, which sets _instance and DontDestroyOnLoad
                // before this assignment.
                _instance = singleton.AddComponent<UnityMainThreadDispatcher>();
            }
        }
        return _instance;
    }

    private Queue<System.Action> _executionQueue = new Queue<System.Action>();

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    public void Enqueue(System.Action action)
    {
        if (action == null)
        {
            throw new ArgumentNullException("action");
        }
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(action);
        }
    }

    private void Update()
    {
        // Count is read outside the lock, so it is checked again under the lock. Actions run after
        // the lock is released, so an action that enqueues more work gets it run in this same
        // frame.
        while (_executionQueue.Count > 0)
        {
            Action action = null;
            lock (_executionQueue)
            {
                if (_executionQueue.Count > 0)
                    action = _executionQueue.Dequeue();
            }

            if (action != null)
                action();
        }
    }
    public Coroutine RunOnMainThread(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }
}
