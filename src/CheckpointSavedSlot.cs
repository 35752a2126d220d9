using System;
using Dml.UIKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A saved checkpoint: its title, its number (index counted from 1), the image it loads and the
/// page of its click mode; a click goes through.
/// </summary>
public class CheckpointSavedSlot : CheckpointSlot {
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text indexText;
    [SerializeField] private Image image;
    [SerializeField] private PageSelecter modeSelecter;

    public void Setup(Action onClick, string title, int index, int mode, Action<Action<Sprite>> loadImage) {
        base.Setup(onClick, true);
        this.name = "SavedSlot" + (index + 1);
        this.titleText.text = title;
        this.indexText.text = (index + 1).ToString();
        this.modeSelecter.SetSelectPage(mode);
        loadImage?.Invoke(sprite => { if (this.image) { this.image.sprite = sprite; } });
    }
}
