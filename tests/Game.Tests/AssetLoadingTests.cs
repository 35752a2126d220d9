using System;
using System.Collections.Generic;
using Dml.AddressableAssets;
using Resource;
using UnityEngine;
using Xunit;

public class AssetLoadingTests : EngineTest
{
    /// <summary>Starts a load and runs frames until its callback has run; returns what it got.</summary>
    private static T Wait<T>(Action<Action<T>> load)
    {
        T got = default;
        bool done = false;
        load(x => { got = x; done = true; });
        Assert.True(EngineHost.RunUntil(() => done));
        return got;
    }

    private static RemoteAssetsLoader NewRemoteLoader()
    {
        var addressables = new Addressables();
        var external = new AddressableExHelper(addressables, "story");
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
        loader.LoadBG("room", s => cached = s);

        Assert.Equal("room", bg.name);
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
        loader.LoadSound("door", a => second = a);
        Assert.True(EngineHost.RunUntil(() => first != null && second != null));

        Assert.Same(first, second);
        // One load holds one handle: releasing it unloads the clip.
        loader.Dispose();
        Assert.True(first == null);
    }

    [Fact]
    public void MissingRemoteAssetsFallBackInTheirTypesOrder()
    {
        Asset("External/story/placeholder");
        Asset("Addressables/sound/rain");
        Asset("Addressables/sound/default");
        Asset("Addressables/bg/hall");
        Asset("Addressables/bg/default");
        Asset("Addressables/character/default-default");
        var loader = NewRemoteLoader();

        Assert.Equal("rain", Wait<AudioClip>(cb => loader.LoadSound("rain", cb)).name);
        Assert.Equal("default", Wait<AudioClip>(cb => loader.LoadSound("wind", cb)).name);
        Assert.Equal("default", Wait<Sprite>(cb => loader.LoadBG("hall", cb)).name);
        Assert.Equal("default-default", Wait<Sprite>(cb => loader.LoadCharacterSprite("ann-smile", cb)).name);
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
        var error = Assert.Throws<Exception>(() => external.LoadAsset<Sprite>("bg/room", _ => { }));
        Assert.Equal("external addressables not ready", error.Message);

        Asset("External/story/bg/room");
        retry();
        EngineHost.Frame();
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
        Assert.Contains("Warning: resource banner/sale(Sprite) not found", EngineHost.Logs);
    }

    [Fact]
    public void ResourceLoaderThrowsWhenTheAssetHasNoDefaultLeft()
    {
        var loader = new ResourceLoader(new Addressables(), null, new Database());
        Asset("Addressables/placeholder");

        loader.LoadShop("gem", _ => { });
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

        Assert.Equal("default_continue", thumbnail.name);
        Assert.Equal("theme", bgm.name);
    }
}
