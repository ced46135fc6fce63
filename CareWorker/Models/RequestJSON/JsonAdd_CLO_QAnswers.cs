/*
 * Carries the token, the client, appointment and caregiver identifiers, and an array of
 * observation question items from the response models.
 */
namespace CareWorker.Models.RequestJSON
{
   public class JsonAdd_CLO_QAnswers
    {
        public string jwtToken { get; set; }
        public string careClientUUID { get; set; }
        public string appointmentId { get; set; }
        public string caregiverUUID { get; set; }
        public ResponseJSON.Json_CLO_QModel[] careClientObservationQuestionList { get; set; }
    }
}
