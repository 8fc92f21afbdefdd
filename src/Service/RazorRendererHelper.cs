using BOSSDashboard.Interface;

namespace BOSSDashboard.Service
{
    public partial class RazorRendererHelper: IRazorRendererHelper
    {
    }
}
