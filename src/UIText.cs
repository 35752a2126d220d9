using UnityEngine.UI;

/// <summary>
/// The game's label: a UI Text the views hold by this type.
/// </summary>
public class UIText : Text
{
}
