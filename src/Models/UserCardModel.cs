/*
 * Card stored for a user's email. The number is a string so leading zeros are kept.
 */
namespace BOSSDashboard.Models
{
    public class UserCardModel
    {
        public int id { get; set; }
        public string email { get; set; }
        public string card_number { get; set; }
        /// <summary>
        /// Expiry month and year are separate ints.
        /// </summary>
        public int card_exp_month { get; set; }
        public int card_exp_year { get; set; }
    }
}
