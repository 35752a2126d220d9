using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Android back key: actions queue up and the key runs the latest one.
/// </summary>
public class AndroidBackButton : MonoBehaviour
{
    public class BackAction
    {
        public Action Action;
        /// <summary>
        /// The action leaves the queue when the key runs it.
        /// </summary>
        public bool RemoveFromQueue;
    }

    private static AndroidBackButton instance;

    private readonly List<BackAction> actions = new List<BackAction>();

    /// <summary>
    /// Returns the action that takes this one out of the queue again.
    /// </summary>
    public static Action AddAction(BackAction backAction)
    {
        if (!instance)
        {
            instance = new GameObject("AndroidBackButton").AddComponent<AndroidBackButton>();
            DontDestroyOnLoad(instance.gameObject);
        }

        var queue = instance.actions;
        queue.Add(backAction);
        return () => queue.Remove(backAction);
    }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape) || actions.Count == 0)
        {
            return;
        }

        var latest = actions[actions.Count - 1];
        if (latest.RemoveFromQueue)
        {
            actions.Remove(latest);
        }
        latest.Action?.Invoke();
    }
}
