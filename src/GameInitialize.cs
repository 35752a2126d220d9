/*
 * Builds the game's services, connects to the game server and opens the login scene with delegates
 * that send login packets. Replies come back through GameConnector listeners. A new-user reply
 * hands the created guest id and password to the login scene. A login reply either shows the
 * server's error or starts the loading scene, which initializes the external catalog, waits a
 * second and loads readyScene. A failed or lost connection starts a coroutine that retries every
 * second.
 */
using System;
using System.Collections;
using System.Text.Json;
using Dml.InAppUpdate;
using Dml.Login;
using Resource;
using UnityEngine;
using Valtanor;

/// <summary>
/// The start: builds the game's services, connects to the game server and opens the login scene;
/// a login the server accepts runs the loading scene with the start-up tasks.
/// </summary>
public class GameInitialize : MonoBehaviour
{
    [SerializeField] private string externalCatalog = "story";
    [SerializeField] private string readyScene = "Home";

    private ResourceLoader resourceLoader;
    private DialogBuilder dialogBuilder;
    private GameState gameState;
    private Database database;
    private AddressableExHelper externalAddressables;
    private GameConnector connector;
    private PingPong pingPong;

    private Action<string, string, Action> setGuestID;
    private Action loginDone;
    private uint currentUserId;
    private string currentUserPassword;

    public void InitializeEditor()
    {
        // The connector, coroutines and login delegates all live on this object, so it must
        // outlast scene loads.
        DontDestroyOnLoad(gameObject);

        var addressables = new Dml.AddressableAssets.Addressables();
        database = new Database();
        // The fail handler takes a lambda because dialogBuilder is still null here; it is assigned
        // just below and read only when a load fails.
        resourceLoader = new ResourceLoader(addressables, new AddressableLoadFailHandle(() => dialogBuilder), database);
        ResourceLoaderSetter.Set(resourceLoader);
        dialogBuilder = new DialogBuilder(resourceLoader);
        gameState = new GameState();
        externalAddressables = new AddressableExHelper(addressables, externalCatalog);

        connector = gameObject.AddComponent<GameConnector>();
        connector.Listen("login_new_user", OnNewUser);
        connector.Listen("login_guest", OnLoginReply);
        connector.Listen("login_token", OnLoginReply);
        pingPong = new PingPong(this);
        // pingPong gets the connector only after a connect succeeds; on failure, Reconnect sets it
        // up once it connects.
        if (connector.Connect(ServerSetting.Host, ServerSetting.Port))
        {
            pingPong.Setup(connector, () => StartCoroutine(Reconnect()));
        }
        else
        {
            StartCoroutine(Reconnect());
        }

        CaptureScreenBlocker.Create();
        DontDestroyOnLoad(FindObjectOfType<CaptureScreenBlocker>().gameObject);

        SceneLogin.LoadScene(new SceneLoginState.StateParam()
        {
            GameState = gameState,
            DialogBuilder = dialogBuilder,
            InAppUpdate = new InAppUpdate(),
            DoLoginFacebook = (fbid, token) => NetworkHelper.SendLoginToken("fb", fbid, token),
            DoLoginNewUser = set =>
            {
                // The setter is kept until the login_new_user reply reaches OnNewUser.
                setGuestID = set;
                NetworkHelper.SendLoginNewUser();
            },
            DoLoginGuest = (id, password, done) =>
            {
                // OnLoginReply runs and clears loginDone whether the login succeeded or not.
                loginDone = done;
                NetworkHelper.SendLoginGuest(id, password);
            },
            DoLoginWithCurrentUser = () => NetworkHelper.SendLoginGuest(currentUserId, currentUserPassword),
            DoLogin = DoLogin,
        });
    }

    /// <summary>
    /// The connecting spinner shows while the connection is tried again, once a second.
    /// </summary>
    private IEnumerator Reconnect()
    {
        Connecting.Create("กำลังเชื่อมต่อ", resourceLoader);
        do
        {
            // The wait comes before each try, so the first retry is a second after the failure.
            yield return new WaitForSeconds(1f);
        }
        while (!connector.Connect(ServerSetting.Host, ServerSetting.Port));

        Connecting.CloseDelay();
        // Handing a fresh Reconnect as the drop handler restarts this loop for later disconnects.
        pingPong.Setup(connector, () => StartCoroutine(Reconnect()));
    }

    private void DoLogin(AuthenticatorType type, Action onSuccess, Action onCancel, Action<string> onError)
    {
        Authenticator.Login(type, (userId, token) =>
        {
            onSuccess?.Invoke();
            // onSuccess runs when the authenticator succeeds, before the server has answered the
            // token.
            NetworkHelper.SendLoginToken(type.ToString(), userId, token);
        }, onCancel, onError);
    }

    private void OnNewUser(JsonElement reply)
    {
        uint id = reply.GetProperty("id").GetUInt32();
        string password = reply.GetProperty("password").GetString();
        // The new guest becomes the current user once the player has been shown the id.
        setGuestID?.Invoke(id.ToString(), password, () =>
        {
            currentUserId = id;
            currentUserPassword = password;
        });
    }

    private void OnLoginReply(JsonElement reply)
    {
        // Running and clearing loginDone first ends the guest login's wait even when the reply is
        // a failure.
        loginDone?.Invoke();
        loginDone = null;
        // The reply must carry "ok", and a failure must carry "error"; GetProperty throws when
        // either is absent.
        if (!reply.GetProperty("ok").GetBoolean())
        {
            dialogBuilder.NewNoticeDialog(reply.GetProperty("error").GetString());
            return;
        }

        Debug.Log("Logged in: " + reply.GetProperty("id"));
        // The start-up tasks are the external catalog, then a one-second delay; the callback loads
        // readyScene by name.
        SceneLoading.LoadScene(new SceneLoading.Param(() => UnityEngine.SceneManagement.SceneManager.LoadScene(readyScene)),
            LoadingTaskAction.New(InitializeExternalAddressables),
            LoadingTaskDelay.New(1f));
    }

    /// <summary>
    /// Start-up task: the external catalog; one that can't be reached asks to try again.
    /// </summary>
    private void InitializeExternalAddressables(MonoBehaviour mono, Action completeCallback)
    {
        externalAddressables.Initialize((status, retry) =>
        {
            if (status == Dml.AddressableAssets.Status.Success)
            {
                completeCallback();
            }
            else
            {
                // retry is the catalog's own retry, and completeCallback is called only on
                // Success, so loading waits until it succeeds.
                dialogBuilder.NewFatalErrorDialog("err-connect-to-asset-server" + externalCatalog, retry);
            }
        });
    }

    /// <summary>
    /// Only a subclass can set the shared loader.
    /// </summary>
    private class ResourceLoaderSetter : ResourceLoaderHelper
    {
        public static void Set(ResourceLoader resourceLoader)
        {
            ResourceLoader = resourceLoader;
        }
    }
}
