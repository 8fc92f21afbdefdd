/*
 * Declares IRazorRendererHelper, an interface with no members to implement.
 */
namespace BOSSDashboard.Interface
{
    public interface IRazorRendererHelper
    {
    }
}
