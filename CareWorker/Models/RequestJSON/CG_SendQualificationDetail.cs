/*
 * Carries a token, a uuid and an array of certificate records reused from the response models.
 */
using CareWorker.Models.ResponseJSON;

namespace CareWorker.Models.RequestJSON
{
    class CG_SendQualificationDetail
    {
        public string jwtToken { get; set; }

        public string uuid { get; set; }
        public CG_GetCertificates[] certifications { get; set; }


    }
}
