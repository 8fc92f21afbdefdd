/*
 * A class with no members, so its instances carry no data.
 */
namespace BOSSDashboard.ServiceModel
{
    public class AbsentInfo
    {
    }
}
