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
            dialog.Child<Image>("Spinner");
            return dialog;
        });
    }
}
