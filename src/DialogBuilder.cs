using System;

public class DialogBuilder
{
    private readonly ResourceLoader resourceLoader;

    public DialogBuilder(ResourceLoader resourceLoader)
    {
        this.resourceLoader = resourceLoader;
    }

    /// <summary>
    /// An error the game can't go on from: the dialog has no close button, and its button runs retry.
    /// </summary>
    public void NewFetalErrorDialog(string message, Action retry)
    {
        resourceLoader.LoadAndNewUI("FatalErrorDialog", ui => ui.GetComponent<UITextContent>().Setup("เกิดข้อผิดพลาด", message, "ลองอีกครั้ง", retry, true));
    }
}
