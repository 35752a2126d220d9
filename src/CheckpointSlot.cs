using System;
using UnityEngine;

/// <summary>
/// A checkpoint slot the player clicks; when not enabled its button is off and the click does nothing.
/// </summary>
public class CheckpointSlot : MonoBehaviour {
    [SerializeField] private ButtonManager button;

    public void Setup(Action onClick, bool enabled) {
        this.button.AddAndReplaceListener(onClick);
        this.button.Interatable(enabled);
    }
}
