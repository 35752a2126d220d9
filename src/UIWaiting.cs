using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen's progress: finished tasks out of all, or the percentage a function reports
/// each frame, and the state message.
/// </summary>
public class UIWaiting : MonoBehaviour
{
    [SerializeField] private Text progressText;
    [SerializeField] private Text stateText;

    private Func<float> progress;

    public void UpdateProgression(int done, int total)
    {
        progressText.text = done + "/" + total;
    }

    public void UpdateLoadingStateMessage(string message)
    {
        stateText.text = message;
    }

    public void Setup(Func<float> progress)
    {
        this.progress = progress;
    }

    private void Update()
    {
        if (progress != null)
        {
            progressText.text = Mathf.RoundToInt(progress() * 100f) + "%";
        }
    }
}
