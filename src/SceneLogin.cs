/*
 * Holds the login scene's state and drives its screen. SceneLoginState copies a StateParam of game
 * objects and login actions; SceneLogin.LoadScene passes it to SceneLoader, and OnRecvState keeps
 * it and sets up the scene. Setup starts the fade-in, wires each UILoginScreen page to the
 * matching state action, opens the login selection page, then shows the policy dialog and resets
 * parts of GameState. Facebook login parses the Graph profile JSON, saves the id, type and name to
 * PlayerPrefs, and then calls DoLoginFacebook.
 */
using Dml.IAPAsync;
using Dml.InAppUpdate;
using Dml.Login;
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SceneLoginState : ISceneState
{
    /// <summary>
    /// Gathers the state's values so the constructor takes one argument; every member is copied as
    /// is.
    /// </summary>
    public struct StateParam
    {
        public GameState GameState;
        public DialogBuilder DialogBuilder;
        public InAppUpdate InAppUpdate;
        public Action<string, string> DoLoginFacebook;
        public Action<Action<string, string, Action>> DoLoginNewUser;
        public Action<uint, string, Action> DoLoginGuest;
        public Action DoLoginWithCurrentUser;
        public Action<AuthenticatorType, Action, Action, Action<string>> DoLogin;
    }

    public GameState GameState { get; }
    public DialogBuilder DialogBuilder { get; }
    public InAppUpdate InAppUpdate { get; }

    public Action<Action<string, string, Action>> DoLoginNewUser { get; }
    public Action<string, string> DoLoginFacebook { get; }
    public Action<uint, string, Action> DoLoginGuest { get; }
    public Action DoLoginWithCurrentUser { get; }
    /// <summary>
    /// Takes the authenticator type, two completion actions, and an error action that receives a
    /// message.
    /// </summary>
    public Action<AuthenticatorType, Action, Action, Action<string>> DoLogin;

    public SceneLoginState(StateParam param)
    {
        this.GameState = param.GameState;
        this.DialogBuilder = param.DialogBuilder;
        InAppUpdate = param.InAppUpdate;
        DoLoginFacebook = param.DoLoginFacebook;
        DoLoginNewUser = param.DoLoginNewUser;
        DoLoginWithCurrentUser = param.DoLoginWithCurrentUser;
        DoLoginGuest = param.DoLoginGuest;
        DoLogin = param.DoLogin;
    }

    /// <summary>
    /// There is nothing to release, so cleanup reports completion at once.
    /// </summary>
    void ISceneState.OnCleanup(Action callback)
    {
        callback?.Invoke();
    }

}

public class SceneLogin : MonoBehaviour, ISceneStateReceiver<SceneLoginState>
{
    [SerializeField] private UILoginScreen loginScreen;

    /// <summary>
    /// The blocking screen currently shown, if any; each login start that creates one overwrites
    /// this field.
    /// </summary>
    private GameObject blocking;

    public static void LoadScene(SceneLoginState.StateParam param)
    {
        SceneLoader.LoadScene("Login", new SceneLoginState(param));
    }

    private SceneLoginState state;
    private SceneFadeUp sceneFadeUp;

    public void OnRecvState(SceneLoginState state)
    {
        this.state = state;
        SetupScene();
    }

    protected void Awake()
    {
        sceneFadeUp = Utility.NewSceneFadeUp();
    }

    private void SetupScene()
    {
        GameFirebase.LoginView();

        // The fade-in starts only if creating it in Awake returned an object.
        if (sceneFadeUp != null)
        {
            sceneFadeUp.StartFade();
        }

        Utility.SetQuitGameAction(state.DialogBuilder);

        // Without a UILoginScreen, no page is wired, but the policy dialog and game-state resets
        // below still run.
        if (loginScreen != null)
        {
            SetupLoginScreen();
            SetupLoginSelection();
            SetupOtherWayLogin();
            SetupGuestLogin();
            SetupCreateGuestId();

            loginScreen.SetPage(UILoginScreen.Pages.LoginSelection);
        }

        state.DialogBuilder?.NewPolicyDialog();
        state.GameState.ClearDailyLogin();
        state.GameState.SetMissionContainer(null);
    }

    private void SetupLoginScreen()
    {
        loginScreen.Setup(new UILoginScreen.Param()
        {
            OnBackToLoginSelection = () =>
            {
                // Each handler registers an Android back action with RemoveFromQueue set and
                // returns it; the action checks loginScreen again because it may run after the
                // screen is gone.
                return AndroidBackButton.AddAction(new AndroidBackButton.BackAction()
                {
                    Action = () =>
                    {
                        if (loginScreen != null)
                        {
                            loginScreen.SetPage(UILoginScreen.Pages.LoginSelection);
                        }
                    },
                    RemoveFromQueue = true
                });
            },
            OnBackToOtherWayLogin = () =>
            {
                return AndroidBackButton.AddAction(new AndroidBackButton.BackAction()
                {
                    Action = () =>
                    {
                        if (loginScreen != null)
                        {
                            loginScreen.SetPage(UILoginScreen.Pages.OtherWayLogin);
                        }
                    },
                    RemoveFromQueue = true
                });
            }
        });

        SoundCache.GetBGM("bgm-login", (soundClip) =>
        {
            BGMPlayerHelper.PlayBGM(soundClip);
        }, float.PositiveInfinity);

        //reinit gamestate
        state.GameState.ClearRecommendStory();
    }

    private void SetupLoginSelection()
    {
        // Facebook is passed as not enabled, while its handler is still wired.
        bool supportFb = false;

        loginScreen.SetupLoginSelection(new UILoginSelection.Param()
        {
            EnableFacebook = supportFb,
            OnFacebookLogin = () =>
            {
                FacebookLogin();
            },

            SupportApple = Dml.AppleId.IsSupport(),
            OnAppleLogin = () =>
            {
                // Unlike the other providers, Apple login creates no blocking screen before
                // calling DoLogin.
                state.DoLogin.Invoke(AuthenticatorType.AppleID, DestroyBlocking, DestroyBlocking, LoginErrorDialog);
            },

            SupportLine = Dml.LineLogin.IsSupport(),
            OnLineLogin = () =>
            {
                blocking = Utility.CreateBlockingScreen();
                // Both completion actions remove the blocking screen; errors show a dialog through
                // LoginErrorDialog, which removes it too.
                state.DoLogin.Invoke(AuthenticatorType.Line, DestroyBlocking, DestroyBlocking, LoginErrorDialog);
            },

            OnGameIndyIDLogin = () =>
            {
                blocking = Utility.CreateBlockingScreen();
                state.DoLogin.Invoke(AuthenticatorType.GameIndy, DestroyBlocking, DestroyBlocking, LoginErrorDialog);
            },

            OnGoogleLogin = () =>
            {
                blocking = Utility.CreateBlockingScreen();
                state.DoLogin.Invoke(AuthenticatorType.GooleID, DestroyBlocking, DestroyBlocking, (error) =>
                {
                    // Google errors are wrapped in a Thai failure message with the error code
                    // appended.
                    LoginErrorDialog("เข้าสู่ระบบล้มเหลว (error code: " + error + ")");
                });
            },

            OnOtherWayLogin = () =>
            {
                if (loginScreen != null)
                {
                    loginScreen.SetPage(UILoginScreen.Pages.OtherWayLogin);
                }
            }
        });
    }

    private void SetupOtherWayLogin()
    {
        bool supportFb = false;

        loginScreen.SetupOtherWayLogin(new UIOtherWayLogin.Param()
        {
            EnableFacebook = supportFb,

            OnFacebookLogin = () =>
            {
                FacebookLogin();
            },

            OnGuestLogin = () =>
            {
                GuestLogin();
            },

            OnCreateGuestID = () =>
            {
                CreateGuestID();
            },
        });
    }

    private void FacebookLogin()
    {
        blocking = Utility.CreateBlockingScreen();

        // The second argument removes the blocking screen, the third shows the error, and the
        // Graph result goes to FacebookAPICallback.
        Utility.FacebookLogin(null, () => 
        { 
            DestroyBlocking();
        }, (error) =>
        {
            LoginErrorDialog(error);
        }, FacebookAPICallback);
    }

    private void FacebookAPICallback(IGraphResult result)
    {
        if (result.Error == null)
        {
            // A result that does not parse to a JSON object becomes null and goes to the no-data
            // notice.
            IDictionary dict = Json.Deserialize(result.RawResult) as IDictionary;
            if (dict != null)
            {
                string fbid = "";
                string firstName = "";
                string middleName = "";
                string lastName = "";

                // Through the non-generic IDictionary indexer a missing key yields null, so absent
                // fields stay empty strings.
                if (dict["id"] != null) fbid = dict["id"].ToString();
                if (dict["first_name"] != null) firstName = dict["first_name"].ToString();
                if (dict["middle_name"] != null) middleName = dict["middle_name"].ToString();
                if (dict["last_name"] != null) lastName = dict["last_name"].ToString();

                // Non-empty name parts are joined with single spaces, e.g. first "Ann", no middle
                // name and last "Lee" give "Ann Lee".
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrEmpty(firstName)) sb.Append(firstName);
                if (!string.IsNullOrEmpty(middleName))
                {
                    if (sb.Length > 0) sb.Append(" ");
                    sb.Append(middleName);
                }
                if (!string.IsNullOrEmpty(lastName))
                {
                    if (sb.Length > 0) sb.Append(" ");
                    sb.Append(lastName);
                }

                // The id, login type and display name are saved before DoLoginFacebook runs.
                PlayerPrefs.SetString("LoginID", fbid);
                PlayerPrefs.SetString("LoginType", "fb");
                PlayerPrefs.SetString("FBLoginName", sb.ToString());

                // CurrentAccessToken is read without a null check, so a token must still be held
                // when the Graph result arrives.
                state.DoLoginFacebook(fbid, AccessToken.CurrentAccessToken.TokenString);
                DestroyBlocking();
            }
            else
            {
                state.DialogBuilder.NewNoticeDialog("ไม่มีข้อมูล");
                DestroyBlocking();
            }
        }
        else
        {
            // Graph errors show the error text and remove the blocking screen.
            LoginErrorDialog(result.Error);
        }
    }

    private void GuestLogin()
    {
        if (loginScreen != null)
            loginScreen.SetPage(UILoginScreen.Pages.GuestLogin);
    }

    private void CreateGuestID()
    {
        UILoading.Show();
        // loginScreen.SetGuestID is handed to DoLoginNewUser as the callback for the new guest;
        // the loading overlay shown above is closed by OnSetGuestID.
        state.DoLoginNewUser?.Invoke(loginScreen.SetGuestID);
    }

    private void SetupGuestLogin()
    {
        loginScreen.SetupGuestLogin(new UIGuestLogin.Param()
        {
            OnWarnEmptyUserName = () => 
            {
                state.DialogBuilder.NewNoticeDialog("กรุณากรอกรหัสผ่าน");
            },
            OnWarnNoIntUserName = () =>
            {
                state.DialogBuilder.NewNoticeDialog("กรุณาใช้ตัวเลขกรอกรหัสผ่าน");
            },
            OnWarnPassword = () =>
            {
                state.DialogBuilder.NewNoticeDialog("กรุณากรอกรหัสผ่าน");
            },
            OnLogin = (username, password) =>
            {
                // Username and password go to DoLoginGuest with no completion action.
                state.DoLoginGuest?.Invoke(username, password, null);
            },
        });
    }

    private void SetupCreateGuestId()
    {
        loginScreen.SetupCreateGuestID(new UICreateGuestID.Param()
        {
            OnSetGuestID = () => { UILoading.Close();  },
            OnScreenshot = () => 
            { 
                Dml.Screenshot.Capture("ISP_guest", (status, path)=> 
                { 
                    // Only a capture reported as "ok" plays the capture effect; any other status
                    // does nothing.
                    if (status.Equals("ok")) 
                        Dml.CaptureEffect.Play(); 
                });
            },
            OnStartGame = () => 
            {
                GameFirebase.LoginGuest();
                state.DoLoginWithCurrentUser?.Invoke();
            },
        });
    }

    private void LoginErrorDialog(string error)
    {
        // The shared error path for logins: it shows the message, then removes any blocking
        // screen.
        state.DialogBuilder.NewNoticeDialog(error);
        DestroyBlocking();
    }

    private void DestroyBlocking()
    {
        // The field is not cleared, but once Unity has destroyed the object its null check treats
        // it as null, so a later call does nothing.
        if (blocking != null)
        {
            Destroy(blocking);
        }
    }

}
