using System;

/// <summary>
/// Counts loads started together: each proxy stands for one load, and the action given to Wait runs
/// once, after every proxy has been called (at once when none was made).
/// </summary>
public class ParallelLoader
{
    int pending;

    Action onAllDone;

    public Action<T> NewCallbackProxy<T>(Action<T> callback)
    {
        pending++;
        bool answered = false;
        return result =>
        {
            callback?.Invoke(result);
            // A load that answers twice still counts once.
            if (answered)
            {
                return;
            }

            answered = true;
            pending--;
            Finish();
        };
    }

    public void Wait(Action onAllDone)
    {
        this.onAllDone = onAllDone;
        Finish();
    }

    void Finish()
    {
        if (pending > 0 || onAllDone == null)
        {
            return;
        }

        var done = onAllDone;
        onAllDone = null;
        done();
    }
}
