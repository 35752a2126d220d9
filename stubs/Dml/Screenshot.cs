// Stands in for the maker's screenshot and capture-effect libraries (Dml.Screenshot, Dml.CaptureEffect):
// the capture is the screen's text, written to a file; the effect is logged.
using System;
using System.IO;
using UnityEngine;

namespace Dml
{
    public static class Screenshot
    {
        /// <summary>Saves the screen to "fileName.txt" in the app's data folder; answers ("ok", path).</summary>
        public static void Capture(string fileName, Action<string, string> callback)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName + ".txt");
            File.WriteAllText(path, EngineHost.ScreenText());
            callback?.Invoke("ok", path);
        }
    }

    public static class CaptureEffect
    {
        public static void Play() => Debug.Log("CaptureEffect: flash");
    }
}
