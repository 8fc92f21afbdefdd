namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// A web user of a site.
    /// </summary>
    public class Users
    {
        public int id { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string password { get; set; }
        public string site { get; set; }
    }

    /// <summary>
    /// The fields that Users/Ubah edits.
    /// </summary>
    public class UsersUpdate
    {
        public string email { get; set; }
        public string site { get; set; }
        public string name { get; set; }
    }
}
