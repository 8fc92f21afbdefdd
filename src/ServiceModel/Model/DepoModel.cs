namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// A fuel depot that supplies the site.
    /// </summary>
    public class DepoModel
    {
        public int id { get; set; }
        public string site { get; set; }
        public string depocode { get; set; }
        public string deponame { get; set; }
        public string address { get; set; }
    }
}
