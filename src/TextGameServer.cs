/*
 * A Text component that shows the server, channel and bundle entry points, plus an ad counter and
 * a regen countdown. Instance finds one in the scene or creates a "ServerInfo" object with this
 * component; RequireComponent also adds a Text there, but its serialized fields stay unset.
 * SetupTimer configures the countdown on its first call and only updates the time afterwards.
 */
using Dml.AddressableAssets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class TextGameServer : MonoBehaviour
{
    [SerializeField] private Text adsRegenText;
    [SerializeField] private Text adsCountText;

    [SerializeField] private CountdownTimerUI adsTimer;
    /// <summary>
    /// Guards the one-time setup so the OnTimeEmpty listener is added only once.
    /// </summary>
    private bool isAdsTimerSet = false;

    private static TextGameServer instance;
    public static TextGameServer Instance
    {
        get
        {
            if (instance == null)
            {
                //find in scene
                instance = FindObjectOfType<TextGameServer>();
                if (instance == null)
                {
                    //or create new one
                    var go = new GameObject("ServerInfo");
                    instance = go.AddComponent<TextGameServer>();
                }
            }
            return instance;
        }
    }

    public void SetupTimer(int adsCurrent, int adsMax, System.DateTime? time)
    {
        if (adsTimer != null)
        {
            if (isAdsTimerSet)
            {
                adsTimer.UpdateTimerUI(time);
            }
            else
            {
                adsTimer.SetupTimer(CountdownTimerUI.TimerType.Digital3, time, adsRegenText,"",  "Test ads regen:");
                adsTimer.OnTimeEmpty.AddListener(() =>
                {
                    // Empties the regen text when the countdown runs out.
                    adsRegenText.text = "";
                });
                isAdsTimerSet = true;
            }
        }

        if (adsCountText)
        {
            // e.g. 2 of 5 shows "(2/5)".
            adsCountText.text = $"({adsCurrent}/{adsMax})";
        }
    }

    public void SetActiveAdsTimer(bool active)
    {
        if (adsCountText != null)
        {
            adsCountText.gameObject.SetActive(active);
        }

        if (adsRegenText != null)
        {
            adsRegenText.gameObject.SetActive(active);
        }
    }


    public void UpdateServer(string server, int channel)
    {
        var text = gameObject.GetComponent<Text>();
        // Channel 3 hides all server info by emptying the text.
        if (channel == 3)
        {
            text.text = "";
        }
        else
        {
            StringBuilder sb = new StringBuilder();

            sb.Append($"Server: {server} Channel : {channel}");
            // The Addressables entry points are listed under the server line, each on its own
            // line.
            sb.Append("\nBundle: " + Addressables.EntryPoint);
            sb.Append("\nExternal Bundle: " + Addressables.ExternalEntryPoint);

            text.text = sb.ToString();
        }
    }
}
