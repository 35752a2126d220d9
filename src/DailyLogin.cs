using System;

/// <summary>The player's daily login record, kept by the game state and handed to the views that show it.</summary>
public class DailyLogin
{
    private Action<int> onLoginSuccess;

    /// <summary>
    /// callback gets the index (from 0) of the day just logged in.
    /// </summary>
    public void SubscribeOnLoginSuccess(Action<int> callback)
    {
        onLoginSuccess += callback;
    }

    public void UnsubscribeOnLoginSuccess(Action<int> callback)
    {
        onLoginSuccess -= callback;
    }

    /// <summary>
    /// The server accepted the login of day index (from 0).
    /// </summary>
    public void LoginSuccess(int index)
    {
        onLoginSuccess?.Invoke(index);
    }
}
