/// <summary>
/// Holds one shared ResourceLoader that only subclasses can assign.
/// </summary>
public class ResourceLoaderHelper
{
    protected ResourceLoaderHelper()
    {}

    public static ResourceLoader ResourceLoader { get; protected set; }
}
