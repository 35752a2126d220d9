/*
 * Checks the two fields on every login click and raises exactly one callback: the warning for the
 * first check that fails, or OnLogin with the parsed id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guest id and password; the id must be a number and neither may be empty.
/// </summary>
public class UIGuestLogin : MonoBehaviour
{
    public struct Param
    {
        public Action OnWarnEmptyUserName;
        public Action OnWarnNoIntUserName;
        public Action OnWarnPassword;
        public Action<uint, string> OnLogin;
    }

    [SerializeField] private InputField userName;
    [SerializeField] private InputField password;
    [SerializeField] private Button loginButton;

    public void Setup(Param param)
    {
        // The fields are read at click time, not when Setup runs.
        loginButton.onClick.AddListener(() =>
        {
            if (string.IsNullOrEmpty(userName.text))
            {
                param.OnWarnEmptyUserName?.Invoke();
            }
            else if (!uint.TryParse(userName.text, out uint id))
            {
                // Reached when the id is not an unsigned integer, such as "-5", "12a" or anything
                // above 4294967295.
                param.OnWarnNoIntUserName?.Invoke();
            }
            else if (string.IsNullOrEmpty(password.text))
            {
                param.OnWarnPassword?.Invoke();
            }
            else
            {
                // id is the value parsed above, and the password is passed as typed.
                param.OnLogin?.Invoke(id, password.text);
            }
        });
    }
}
