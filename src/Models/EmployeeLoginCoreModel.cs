/*
 * Holds the shapes for listing employees and for two login forms. Model validation reads the
 * Required attributes, so a form that is missing the username, password or site fails with the
 * attached message before the action uses it.
 */
using System.ComponentModel.DataAnnotations;
namespace BOSSDashboard.Models
{
    /// <summary>
    /// Filter that selects employees by gas station code.
    /// </summary>
    public class GetEmployees
    {
        public string GasStationCode { get; set; }
    }
    /// <summary>
    /// Employee row. Its delete flag arrives as a string, not a bool.
    /// </summary>
    public class DataEmployee
    {
        public long id { get; set; }
        public string operatorid { get; set; }
        public string operatornumber { get; set; }
        public string name { get; set; }
        public string akses { get; set; }
        public string site { get; set; }
        public string isdelete { get; set; }
    }
    public class EmployeeLogin
    {
        [Required(ErrorMessage = "Username belum diisi !"), Display(Name = "Username")]
        public string employeeNumber { get; set; }

        /// <summary>
        /// DataType.Password makes the generated form field mask the input.
        /// </summary>
        [Required(ErrorMessage = "Password belum diisi !"), DataType(DataType.Password), Display(Name = "Password")]
        public string password { get; set; }

        [Required(ErrorMessage = "Site belum diisi !"), Display(Name = "Site")]
        public string terminalCode { get; set; }

        /// <summary>
        /// Not required, so it binds as false when the form omits it.
        /// </summary>
        public bool rememberMe { get; set; }
    }
    /// <summary>
    /// Same three required inputs as EmployeeLogin, under PascalCase names.
    /// </summary>
    public class LoginWebboss
    {
        [Required(ErrorMessage = "Username belum diisi !"), Display(Name = "Username")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Password belum diisi !"), DataType(DataType.Password), Display(Name = "Password")]
        public string Password { get; set; }

        [Required(ErrorMessage = "Site belum diisi !"), Display(Name = "Site")]
        public string Site { get; set; }


    }

}
