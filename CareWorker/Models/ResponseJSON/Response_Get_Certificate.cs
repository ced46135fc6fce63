/*
 * Certification reply: each CG_GetCertificates entry holds a name, status, document URL and id. It
 * also nests an array of Cg_Cert_ApproveStatus entries that give approval per company.
 */
namespace CareWorker.Models.ResponseJSON
{
    public class JsonResponseGetCertification
    {
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }

        public CG_GetCertificates[] certificateList { get; set; }
    }

    public class CG_GetCertificates
    {
        public string Certification { get; set; }

        public string status { get; set; }

        public string documentUrl { get; set; }

        public string certificationID { get; set; }

        public Cg_Cert_ApproveStatus[] approveStatus { get; set; }
    }

    public class Cg_Cert_ApproveStatus
    {
        public string CaregiverUUID { get; set; }

        /// <summary>
        /// IsApprove is a string, not a bool, so compare its text or parse it before branching.
        /// </summary>
        public string IsApprove { get; set; }
        public string  CompanyName { get; set; }

    }
}
