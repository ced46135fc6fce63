namespace CareWorker.LocalDB.Tables
{
    /// <summary>
    /// A yes/no care-task question of an appointment, stored for offline work when the shift is
    /// downloaded.
    /// </summary>
    public class YesNoTask
    {
        public string Id { get; set; }
        public string AppointmentId { get; set; }
        public string QueId { get; set; }
        public string SubCategory { get; set; }
        public string Type { get; set; }
        public string SubCatId { get; set; }
        public string Questions { get; set; }
        public string Prn { get; set; }
    }
}
