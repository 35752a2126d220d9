using System;
using UnityEngine;

/// <summary>
/// Base of the windows that close themselves: DoClose takes the window away, then runs onClosed.
/// </summary>
public class CloseUIEvent : MonoBehaviour
{
    public virtual void DoClose(Action onClosed = null)
    {
        Destroy(gameObject);
        onClosed?.Invoke();
    }
}
