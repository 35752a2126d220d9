using UnityEngine;

/// <summary>
/// A behaviour told by every WindowTracker when its window opens and closes.
/// </summary>
public interface IWindowTrackerReceiver
{
    void OnWindowOpen(string name, GameObject go);
    void OnWindowClose(string name, GameObject go);
}
