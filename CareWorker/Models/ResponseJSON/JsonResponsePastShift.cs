namespace CareWorker.Models.ResponseJSON
{
    /// <summary>
    /// Reply about a past visit: its clients in list, its task results in appointmentList.
    /// </summary>
    public class JsonResponsePastShift
    {
        public string ResponseCode { get; set; }

        public PreviousShiftDetail[] list { get; set; }

        public ClockOutSignatureModel[] appointmentList { get; set; }
    }
}
