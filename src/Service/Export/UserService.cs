/*
 * Defines UserService, an empty class implementing the member-less IUserService.
 */
using BOSSDashboard.Service.Export.Interface;

namespace BOSSDashboard.Service.Export
{
    public class UserService : IUserService
    {
    }
}
