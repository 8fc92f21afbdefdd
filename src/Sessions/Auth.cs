using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BOSSDashboard.Sessions
{
    /// <summary>
    /// Put this on actions that need a signed-in user; a missing or empty employeeNumber sends the
    /// request to login.
    /// </summary>
    public class Auth :ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.HttpContext.Session.GetString("employeeNumber") == null || filterContext.HttpContext.Session.GetString("employeeNumber") == "")
            {                
                // Setting Result short-circuits the pipeline, so the action never runs.
                filterContext.Result = new RedirectResult("~/Auth/LoginWebBoss");
                return;
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
