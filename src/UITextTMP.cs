using TMPro;

/// <summary>
/// The game's TextMesh Pro label.
/// </summary>
public class UITextTMP : TextMeshProUGUI
{
    public void SetMessage(string message)
    {
        text = message;
    }
}
