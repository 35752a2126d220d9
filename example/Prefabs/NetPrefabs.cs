using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The connection's prefab: ISP/Prefabs/ConnectingDialog, the spinner Connecting shows.
/// </summary>
public static class NetPrefabs
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("ISP/Prefabs/ConnectingDialog", () =>
        {
            var dialog = new GameObject("ConnectingDialog");
            dialog.AddComponent<UIDialogBase>();
            var spinner = new GameObject("Spinner");
            spinner.transform.SetParent(dialog.transform, false);
            spinner.AddComponent<Image>();
            return dialog;
        });
    }
}
