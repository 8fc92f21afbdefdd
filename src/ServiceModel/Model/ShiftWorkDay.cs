namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// One shift window of a business date; open and close are date-time text such as
    /// "2024-05-01 22:00:00".
    /// </summary>
    public class ShiftWorkDay
    {
        public int shiftid { get; set; }
        public string open { get; set; }
        public string close { get; set; }
    }
}
