/// <summary>
/// A loaded asset and the handle that gives it back.
/// </summary>
public interface ILoadedAsset<T>
{
    T Asset { get; }

    void Release();
}
