/*
 * A tank at a site, with its capacity, product number, probe address and hoses as a string.
 */
namespace BOSSDashboard.Models
{
    public class TankData
    {
        public int tanknumber { get; set; }
        public string name { get; set; }
        public float capacity { get; set; }
        public int productnumber { get; set; }
        public string probaddress { get; set; }
        public string hoses { get; set; }
        public string site { get; set; }
    }
}
