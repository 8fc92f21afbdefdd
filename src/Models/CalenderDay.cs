/*
 * Plain data holder pairing an integer id and a day number with a day name.
 */
namespace BOSSDashboard.Models
{
    public class CalenderDay
    {
        public int id { get; set; }
        public int daynumber { get; set; }      
        public string dayname { get; set; }
    }
}
