using UnityEngine;

/// <summary>
/// A dialog that the back key closes, until RemoveBackAction; DoClose takes it off the screen.
/// </summary>
public class UIDialogBase : MonoBehaviour
{
    private bool closeOnBack = true;

    public void RemoveBackAction()
    {
        closeOnBack = false;
    }

    public void DoClose()
    {
        Destroy(gameObject);
    }

    private void Update()
    {
        if (closeOnBack && Input.GetKeyDown(KeyCode.Escape))
        {
            DoClose();
        }
    }
}
