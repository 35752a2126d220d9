/*
 * Wraps a Unity Button so callers attach plain Action callbacks. AddListener stores the callback
 * and registers ButtonAction on onClick, and each click runs the stored callback either under a
 * one-frame blocking screen or after showing a loading indicator. AddAndReplaceListener removes
 * the earlier registration before adding a new one. SetColorTint changes only the color fields the
 * caller fills in, and a separate handler runs on pointer down, before the click completes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonManager : MonoBehaviour, IPointerDownHandler {
    /// <summary>
    /// Holds the exact delegate given to onClick, so AddAndReplaceListener can pass that same
    /// instance to RemoveListener.
    /// </summary>
    private UnityEngine.Events.UnityAction buttonAction;

    private Action callback;
    private bool showLoading;
    /// <summary>
    /// Starts as an empty lambda so a press before SetOnPointerDownAction does nothing;
    /// OnPointerDown still uses ?. because SetOnPointerDownAction may store null.
    /// </summary>
    private Action onPointerDownAction = () => { };

    public void SetOnPointerDownAction(Action action) {
        this.onPointerDownAction = action;
    }

    /// <summary>
    /// Each call overwrites the stored callback and flag and adds one more onClick registration;
    /// AddAndReplaceListener is the variant that removes the earlier registration first.
    /// </summary>
    public void AddListener(Action callback, bool showLoading = false) {
        this.callback = callback;
        this.showLoading = showLoading;
        Button button = this.GetComponent<Button>();
        this.buttonAction = this.ButtonAction;
        button.onClick.AddListener(this.buttonAction);
    }

    public void AddAndReplaceListener(Action callback, bool showLoading = false) {
        Button button = this.GetComponent<Button>();
        if (this.buttonAction != null) {
            button.onClick.RemoveListener(this.buttonAction);
            // Removing the only delegate it holds leaves buttonAction null until AddListener
            // assigns it again.
            this.buttonAction -= this.ButtonAction;
        }

        this.AddListener(callback, showLoading);
    }

    public void Interatable(bool value) {
        this.GetComponent<Button>().interactable = value;
    }

    public struct ColorTintParam {
        public Color Normal;
        public Color Highlighted;
        public Color Pressed;
        public Color Selected;
        public Color Disabled;
    }

    public void SetColorTint(ColorTintParam param) {
        var button = this.GetComponent<Button>();
        if (button.transition != Selectable.Transition.ColorTint) {
            return;
        }

        var colors = button.colors;
        // A Color equal to default (0,0,0,0, transparent black) keeps the button's current value,
        // so struct fields left unset change nothing, and transparent black itself cannot be
        // applied this way.
        colors.normalColor = param.Normal.Equals(default) ? colors.normalColor : param.Normal;
        colors.highlightedColor = param.Highlighted.Equals(default) ? colors.highlightedColor : param.Highlighted;
        colors.pressedColor = param.Pressed.Equals(default) ? colors.pressedColor : param.Pressed;
        colors.selectedColor = param.Selected.Equals(default) ? colors.selectedColor : param.Selected;
        colors.disabledColor = param.Disabled.Equals(default) ? colors.disabledColor : param.Disabled;
        // ColorBlock is a struct, so the edited copy has to be assigned back before the button
        // uses it.
        button.colors = colors;
    }

    private void ButtonAction() {
        if (this.showLoading == false) {
            var obj = Utility.CreateBlockingScreen();
            // Destroy acts at the end of the frame, so the screen still covers the callback, and one
            // that throws cannot leave it up.
            Destroy(obj);
            this.callback?.Invoke();
        }
        else {
            // This branch shows the loading indicator and leaves it up; nothing in this method
            // hides it.
            UILoading.Show();
            this.callback?.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        this.onPointerDownAction?.Invoke();
    }
}
