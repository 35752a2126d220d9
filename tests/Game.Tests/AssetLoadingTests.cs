/*
 * Checks, by stepping engine frames, that the asset loaders fetch assets by name, share and cache
 * loads, fall back to defaults in a per-type order, release what they hold and report failures,
 * and that the fail dialog, auto-release and server-info widgets behave. Each test declares its
 * loadable paths with Asset before building a loader, and Wait turns a callback load into a return
 * value.
 */
using System;
using System.Collections.Generic;
using Dml.AddressableAssets;
using Resource;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AssetLoadingTests : EngineTest
{
    /// <summary>Starts a load and runs frames until its callback has run; returns what it got.</summary>
    private static T Wait<T>(Action<Action<T>> load)
    {
        T got = default;
        bool done = false;
        load(x => { got = x; done = true; });
        // A load whose callback never fires makes RunUntil report false and fails the test here,
        // instead of returning default.
        Assert.True(EngineHost.RunUntil(() => done));
        return got;
    }

    /// <summary>A remote loader over the external catalog "story", once the catalog has loaded.</summary>
    internal static RemoteAssetsLoader NewRemoteLoader()
    {
        var addressables = new Addressables();
        var external = new AddressableExHelper(addressables, "story");
        // The retry action given with the status is dropped. Every remote test needs the catalog
        // loaded before the loader is built.
        Assert.Equal(Status.Success, Wait<Status>(cb => external.Initialize((status, retry) => cb(status))));
        return new RemoteAssetsLoader(external, addressables);
    }

    [Fact]
    public void RemoteLoadIsServedFromTheExternalCatalogCachedPerTypeAndReleasedOnDispose()
    {
        Asset("External/story/bg/room");
        Asset("External/story/cg/room");
        var loader = NewRemoteLoader();

        Sprite bg = Wait<Sprite>(cb => loader.LoadBG("room", cb));
        Sprite cg = Wait<Sprite>(cb => loader.LoadCG("room", cb));
        Sprite cached = null;
        // No frame runs after this call, so cached is set only if a repeat BG request for an
        // already loaded name is answered at once from the cache.
        loader.LoadBG("room", s => cached = s);

        Assert.Equal("room", bg.name);
        // The bg and cg assets of one name come from separate paths, so the cache must keep them
        // apart by type.
        Assert.NotSame(bg, cg);
        Assert.Same(bg, cached);
        loader.Dispose();
        Assert.True(bg == null && cg == null);
    }

    [Fact]
    public void ConcurrentRequestsForOneNameShareOneLoad()
    {
        Asset("External/story/sound/door");
        var loader = NewRemoteLoader();
        AudioClip first = null, second = null;

        loader.LoadSound("door", a => first = a);
        // Both requests are made before any frame runs, so the second must join the first load
        // rather than start its own.
        loader.LoadSound("door", a => second = a);
        Assert.True(EngineHost.RunUntil(() => first != null && second != null));

        Assert.Same(first, second);
        // One load holds one handle: releasing it unloads the clip.
        loader.Dispose();
        Assert.True(first == null);
    }

    [Fact]
    public void AChatFrameAndAChatSpriteOfOneNameLoadApartAndAWaiterMayAskAgain()
    {
        Asset("External/story/chat/pink");
        Asset("External/story/chat/blue");
        var loader = NewRemoteLoader();

        Assert.Equal("pink", Wait<GameObject>(cb => loader.LoadChatFrame("pink", cb)).name);
        // The frame prefab and the frame sprite both carry the name pink, but they are separate
        // loads of separate types.
        Assert.Equal("pink", Wait<Sprite>(cb => loader.LoadChatFrameSprite("pink", cb)).name);
        GameObject frame = null;
        Sprite background = null;
        loader.LoadChatFrame("blue", a => frame = a);
        loader.LoadChatBackground("blue", a => background = a);
        Assert.True(EngineHost.RunUntil(() => frame != null && background != null));

        int answers = 0;
        void Ask(TextAsset config)
        {
            // Asking again from inside the callback checks that a waiter can start a new request
            // while the first answer is being delivered.
            if (++answers < 2) loader.LoadConfigs("none", Ask);
        }
        loader.LoadConfigs("none", Ask);
        Assert.True(EngineHost.RunUntil(() => answers == 2));
    }

    [Fact]
    public void MissingRemoteAssetsFallBackInTheirTypesOrder()
    {
        // With nothing under External/story the catalog fails to load, as the next test shows, so
        // this entry only lets NewRemoteLoader succeed.
        Asset("External/story/placeholder");
        Asset("Addressables/sound/rain");
        Asset("Addressables/sound/default");
        Asset("Addressables/bg/hall");
        Asset("Addressables/bg/default");
        Asset("Addressables/character/default-default");
        var loader = NewRemoteLoader();

        Assert.Equal("rain", Wait<AudioClip>(cb => loader.LoadSound("rain", cb)).name);
        Assert.Equal("default", Wait<AudioClip>(cb => loader.LoadSound("wind", cb)).name);
        // Addressables/bg/hall exists, yet bg/default is expected, so a missing BG skips the local
        // copy of its name. A missing sound uses it, as rain shows.
        Assert.Equal("default", Wait<Sprite>(cb => loader.LoadBG("hall", cb)).name);
        Assert.Equal("default-default", Wait<Sprite>(cb => loader.LoadCharacterSprite("ann-smile", cb)).name);
        // CG and configs get no default here and come back as null rather than throwing.
        Assert.Null(Wait<Sprite>(cb => loader.LoadCG("none", cb)));
        Assert.Null(Wait<TextAsset>(cb => loader.LoadConfigs("story", cb)));
        Assert.Contains("Warning: Fallback Sound name wind", EngineHost.Logs);
    }

    [Fact]
    public void ExternalCatalogIsLoadedOnceAndItsFailureCarriesARetry()
    {
        var external = new AddressableExHelper(new Addressables(), "story");
        var statuses = new List<Status>();
        Action retry = null;
        external.Initialize((status, r) => { statuses.Add(status); retry = r; });
        EngineHost.Frame();

        Assert.Equal(new[] { Status.Fail }, statuses);
        // Until the catalog loads, LoadAsset throws at once instead of calling back.
        var error = Assert.Throws<Exception>(() => external.LoadAsset<Sprite>("bg/room", _ => { }));
        Assert.Equal("external addressables not ready", error.Message);

        Asset("External/story/bg/room");
        retry();
        EngineHost.Frame();
        // Only one Success is expected from the retry and this second Initialize together, so the
        // catalog does not report a second load.
        external.Initialize((status, r) => statuses.Add(status));
        EngineHost.Run(0.1f);

        Assert.Equal(new[] { Status.Fail, Status.Success }, statuses);
        Assert.Equal("room", Wait<LoadedAsset<Sprite>>(cb => external.LoadAsset("bg/room", cb)).Asset.name);
    }

    [Fact]
    public void ResourceLoaderLoadsPrefixedKeysAndFallsBackToTheDefault()
    {
        Asset("Addressables/cg/sunset");
        Asset("Addressables/banner/default");
        Asset("Addressables/flag/th");
        var loader = new ResourceLoader(new Addressables(), null, new Database());

        Assert.Equal("sunset", Wait<Sprite>(cb => loader.LoadNovelCG("sunset", cb)).name);
        Assert.Equal("th", Wait<Sprite>(cb => loader.LoadFlag(Database.Language.th, cb)).name);
        Assert.Equal("default", Wait<Sprite>(cb => loader.LoadBanner("sale", cb)).name);
        // The missing banner sale is served by banner/default and logged as a warning.
        Assert.Contains("Warning: resource banner/sale(Sprite) not found", EngineHost.Logs);
    }

    [Fact]
    public void ResourceLoaderThrowsWhenTheAssetHasNoDefaultLeft()
    {
        var loader = new ResourceLoader(new Addressables(), null, new Database());
        Asset("Addressables/placeholder");

        loader.LoadShop("gem", _ => { });
        // The failure surfaces from the frame run, not from the LoadShop call. Shop has no
        // default, while avatar, next, has no fallback at all.
        var noDefault = Assert.Throws<Exception>(() => EngineHost.Run(0.1f));
        loader.LoadAvatar("ann", _ => { });
        var noFallback = Assert.Throws<Exception>(() => EngineHost.Run(0.1f));

        Assert.Equal("default resource shop/default(Sprite) not found", noDefault.Message);
        Assert.Equal("resource avatar/ann(Sprite) not found", noFallback.Message);
    }

    [Fact]
    public void ResourceLoaderWithoutAddressablesReadsResources()
    {
        Asset("Resources/story-thumbnail/default_continue");
        Asset("Resources/bgm/theme");
        var loader = new ResourceLoader();
        Sprite thumbnail = null;
        AudioClip bgm = null;

        loader.LoadContinueStoryThumbnail("ep1", s => thumbnail = s);
        loader.LoadBGM("theme", a => bgm = a);

        // No frame is run, so without Addressables these loads call back at once. ep1 has no
        // thumbnail and gets default_continue.
        Assert.Equal("default_continue", thumbnail.name);
        Assert.Equal("theme", bgm.name);
    }

    [Fact]
    public void LoadAndNewUIBlocksTheScreenUntilTheCopyIsUpUnderItsParent()
    {
        AssetPrefabs.Register();
        var parent = new GameObject("Canvas");
        GameObject dialog = null;

        new ResourceLoader().LoadAndNewUI("FatalErrorDialog", go => dialog = go, parent.transform);
        Assert.NotNull(EngineHost.Find("BlockingScreen"));
        Assert.True(EngineHost.RunUntil(() => dialog != null));

        Assert.Null(EngineHost.Find("BlockingScreen"));
        Assert.Same(parent.transform, dialog.transform.parent);
        // The name carries (Clone), so the dialog is an Instantiate copy of the registered prefab.
        Assert.Equal("FatalErrorDialog(Clone)", dialog.name);
    }

    [Fact]
    public void MissingUIPrefabThrows()
    {
        new ResourceLoader().LoadAndNewUI("Nope", _ => { });

        var error = Assert.Throws<Exception>(() => EngineHost.Run(0.1f));
        Assert.Equal("ui resource missing : Nope", error.Message);
    }

    private class CountedAsset : ILoadedAsset<Sprite>
    {
        /// <summary>
        /// Counts Release calls. Asset is null because only the release count is checked.
        /// </summary>
        public int Released;
        public Sprite Asset => null;
        public void Release() => Released++;
    }

    [Fact]
    public void AutoReleaseHandsTheAssetsBackWhenTheCopyIsDestroyed()
    {
        var asset = new CountedAsset();
        var copy = new GameObject("Copy");
        ResourceAutoRelease.Attach(copy, asset, null);
        EngineHost.Frame();
        Assert.Equal(0, asset.Released);

        Object.Destroy(copy);
        EngineHost.Frame();
        // Destroy takes effect on the next frame, and only then is the asset released, once.
        Assert.Equal(1, asset.Released);
    }

    [Fact]
    public void UnreachableAssetServerOpensTheFatalErrorDialogWhoseButtonRetries()
    {
        AssetPrefabs.Register();
        var addressables = new Addressables();
        var dialogs = new DialogBuilder(new ResourceLoader(addressables, null, new Database()));
        var handle = new AddressableLoadFailHandle(() => dialogs);
        var got = new List<LoadedAsset<Sprite>>();

        // bg/room is not registered yet, so this load fails and the handle opens the dialog
        // instead of calling back.
        addressables.LoadAsset<Sprite>("bg/room", r => handle.Handle(r, got.Add));
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("FatalErrorDialog(Clone)") != null));
        // The expected text is the quoted error key with the asset key appended directly.
        Assert.Contains("\"err-connect-to-asset-serverbg/room\"", EngineHost.ScreenText());
        Assert.Empty(got);

        Asset("Addressables/bg/room");
        Assert.True(EngineHost.Click("Confirm"));
        // Confirm repeats the load, which now finds bg/room, forwards it and closes the dialog.
        Assert.True(EngineHost.RunUntil(() => got.Count == 1));
        Assert.Equal("room", got[0].Asset.name);
        Assert.Null(EngineHost.Find("FatalErrorDialog(Clone)"));
    }

    [Fact]
    public void LoadedOrMissingAssetGoesStraightToTheCallback()
    {
        Asset("Addressables/bg/room");
        var addressables = new Addressables();
        // The dialog factory throws, so the test fails if either load below tries to open a
        // dialog.
        var handle = new AddressableLoadFailHandle(() => throw new InvalidOperationException("no dialog here"));
        var got = new List<LoadedAsset<Sprite>>();

        addressables.LoadAsset<Sprite>("bg/room", r => handle.Handle(r, got.Add));
        addressables.LoadAsset<Sprite>("bg/none", r => handle.Handle(r, got.Add));
        EngineHost.Run(0.1f);

        Assert.Equal("room", got[0].Asset.name);
        Assert.Null(got[1]);
    }

    [Fact]
    public void ServerInfoIsFoundOrMadeAndShowsServerChannelAndBundles()
    {
        var placed = AssetPrefabs.ServerInfo().GetComponent<TextGameServer>();
        Assert.Same(placed, TextGameServer.Instance);
        Object.DestroyImmediate(placed.gameObject);

        var made = TextGameServer.Instance;
        made.UpdateServer("asia-1", 2);
        Assert.Equal($"Server: asia-1 Channel : 2\nBundle: {Addressables.EntryPoint}\nExternal Bundle: {Addressables.ExternalEntryPoint}", TextOf("ServerInfo"));
        made.UpdateServer("asia-1", 3);
        Assert.Equal("", TextOf("ServerInfo"));
    }

    [Fact]
    public void AdsTimerIsSetUpOnceThenUpdatedAndEmptiesWhenItRunsOut()
    {
        var info = AssetPrefabs.ServerInfo().GetComponent<TextGameServer>();
        info.SetupTimer(1, 5, DateTime.Now.AddSeconds(64.5));
        // The expected texts put 64.5 s ahead, after a 2 s run, at 00:01:03, and 1.5 s ahead, with
        // no frame run, at 00:00:02.
        EngineHost.Run(2f);
        Assert.Equal("(1/5)", TextOf("AdsCount"));
        Assert.Equal("Test ads regen: 00:01:03", TextOf("AdsRegen"));

        info.SetupTimer(2, 5, DateTime.Now.AddSeconds(1.5));
        Assert.Equal("(2/5)", TextOf("AdsCount"));
        Assert.Equal("Test ads regen: 00:00:02", TextOf("AdsRegen"));
        // Setting the timer up again must not add a second OnTimeEmpty listener.
        Assert.Equal(1, EngineHost.Find("AdsRegen").GetComponent<CountdownTimerUI>().OnTimeEmpty.GetListenerCount());
        EngineHost.Run(2f);
        Assert.Equal("", TextOf("AdsRegen"));
    }
}
