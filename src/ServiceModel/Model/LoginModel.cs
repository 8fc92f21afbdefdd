using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// The employee returned by both sign-in routes; AuthController copies these fields into the session.
    /// </summary>
    public class Loginresponse
    {
        public long employeeId { get; set; }
        public string employeeNumber { get; set; }
        public string name { get; set; }
        public int roleid { get; set; }
        public string rolename { get; set; }
        public string gasStationCode { get; set; }
        public string gasStationName { get; set; }
        public string gasStationAddress { get; set; }
        public int utc { get; set; }
        public string companycode { get; set; }
    }

    /// <summary>
    /// One menu entry of the signed-in role; url is relative to the site root, e.g. "Home/dashboard".
    /// </summary>
    public class Menu
    {
        public int id { get; set; }
        public int roleid { get; set; }
        public string name { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// Body of API Employee/Password.
    /// </summary>
    public class ChangePassword
    {
        public string employeeNumber { get; set; }
        [Required(ErrorMessage = "Password lama belum diisi !"), DataType(DataType.Password), Display(Name = "Password Lama")]
        public string oldPassword { get; set; }
        [Required(ErrorMessage = "Password baru belum diisi !"), DataType(DataType.Password), Display(Name = "Password Baru")]
        public string newPassword { get; set; }
    }

    public class UpdatePasswordWebboss
    {
    }
}
