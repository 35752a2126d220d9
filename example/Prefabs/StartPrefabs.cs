using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start's prefabs (the logo, the scene fades, the login dialogs) and its scenes: Logo (the first),
/// Login, Loading and Home (here a ready screen: the home scene is not in this code).
/// </summary>
public static class StartPrefabs
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("NewUI/Logo", () =>
        {
            var root = new GameObject("Logo");
            // The logo cover starts as fully transparent black.
            root.AddComponent<UILogo2>().Set("logo", Cover(root.Child("LogoImage"), 0f));
            return root;
        });
        // A fade up starts opaque (alpha 1). A fade down starts clear (alpha 0).
        EngineHost.RegisterPrefab("ISP/Prefabs/SceneFadeUp", () => Fade<SceneFadeUp>("SceneFadeUp", 1f));
        EngineHost.RegisterPrefab("ISP/Prefabs/SceneFadeDown", () => Fade<SceneFadeDown>("SceneFadeDown", 0f));
        EngineHost.RegisterPrefab("ISP/Prefabs/PolicyDialog", () => CorePrefabs.TextContent("PolicyDialog"));
        EngineHost.RegisterPrefab("ISP/Prefabs/NoticeDialog", () => CorePrefabs.TextContent("NoticeDialog"));

        EngineHost.RegisterScene("Logo", () =>
        {
            var game = new GameObject("Game").AddComponent<GameInitialize>();
            // SceneLogo2 is handed the GameInitialize that lives on the separate Game object.
            new GameObject("SceneLogo2").AddComponent<SceneLogo2>().Set("gameInitialize", game);
        });
        EngineHost.RegisterScene("Login", Login);
        EngineHost.RegisterScene("Loading", () =>
        {
            var root = new GameObject("Loading");
            var waiting = root.Child<UIWaiting>("Waiting");
            waiting.Set("progressText", waiting.gameObject.Label("Progress")).Set("stateText", waiting.gameObject.Label("State", "กำลังโหลด"));
            root.AddComponent<SceneLoading>().Set("_UIWaiting", waiting);
        });
        EngineHost.RegisterScene("Home", () => new GameObject("Home").Label("Ready", "พร้อมเล่น"));
    }

    private static Image Cover(GameObject go, float alpha)
    {
        var image = go.AddComponent<Image>();
        image.color = new Color(0, 0, 0, alpha);
        return image;
    }

    private static GameObject Fade<T>(string name, float alpha) where T : Component
    {
        var root = new GameObject(name);
        // 32766 is one below the highest sortingOrder, so fades draw above canvases with a lower
        // order.
        root.AddComponent<Canvas>().sortingOrder = short.MaxValue - 1;
        root.AddComponent<T>().Set("image", Cover(root, alpha));
        return root;
    }

    private static void Login()
    {
        var root = new GameObject("LoginScreen");
        root.AddComponent<Canvas>();
        // Each name becomes a field, for example "gameIndy" fills gameIndyButton with a button
        // named GameIndy.
        var selection = Buttons(Page<UILoginSelection>(root, "LoginSelection"), "facebook", "apple", "line", "gameIndy", "google", "otherWay");
        var otherWay = Buttons(Page<UIOtherWayLogin>(root, "OtherWayLogin"), "facebook", "guestLogin", "createGuestID");
        var guest = Page<UIGuestLogin>(root, "GuestLogin");
        guest.Set("userName", guest.gameObject.Child<InputField>("UserName")).Set("password", guest.gameObject.Child<InputField>("Password"));
        var create = Page<UICreateGuestID>(root, "CreateGuestID");
        create.Set("idText", create.gameObject.Label("Id")).Set("passwordText", create.gameObject.Label("Password"));
        var screen = root.AddComponent<UILoginScreen>()
            .Set("loginSelection", selection)
            .Set("otherWayLogin", otherWay)
            .Set("guestLogin", Buttons(guest, "login"))
            .Set("createGuestID", Buttons(create, "screenshot", "startGame"));
        root.AddComponent<SceneLogin>().Set("loginScreen", screen);
    }

    private static T Page<T>(GameObject root, string name) where T : Component
    {
        var page = root.Child<T>(name);
        // Every login page starts hidden.
        page.gameObject.SetActive(false);
        return page;
    }

    /// <summary>A button a field: "name" fills the field nameButton with a button called Name.</summary>
    private static T Buttons<T>(T page, params string[] buttons) where T : Component
    {
        foreach (string button in buttons)
        {
            // The first letter is upper-cased for the button's name. An empty name throws, because
            // button[0] does not exist.
            page.Set(button + "Button", page.gameObject.Button(char.ToUpper(button[0]) + button.Substring(1)));
        }
        return page;
    }
}
