/*
 * On Awake, sets its Text once to a fixed prefix followed by Application.version.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class TextGameVersion : MonoBehaviour
{
    private void Awake()
    {
        gameObject.GetComponent<Text>().text = "BuzzDe v" + Application.version;
    }
}
