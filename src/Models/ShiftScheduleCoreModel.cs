/*
 * Holds schedule models. ShiftSchedule is one employee's slot on a business date and shift, with
 * leader, long-shift, attendance and attendant-mode flags. GetSchedules and GetShift both carry a
 * date and shift id, but only GetSchedules has the date-input display attributes. JadwalData gives
 * a schedule row a key, its leader name and its head count.
 */
using BOSSDashboard.ServiceModel;
using System;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    public class ShiftSchedule
    {
        public DateTime BizDate { get; set; }
        public int Id { get; set; }
        public int ShiftWorkDayId { get; set; }
        public string EmployeeNumber { get; set; }
        public bool IsShiftLeader { get; set; }
        public bool IsLongShift { get; set; }
        public bool IsAttend { get; set; }
        /// <summary>
        /// The access code is kept as a hash plus its salt, both as raw bytes.
        /// </summary>
        public byte[] AccessCodeHash { get; set; }
        public byte[] AccessCodeSalt { get; set; }
        public string TerminalCode { get; set; }
        public bool IsAttendantMode { get; set; }
        /// <summary>
        /// Nullable, so a slot with no absence record holds null.
        /// </summary>
        public AbsentInfo? AbsentInfo { get; set; }
        public string Reason { get; set; }
    }
    public class GetSchedules
    {
        [DataType(DataType.Date), Display(Name = "Tanggal")]
        public DateTime BizDate { get; set; }
        public int ShiftWorkDayId { get; set; }
    }
    public class GetShift
    {
        public DateTime BizDate { get; set; }
        public int ShiftWorkDayId { get; set; }
    }
    public class JadwalData
    {
        public int key { get; set; }
        public DateTime BizDate { get; set; }
        public int ShiftWorkDayId { get; set; }
        public string KepalaShift { get; set; }
        public int JumlahKaryawan { get; set; }
    }
}
