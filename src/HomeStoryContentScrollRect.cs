using UnityEngine.UI;

/// <summary>
/// The home screen's vertical scroll rect, holding the continue row and the category pager.
/// </summary>
public class HomeStoryContentScrollRect : ScrollRect
{
}
