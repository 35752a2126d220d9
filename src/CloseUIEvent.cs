using System;
using UnityEngine;

/// <summary>
/// Base of the windows that close themselves: DoClose takes the window away, then runs onClosed.
/// The parameterless form is the one a close button's click is wired to.
/// </summary>
public class CloseUIEvent : MonoBehaviour
{
    public void DoClose()
    {
        DoClose(null);
    }

    public void DoClose(Action onClosed)
    {
        Destroy(gameObject);
        onClosed?.Invoke();
    }
}
