namespace BOSSDashboard.Models
{
    /// <summary>
    /// A dongle as it is edited or deleted: its Id plus the fields of DongleModelPost.
    /// </summary>
    public partial class DongleModelPut : DongleModelPost
    {
        public int? Id { get; set; }
    }
}
