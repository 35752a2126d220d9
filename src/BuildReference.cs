/*
 * Writes the app version into the attached Text when the object starts.
 */
using UnityEngine;
using UnityEngine.UI; 

[RequireComponent(typeof(Text))]
public class BuildReference : MonoBehaviour
{
    private void Start()
    {
        Text buildDisplay = GetComponent<Text>();

        if (buildDisplay == null) return;

        // An unset key reads as 0, so the server number and build reference are shown. A value of
        // 3 or more shows only the version.
        bool versionByServer = PlayerPrefs.GetInt("SERVER_SELECT") > 2;

        if (!versionByServer)
        {
            int qaServer = PlayerPrefs.GetInt("SERVER_SELECT");

            buildDisplay.text = $"server = {qaServer}\n{Application.version} ({BuildInfo.BuildReference})";
        }
        else
        {
            buildDisplay.text = Application.version;
        }

    }
}
