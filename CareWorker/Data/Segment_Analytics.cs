using CareWorker.Utils;
using Segment;
using Segment.Model;

namespace CareWorker.Data
{
    /// <summary>
    /// Shorthands for the analytics calls of the pages, all recorded under the signed-in
    /// caregiver's id.
    /// </summary>
    public static class Segment_Analytics
    {
        /// <summary>
        /// Records a screen view under the stored caregiver id, the same id the three methods below
        /// use.
        /// </summary>
        public static void Segment_Screen(string screen)
        {
            Analytics.Client.Screen(Settings.EmployeUUID, screen);
        }

        public static void Segment_Track(string eventName)
        {
            Analytics.Client.Track(Settings.EmployeUUID, eventName);
        }

        public static void Segment_Exception(string message, string stackTrace, string function, string className)
        {
            // These property keys end with a space, and analytics queries must use them exactly as
            // written, space included.
            Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties().Add("Exception ", stackTrace).Add("Exception Message ", message).Add("Exception Function ", function).Add("Exception Class ", className));
        }

        public static void Segment_Webservice(string webService, string status, string message)
        {
            // Only "Web Service " has a trailing space. The two response keys have none.
            Analytics.Client.Track(Settings.EmployeUUID, "Response of WS", new Properties().Add("Web Service ", webService).Add("Response Code", status).Add("Response Message", message));
        }
    }
}
