// Stands in for the maker's in-app update library (Dml.InAppUpdate): the store's update check, which
// has no store to ask here.
namespace Dml.InAppUpdate
{
    public class InAppUpdate
    {
    }
}
