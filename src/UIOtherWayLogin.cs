/*
 * Sets up the alternative login page. The Facebook button shows only when it is enabled, and each
 * of the three buttons forwards its click to the matching callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIOtherWayLogin : MonoBehaviour
{
    public struct Param
    {
        public bool EnableFacebook;
        public Action OnFacebookLogin;
        public Action OnGuestLogin;
        public Action OnCreateGuestID;
    }

    [SerializeField] private Button facebookButton;
    [SerializeField] private Button guestLoginButton;
    [SerializeField] private Button createGuestIDButton;

    public void Setup(Param param)
    {
        facebookButton.gameObject.SetActive(param.EnableFacebook);

        // A hidden Facebook button still gets its listener.
        facebookButton.onClick.AddListener(() => param.OnFacebookLogin?.Invoke());
        guestLoginButton.onClick.AddListener(() => param.OnGuestLogin?.Invoke());
        createGuestIDButton.onClick.AddListener(() => param.OnCreateGuestID?.Invoke());
    }
}
