/*
 * Drives the game from the Logo scene through the login pages and the scene loader, then asserts
 * on the objects found, the texts shown, the logs and what the server received. StartTest's
 * constructor runs before every test. It registers prefabs, sets ServerSetting.Port to the test
 * server's port and registers the login music and story catalog assets. Its helpers build on each
 * other: ToLogin loads Logo and confirms the policy dialog, Notice waits for the notice dialog and
 * closes it, and CreateGuest goes through the other-ways page into ShownGuest. LoadingTests calls
 * SceneLoading and SceneLoader directly and counts completed callbacks in a per-test field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dml.AddressableAssets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The game from its first scene, as the example joins it, with the server stand-in.</summary>
public abstract class StartTest : ServerTest
{
    /// <summary>
    /// Sets the port before any test loads a scene, so code that reads ServerSetting.Port during
    /// the login flow sees this test's server.
    /// </summary>
    protected StartTest()
    {
        Prefabs.RegisterAll();
        ServerSetting.Port = server.Port;
        // bgm-login is the clip that the first StartTests test expects BGMPlayer to loop.
        Asset("Addressables/bgm/bgm-login");
        Asset("External/story/catalog");
    }

    /// <summary>
    /// Fails with the object name when EngineHost.Click returns false, then advances one frame so
    /// that the next lookup sees the click's effect.
    /// </summary>
    protected static void Click(string name)
    {
        Assert.True(EngineHost.Click(name), "nothing to click: " + name);
        EngineHost.Frame();
    }

    /// <summary>From the logo to the login page, the policy dialog agreed to.</summary>
    protected static void ToLogin()
    {
        SceneManager.LoadScene("Logo");
        // The wait is needed because Click asserts that something named Confirm can be clicked.
        WaitFor(() => EngineHost.Find("PolicyDialog(Clone)") != null);
        Click("Confirm");
    }

    /// <summary>Waits for the notice dialog, closes it and gives its text.</summary>
    protected static string Notice()
    {
        WaitFor(() => EngineHost.Find("NoticeDialog(Clone)") != null);
        // The content is read before Confirm because that click closes the dialog.
        string text = TextOf("NoticeDialog(Clone)/Content");
        Click("Confirm");
        return text;
    }

    /// <summary>Creates a guest through the other-ways page; gives the id and password shown.</summary>
    protected static (string id, string password) CreateGuest()
    {
        Click("OtherWay");
        Click("CreateGuestID");
        return ShownGuest();
    }

    protected static (string id, string password) ShownGuest()
    {
        // The Id label can exist before it has text, so the wait treats an empty label as not
        // ready.
        WaitFor(() => EngineHost.Find("CreateGuestID/Id") != null && TextOf("CreateGuestID/Id") != "");
        return (TextOf("CreateGuestID/Id"), TextOf("CreateGuestID/Password"));
    }
}

public class StartTests : StartTest
{
    [Fact]
    public void LogoThenLoginWithPolicyMusicAndPing()
    {
        SceneManager.LoadScene("Logo");
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.NotNull(EngineHost.Find("Logo(Clone)/LogoImage"));
        Assert.Equal((546, 972), (Screen.width, Screen.height));

        // Once the policy dialog is up, the login selection page has replaced the logo.
        WaitFor(() => EngineHost.Find("PolicyDialog(Clone)") != null);
        Assert.NotNull(EngineHost.Find("LoginScreen/LoginSelection"));
        Assert.Null(EngineHost.Find("Logo(Clone)"));
        var music = EngineHost.Find("BGMPlayer").GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("bgm-login", music.clip.name);

        // Lets the game run for Live(6) so that at least one ping reaches the server and no
        // connecting dialog is left open.
        Live(6);
        Assert.NotEmpty(Got("ping"));
        Assert.Null(EngineHost.Find("ConnectingDialog(Clone)"));
    }

    [Fact]
    public void SignInsHiddenOrEndInTheNotice()
    {
        ToLogin();
        foreach (string hidden in new[] { "Facebook", "Apple", "Line" })
        {
            Assert.Null(EngineHost.Find("LoginSelection/" + hidden));
        }

        // Raw EngineHost.Click is used so that no frame passes before BlockingScreen is checked.
        Assert.True(EngineHost.Click("GameIndy"));
        Assert.NotNull(EngineHost.Find("BlockingScreen"));
        // The first sign-in's notice is the bare NoAccount code, and the second shows the same
        // code in parentheses inside a failure sentence; once both are closed, the blocking screen
        // is gone.
        Assert.Equal(Dml.Login.Authenticator.NoAccount, Notice());
        Click("Google");
        Assert.Equal("เข้าสู่ระบบล้มเหลว (error code: " + Dml.Login.Authenticator.NoAccount + ")", Notice());
        Assert.Null(EngineHost.Find("BlockingScreen"));
    }

    [Fact]
    public void GuestLoginChecksThenServerThenLoading()
    {
        ToLogin();
        var guest = CreateGuest();
        Click("GuestLogin");
        // Traces the order of checks: an empty form gets the same notice as a numeric id with no
        // password, "abc" gets a different notice before the password is looked at, and only a
        // wrong password brings the English server message.
        Click("Login");
        Assert.Equal("กรุณากรอกรหัสผ่าน", Notice());
        EngineHost.TypeText("UserName", "abc");
        Click("Login");
        Assert.Equal("กรุณาใช้ตัวเลขกรอกรหัสผ่าน", Notice());
        EngineHost.TypeText("UserName", guest.id);
        Click("Login");
        Assert.Equal("กรุณากรอกรหัสผ่าน", Notice());
        EngineHost.TypeText("Password", guest.password + "x");
        Click("Login");
        Assert.Equal("unknown guest id or wrong password", Notice());

        EngineHost.TypeText("Password", guest.password);
        Click("Login");
        var shown = new List<string>();
        // Records each Progress text that differs from the last one recorded, until the fade-down
        // appears; the expected run is empty, then 0/2, 1/2 and 2/2.
        WaitFor(() =>
        {
            GameObject progress = EngineHost.Find("Waiting/Progress");
            if (progress != null && shown.LastOrDefault() != TextOf("Waiting/Progress")) shown.Add(TextOf("Waiting/Progress"));
            return EngineHost.Find("SceneFadeDown(Clone)") != null;
        });
        Assert.Equal(new[] { "", "0/2", "1/2", "2/2" }, shown);
        Assert.Equal("Load completed", TextOf("Waiting/State"));
        WaitFor(() => EngineHost.Find("Home/Ready") != null);
    }

    [Fact]
    public void CreateGuestIdShowsItSavesTheCaptureAndStarts()
    {
        ToLogin();
        Click("OtherWay");
        // Raw click so that UILoading can be seen before a frame passes; it is gone once the guest
        // details are shown.
        Assert.True(EngineHost.Click("CreateGuestID"));
        Assert.NotNull(EngineHost.Find("UILoading"));
        var guest = ShownGuest();
        Assert.Matches("^[0-9]+$", guest.id);
        Assert.NotEmpty(guest.password);
        Assert.Null(EngineHost.Find("UILoading"));

        Click("Screenshot");
        Assert.Contains("CaptureEffect: flash", EngineHost.Logs.Last());
        Assert.Contains(guest.password, File.ReadAllText(Path.Combine(Application.persistentDataPath, "ISP_guest.txt")));

        Click("StartGame");
        WaitFor(() => EngineHost.Find("Loading/Waiting") != null);
        // The id is matched unquoted, so the last login_guest request must carry it as a JSON
        // number, for example "id":123.
        Assert.Contains("\"id\":" + guest.id, Got("login_guest").Last());
    }

    [Fact]
    public void BackGoesOnePageBackEachOnceThenAsksToQuit()
    {
        ToLogin();
        Click("OtherWay");
        Click("GuestLogin");
        // Escape is pressed once and the guest page reopened, then the loop checks that each
        // further escape lands exactly one page back.
        EngineHost.PressKey("escape");
        EngineHost.Frame();
        Click("GuestLogin");
        foreach (string page in new[] { "OtherWayLogin", "LoginSelection" })
        {
            EngineHost.PressKey("escape");
            EngineHost.Frame();
            Assert.NotNull(EngineHost.Find("LoginScreen/" + page));
        }

        // On the selection page, escape opens a quit question and does not leave the page;
        // confirming it sets QuitRequested.
        EngineHost.PressKey("escape");
        WaitFor(() => EngineHost.Find("NoticeDialog(Clone)") != null);
        Assert.NotNull(EngineHost.Find("LoginScreen/LoginSelection"));
        Assert.Equal("ต้องการออกจากเกมหรือไม่", TextOf("NoticeDialog(Clone)/Content"));
        EngineHost.Click("Confirm");
        Assert.True(EngineHost.QuitRequested);
    }
}

public class LoadingTests : StartTest
{
    /// <summary>
    /// Counts completion callbacks across the SceneLoading calls in one test; xUnit creates a new
    /// instance for each test, so the count starts at zero.
    /// </summary>
    private int called;

    [Fact]
    public void OperationHandleProgressThenCallback()
    {
        // Ten parts under pack give the handle room to report percentages between 0 and 100.
        for (int i = 0; i < 10; i++) Asset("Addressables/pack/part" + i);
        var handle = new Addressables().LoadDependencies(new[] { "pack" }, true);
        SceneLoading.LoadScene(new SceneLoading.Param(() => called++, false), true, handle);
        var shown = new HashSet<string>();
        WaitFor(() =>
        {
            if (EngineHost.Find("Waiting/Progress") != null) shown.Add(TextOf("Waiting/Progress"));
            return called > 0;
        });
        // A text ending in 0% that is not 100%, such as 50%, shows that an intermediate value was
        // displayed.
        Assert.Contains(shown, text => text.EndsWith("0%") && text != "100%");
        Assert.Contains("100%", shown);
        Assert.Equal(1f, handle.PercentComplete);
        Assert.NotNull(EngineHost.Find("SceneFadeDown(Clone)"));
        // A second load with other Param flags and false in place of true shows a Progress text
        // without a percent sign.
        SceneLoading.LoadScene(new SceneLoading.Param(() => called++, false, false), false, new Addressables().LoadDependencies(new[] { "pack" }, true));
        WaitFor(() => called > 1);
        Assert.DoesNotContain("%", TextOf("Waiting/Progress"));
    }

    [Fact]
    public void WithoutFadesTheCallbackComesAtOnceAndTasksRunOnceInOrder()
    {
        var order = new List<int>();
        // Each task gets a done callback that it must call; the order list shows the tasks ran
        // once each, in the order given.
        SceneLoading.LoadScene(new SceneLoading.Param(() => called++, false, false),
            (mono, done) => { order.Add(1); done(); },
            (mono, done) => { order.Add(2); done(); });
        WaitFor(() => called > 0);
        Assert.Equal(new[] { 1, 2 }, order);
        Assert.Equal("2/2", TextOf("Waiting/Progress"));
        Assert.Null(EngineHost.Find("SceneFadeUp(Clone)"));
        Assert.Null(EngineHost.Find("SceneFadeDown(Clone)"));
    }

    /// <summary>
    /// Scene root that records whatever state SceneLoader hands to it through OnRecvState.
    /// </summary>
    private class ToolHome : MonoBehaviour, ISceneStateReceiver<SceneToolHomeState>
    {
        public SceneToolHomeState State;
        public void OnRecvState(SceneToolHomeState state) => State = state;
    }

    [Fact]
    public void ToolHomeStateKeepsItsServicesAndCleansUp()
    {
        // Registers a factory so that loading "ToolHome" builds a ToolHome receiver.
        EngineHost.RegisterScene("ToolHome", () => new GameObject("ToolHome").AddComponent<ToolHome>());
        var loader = new ResourceLoader();
        var state = new SceneToolHomeState(new GameObject("Editor").AddComponent<EditorController>(), loader, new DialogBuilder(loader), new Addressables());
        SceneLoader.LoadScene("ToolHome", state);
        WaitFor(() => EngineHost.Find("ToolHome")?.GetComponent<ToolHome>().State != null);
        // The receiver gets the same instance that was passed to LoadScene, not a copy.
        Assert.Same(state, EngineHost.Find("ToolHome").GetComponent<ToolHome>().State);
        state.SetAvatarName("Mali");
        state.SetIsDynamicAvatarName(true);
        Assert.Equal(("Mali", true, loader), (state.AvatarName, state.DynamicAvatarName, state.ResoruceLoader));

        // An empty task array still finishes and invokes the callback.
        SceneLoading.LoadScene(new SceneLoading.Param(() => called++, false, false), new ILoadingTask[0]);
        WaitFor(() => called > 0);
    }
}
