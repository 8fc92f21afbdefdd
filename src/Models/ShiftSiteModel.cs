/*
 * Shift definitions per site and day. ShiftSite holds the opening and closing hours as TimeSpan
 * values. ShiftData carries the same hours as strings and has no day name, so converting between
 * the two requires parsing or formatting those hours.
 */
using System;

namespace BOSSDashboard.Models
{
    public class ShiftSite
    {
        public int shiftid { get; set; }
        public string shiftname { get; set; }
        public TimeSpan openhour { get; set; }
        public TimeSpan closehour { get; set; }
        public int nextshiftnumber { get; set; }
        public bool iscrossday { get; set; }
        public string site { get; set; }
        public int daynumber { get; set; }
        public string dayname { get; set; }
        public int id { get; set; }
    }

    public class ShiftData
    {
        public int shiftid { get; set; }
        public string shiftname { get; set; }
        public string openhour { get; set; }
        public string closehour { get; set; }
        public int nextshiftnumber { get; set; }
        public bool iscrossday { get; set; }
        public string site { get; set; }
        public int daynumber { get; set; }
        public int id { get; set; }
    }
}
