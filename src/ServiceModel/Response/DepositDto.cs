using BOSSDashboard.Models;

namespace BOSSDashboard.ServiceModel.Response
{
    public class DepositDto
    {
        /// <summary>
        /// One deposit of an operator, as the deposit routes list them.
        /// </summary>
        public class deposit : depositlist
        {
        }

        /// <summary>
        /// An operator's sales in a shift against the limit that calls for a deposit.
        /// </summary>
        public class LimitasiData
        {
            public string operatornumber { get; set; }
            public string operatorname { get; set; }
            public int limit { get; set; }
            public int amount { get; set; }
            public int deposit { get; set; }
            public double persentase { get; set; }
        }

        /// <summary>
        /// An operator's money to deposit in a shift, what was deposited and the difference.
        /// </summary>
        public class lessdepositdebt
        {
            public int id { get; set; }
            public string site { get; set; }
            public string bizdate { get; set; }
            public int shiftworkday { get; set; }
            public string operatornumber { get; set; }
            public string operatorname { get; set; }
            public int amount { get; set; }
            public int deposit { get; set; }
            public int difference { get; set; }
        }
    }
}
