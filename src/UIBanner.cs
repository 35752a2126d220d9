/*
 * Binds the banner's button to a single click action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBanner : MonoBehaviour
{
    [SerializeField] private Button button;

    public void Setup(Action onClick)
    {
        // Cleared first so that calling Setup again leaves only the newest action.
        this.button.onClick.RemoveAllListeners();
        this.button.onClick.AddListener(() => onClick?.Invoke());
    }
}
