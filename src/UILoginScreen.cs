using System;
using UnityEngine;

/// <summary>
/// The login scene's pages; each page but the first queues the back action that leads one page back.
/// </summary>
public class UILoginScreen : MonoBehaviour
{
    public enum Pages
    {
        LoginSelection,
        OtherWayLogin,
        GuestLogin,
    }

    public class Param
    {
        /// <summary>
        /// Each returns the action that takes the queued back action away again.
        /// </summary>
        public Func<Action> OnBackToLoginSelection;
        public Func<Action> OnBackToOtherWayLogin;
    }

    [SerializeField] private UILoginSelection loginSelection;
    [SerializeField] private UIOtherWayLogin otherWayLogin;
    [SerializeField] private UIGuestLogin guestLogin;
    [SerializeField] private UICreateGuestID createGuestID;

    private Param param;
    private Action removeBackAction;

    public void Setup(Param param)
    {
        this.param = param;
    }

    public void SetupLoginSelection(UILoginSelection.Param param)
    {
        loginSelection.Setup(param);
    }

    public void SetupOtherWayLogin(UIOtherWayLogin.Param param)
    {
        otherWayLogin.Setup(param);
    }

    public void SetupGuestLogin(UIGuestLogin.Param param)
    {
        guestLogin.Setup(param);
    }

    public void SetupCreateGuestID(UICreateGuestID.Param param)
    {
        createGuestID.Setup(param);
    }

    public void SetPage(Pages page)
    {
        loginSelection.gameObject.SetActive(page == Pages.LoginSelection);
        otherWayLogin.gameObject.SetActive(page == Pages.OtherWayLogin);
        guestLogin.gameObject.SetActive(page == Pages.GuestLogin);
        createGuestID.gameObject.SetActive(false);

        // The new page's back action replaces the one the page before queued.
        removeBackAction?.Invoke();
        removeBackAction = null;
        if (page == Pages.OtherWayLogin)
        {
            removeBackAction = param.OnBackToLoginSelection?.Invoke();
        }
        else if (page == Pages.GuestLogin)
        {
            removeBackAction = param.OnBackToOtherWayLogin?.Invoke();
        }
    }

    /// <summary>
    /// Shows the new guest id and password over the page, then calls back.
    /// </summary>
    public void SetGuestID(string id, string password, Action callback)
    {
        createGuestID.SetGuestID(id, password);
        callback?.Invoke();
    }
}
