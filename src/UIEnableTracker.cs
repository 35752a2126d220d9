using System;
using UnityEngine;

/// <summary>
/// Runs its action each time the object it sits on is shown.
/// </summary>
public class UIEnableTracker : MonoBehaviour
{
    private Action onEnable;

    public void Setup(Action onEnable)
    {
        this.onEnable = onEnable;
    }

    private void OnEnable()
    {
        onEnable?.Invoke();
    }
}
