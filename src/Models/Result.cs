namespace BOSSDashboard.Models
{
    /// <summary>
    /// The result part of an Odoo sign-in reply.
    /// </summary>
    public class Result
    {
        public string session_id { get; set; }
    }
}
