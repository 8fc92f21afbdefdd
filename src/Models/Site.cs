namespace BOSSDashboard.Models
{
    /// <summary>
    /// A site (fuel station) record; utc is its hour offset from UTC.
    /// </summary>
    public class Site
    {
        public int id { get; set; }
        public string site { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string phone { get; set; }
        public int utc { get; set; }
    }
}
