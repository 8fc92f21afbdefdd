/*
 * Carries the request id for the error page, which shows it only when it is non-empty.
 */
namespace BOSSDashboard.Models
{
    public class ErrorViewModel
    {
        public string RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
