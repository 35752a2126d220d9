using UnityEngine;

/// <summary>
/// The category tab bar; its tabs are its children.
/// </summary>
public class UICategorySelect : MonoBehaviour
{
    public void ClearChild()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
