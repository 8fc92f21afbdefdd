using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BOSSDashboard.Sessions
{
    /// <summary>
    /// Put this on actions that need a signed-in user; a missing or empty employeeNumber sends the
    /// request to login, and with Menu set so does a session without the menu ("AksesMenu"),
    /// which a controller's constructor cannot redirect.
    /// </summary>
    public class Auth :ActionFilterAttribute
    {
        public bool Menu { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.HttpContext.Session.GetString("employeeNumber") == null || filterContext.HttpContext.Session.GetString("employeeNumber") == ""
                || Menu && filterContext.HttpContext.Session.GetString("AksesMenu") == null)
            {                
                // Setting Result short-circuits the pipeline, so the action never runs.
                filterContext.Result = new RedirectResult("~/Auth/LoginWebBoss");
                return;
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
