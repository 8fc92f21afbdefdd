using System;

namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// Calibration (terra) status of a site: status 1 while calibration runs, 0 otherwise.
    /// </summary>
    public class Terra
    {
        public int id { get; set; }
        public string site { get; set; }
        public int status { get; set; }
        public string notes { get; set; }
        public string updateby { get; set; }
        public DateTime lastupdate { get; set; }
    }
}
