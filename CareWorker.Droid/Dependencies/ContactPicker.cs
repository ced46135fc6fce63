/*
 * Reads each contact's name, phone numbers and e-mail addresses from the contacts provider, first
 * asking for the read permission if it isn't held. The request runs through a fragment with no
 * view, whose TaskCompletionSource turns the system callback into an awaitable bool. The read
 * walks the flat Data table once and folds its rows into one model per contact id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using CareWorker.Interfaces;
using CareWorker.Models.OtherModels;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// The device's contacts, read from the contacts provider after the user allows
    /// READ_CONTACTS. Phone numbers and e-mail addresses are strings.
    /// </summary>
    public class ContactPicker : ISelectContacts
    {
        public async Task<List<ContactModel>> GetMobileContacts()
        {
            var activity = (FragmentActivity)MainActivity.ActivityContext;
            // The request happens only when the permission is missing; a refusal gives an empty
            // list, not an exception.
            if (ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.ReadContacts) != Permission.Granted
                && !await PermissionFragment.Request(activity, Android.Manifest.Permission.ReadContacts))
            {
                return new List<ContactModel>();
            }
            return Read(activity.ContentResolver);
        }

        static List<ContactModel> Read(ContentResolver resolver)
        {
            var contacts = new List<ContactModel>();
            var byId = new Dictionary<long, ContactModel>();
            // Each Data row holds one item for one contact, so a contact with a name, two numbers
            // and an e-mail comes back as four rows that share a ContactId.
            using (var cursor = resolver.Query(ContactsContract.Data.ContentUri, null, null, null, null))
            {
                int idColumn = cursor.GetColumnIndex(ContactsContract.Data.InterfaceConsts.ContactId);
                int typeColumn = cursor.GetColumnIndex(ContactsContract.Data.InterfaceConsts.Mimetype);
                int data1 = cursor.GetColumnIndex(ContactsContract.Data.InterfaceConsts.Data1);
                int data2 = cursor.GetColumnIndex(ContactsContract.Data.InterfaceConsts.Data2);
                int data3 = cursor.GetColumnIndex(ContactsContract.Data.InterfaceConsts.Data3);
                while (cursor.MoveToNext())
                {
                    long id = cursor.GetLong(idColumn);
                    // The dictionary finds the model for rows already seen, and the list keeps
                    // contacts in the order their first row appears.
                    if (!byId.TryGetValue(id, out var contact))
                    {
                        // Because of these empty defaults, a contact with no name row, or with
                        // only rows of other kinds, still shows up with blank names and empty
                        // lists.
                        contact = new ContactModel { PhoneNumbers = new ArrayList(), EmailId = new ArrayList(), GivenName = "", FamilyName = "" };
                        byId[id] = contact;
                        contacts.Add(contact);
                    }
                    // Rows of any other MIME type are skipped. For names, DATA2 and DATA3 hold the
                    // given and family names; for phones and e-mails, DATA1 holds the number or
                    // address.
                    switch (cursor.GetString(typeColumn))
                    {
                        case ContactsContract.CommonDataKinds.StructuredName.ContentItemType:
                            contact.GivenName = cursor.GetString(data2) ?? "";
                            contact.FamilyName = cursor.GetString(data3) ?? "";
                            break;
                        case ContactsContract.CommonDataKinds.Phone.ContentItemType:
                            contact.PhoneNumbers.Add(cursor.GetString(data1));
                            break;
                        case ContactsContract.CommonDataKinds.Email.ContentItemType:
                            contact.EmailId.Add(cursor.GetString(data1));
                            break;
                    }
                }
            }
            return contacts;
        }

        /// <summary>Asks for a permission and hears the answer (through the activity's permission result).</summary>
        class PermissionFragment : Fragment
        {
            const int RequestContacts = 1;
            readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>();

            public static Task<bool> Request(FragmentActivity activity, string permission)
            {
                var fragment = new PermissionFragment();
                // CommitNow attaches the fragment at once, because a fragment must be attached
                // before it can call RequestPermissions.
                activity.SupportFragmentManager.BeginTransaction().Add(fragment, "contacts-permission").CommitNow();
                fragment.RequestPermissions(new[] { permission }, RequestContacts);
                return fragment.answer.Task;
            }

            public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
            {
                Activity.SupportFragmentManager.BeginTransaction().Remove(this).CommitNow();
                // A dialog that is interrupted returns empty results, which count as a refusal;
                // TrySetResult ignores any later answer.
                answer.TrySetResult(grantResults.Length == 1 && grantResults[0] == Permission.Granted);
            }
        }
    }
}
