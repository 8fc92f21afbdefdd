namespace BOSSDashboard.ServiceModel.Response
{
    /// <summary>
    /// When the site last sent its data, as date-time text.
    /// </summary>
    public class SiteDataInfo
    {
        public string site { get; set; }
        public string lastsync { get; set; }
    }
}
