using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test class that derives from this gets a new empty world and its own asset folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string AssetDir;

    protected EngineTest()
    {
        EngineHost.Reset();
        AssetDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(AssetDir);
        EngineHost.AssetFolder = AssetDir;
    }

    /// <summary>Writes a blank placeholder asset file at key (under the folder), with the given text.</summary>
    protected void Asset(string key, string text = "")
    {
        string path = Path.Combine(AssetDir, key + (Path.HasExtension(key) ? "" : ".txt"));
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>The text the object at path shows, from its Text or its TMP text.</summary>
    protected static string TextOf(string path)
    {
        GameObject go = EngineHost.Find(path);
        Text text = go.GetComponent<Text>();
        return text != null ? text.text : go.GetComponent<TMP_Text>().text;
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(AssetDir, true); } catch (IOException) { }
    }
}
