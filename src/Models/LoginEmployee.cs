/*
 * Holds view and request models for login, shift schedules and employee lists. LoginEmployee
 * validates the same three login inputs as the other login forms. LoginData groups what a
 * successful login returns: the response object, the token and the menu list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BOSSDashboard.ServiceModel.Model;

namespace BOSSDashboard.Models
{
    public class Produk
    {
        public string ItemName { get; set; }
        public decimal Price { get; set; }
    }
    public class LoginEmployee
    {
        [Required(ErrorMessage = "Username belum diisi !"), Display(Name = "Username")]
        public string EmployeeNumber { get; set; }

        [Required(ErrorMessage = "Password belum diisi !"), DataType(DataType.Password), Display(Name = "Password")]
        public string Password { get; set; }

        [Required(ErrorMessage = "Site belum diisi !"), Display(Name = "Site")]
        public string Site { get; set; }
     
    }
    public class Role
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    /// <summary>
    /// Serialized by property name, so the spelling loginRespone is the key used on the wire.
    /// </summary>
    public class LoginData
    {
        public Loginresponse loginRespone { get; set; }
        public string token { get; set; }
        public List<Menu> menu { get; set; }
    }
    /// <summary>
    /// Summary of one shift on one date: its leader and its head count.
    /// </summary>
    public class Jadwal
    {
        public DateTime tanggal { get; set; }
        public int shift { get; set; }
        public string kepalashift { get; set; }
        public int totalkaryawan { get; set; }
    }

    /// <summary>
    /// Holds only the date used to filter schedules. DataType.Date makes the input show a date
    /// without a time.
    /// </summary>
    public class FilterJadwal
    {
        [DataType(DataType.Date), Display(Name = "Tanggal")]
        public DateTime tanggal { get; set; }
    }
    /// <summary>
    /// Input for creating a schedule for a date and shift number with a chosen leader id.
    /// </summary>
    public class AddJadwal
    {
        [DataType(DataType.Date), Display(Name = "Tanggal")]
        public DateTime tanggal { get; set; }
        public int shift { get; set; }
        public string LeaderID { get; set; }
    }
    public class EmployeeData
    {
        public string EmployeeNumber { get; set; }
        public string EmployeeName { get; set; }
        public string Posisi { get; set; }
    }
}
