namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// A tanker truck that delivers to the site.
    /// </summary>
    public class TankerModel
    {
        public int id { get; set; }
        public string site { get; set; }
        public string platnumber { get; set; }
        public string drivername { get; set; }
        public double capacity { get; set; }
    }
}
