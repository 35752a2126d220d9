using System;
using UnityEngine;

/// <summary>
/// Runs its action when the window it sits on closes (is destroyed after having been shown).
/// </summary>
public class UICloseTracker : MonoBehaviour
{
    private Action onClose;

    public void Setup(Action onClose)
    {
        this.onClose = onClose;
    }

    private void OnDestroy()
    {
        onClose?.Invoke();
    }
}
