/*
 * Holds a contact's given and family names, untyped email and phone lists, and an IsSelected flag.
 */
using System.Collections;
using System.Collections.Generic;

namespace CareWorker.Models.OtherModels
{
    public class ContactModel
    {
        public IList EmailId { get; set; }
        public IList PhoneNumbers { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }

        public bool IsSelected { get; set; }
    }
}
