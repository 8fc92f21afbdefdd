/*
 * Plain pair of string Value and Text, with no logic.
 */
namespace BOSSDashboard.Models
{
    public class Combo
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
