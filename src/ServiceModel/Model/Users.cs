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
        public int roleid { get; set; }
    }

    /// <summary>
    /// The fields that Users/Ubah edits, and the id of the user they belong to.
    /// </summary>
    public class UsersUpdate
    {
        public int id { get; set; }
        public string email { get; set; }
        public string site { get; set; }
        public string name { get; set; }
    }
}
