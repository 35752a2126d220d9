/*
 * Sets a product section's title and object name, then hands its container to onContainer so the
 * caller can fill it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIProductCategory : MonoBehaviour
{
    [SerializeField] private Text title;
    [SerializeField] private GameObject container;

    public void Setup(string title, Action<GameObject> onContainer, string name)
    {
        this.title.text = title;
        this.gameObject.name = name;
        onContainer?.Invoke(this.container);
    }
}
