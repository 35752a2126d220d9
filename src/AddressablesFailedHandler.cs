/*
 * Gathers failures behind one retry prompt. The first failure since the last retry calls onFailed
 * with RetryFailed, and later failures only queue their callbacks. RetryFailed runs every queued
 * callback, empties the list and rearms the prompt.
 */
using System;
using System.Collections.Generic;

public class AddressablesFailedHandler
{
    public enum FailedType
    {
        CONNECTION,
        ENTRYPOINT
    }

    private Action<string, Action> OnFailed;
    private bool IsOnFailed = false;
    private List<Action> FailedList = new List<Action>();

    public AddressablesFailedHandler(Action<string, Action> onFailed)
    {
        this.OnFailed = onFailed;
    }


    public void AddFailed(string name, Action callback)
    {
        if (!IsOnFailed)
        {
            this.OnFailed(name, RetryFailed);
        }

        IsOnFailed = true;
        FailedList.Add(callback);
    }

    private void RetryFailed()
    {
        foreach (var action in FailedList)
        {
            action.Invoke();
        }

        FailedList.Clear();
        IsOnFailed = false;
    }
}
