/*
 * Shows the login choices and routes each button's click to its callback in the param. Only the
 * Facebook, Apple and Line buttons are shown or hidden by flags. The other three buttons keep
 * whatever active state they already have.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UILoginSelection : MonoBehaviour
{
    public struct Param
    {
        public bool EnableFacebook;
        public bool SupportApple;
        public bool SupportLine;
        public Action OnFacebookLogin;
        public Action OnAppleLogin;
        public Action OnLineLogin;
        public Action OnGameIndyIDLogin;
        public Action OnGoogleLogin;
        public Action OnOtherWayLogin;
    }

    [SerializeField] private Button facebookButton;
    [SerializeField] private Button appleButton;
    [SerializeField] private Button lineButton;
    [SerializeField] private Button gameIndyButton;
    [SerializeField] private Button googleButton;
    [SerializeField] private Button otherWayButton;

    /// <summary>
    /// Listeners are added, not replaced, so each Setup call adds one more listener to every
    /// button.
    /// </summary>
    public void Setup(Param param)
    {
        facebookButton.gameObject.SetActive(param.EnableFacebook);
        appleButton.gameObject.SetActive(param.SupportApple);
        lineButton.gameObject.SetActive(param.SupportLine);

        // Each lambda captures this call's copy of param, so later changes to the caller's struct
        // don't reach it.
        facebookButton.onClick.AddListener(() => param.OnFacebookLogin?.Invoke());
        appleButton.onClick.AddListener(() => param.OnAppleLogin?.Invoke());
        lineButton.onClick.AddListener(() => param.OnLineLogin?.Invoke());
        gameIndyButton.onClick.AddListener(() => param.OnGameIndyIDLogin?.Invoke());
        googleButton.onClick.AddListener(() => param.OnGoogleLogin?.Invoke());
        otherWayButton.onClick.AddListener(() => param.OnOtherWayLogin?.Invoke());
    }
}
