using System;
using UnityEngine;

/// <summary>
/// A dialog that the back key closes (its action in AndroidBackButton's queue), until RemoveBackAction;
/// DoClose takes it off the screen.
/// </summary>
public class UIDialogBase : MonoBehaviour
{
    private Action removeBackAction;

    private void Awake()
    {
        removeBackAction = AndroidBackButton.AddAction(new AndroidBackButton.BackAction()
        {
            Action = DoClose,
            RemoveFromQueue = true
        });
    }

    public void RemoveBackAction()
    {
        removeBackAction?.Invoke();
    }

    public void DoClose()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        removeBackAction?.Invoke();
    }
}
