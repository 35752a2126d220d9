/*
 * Routes an asset load result: a loaded asset goes to the callback, a failure without a retry
 * action reaches the callback as null, and a failure that has a retry opens a fatal error dialog
 * instead.
 */
using System;
using Dml.AddressableAssets;

public class AddressableLoadFailHandle
{
    private readonly Func<DialogBuilder> getDialogBuilder;

    public AddressableLoadFailHandle(Func<DialogBuilder> getDialogBuilder)
    {
        this.getDialogBuilder = getDialogBuilder;
    }

    public void Handle<T>(LoadedAsset<T> result, Action<LoadedAsset<T>> callback)
    {
        if (result.Asset == null)
        {
            if (result.Retry == null)
            {
                callback.Invoke(null);
            }
            else
            {
                getDialogBuilder().NewFatalErrorDialog("err-connect-to-asset-server" + result.Key, result.Retry);
            }
        }
        else
        {
            callback.Invoke(result);
        }
    }
}
