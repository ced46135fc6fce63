/*
 * Lets the signed-in caregiver invite care providers, either by picking someone from a list
 * fetched from the server or by typing a name and contact details into a form. The constructor
 * loads the list, and Invite_Clicked and Cancel_Clicked switch between the list overlay and the
 * form overlay. Both invite paths post JSON carrying Settings.SessionId and Settings.EmployeUUID
 * to the same sendCgRequest endpoint. The shared overlay element serves as a busy indicator around
 * every request. Each response status goes to Segment_Webservice and each caught exception to
 * Segment_Exception.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CareWorker.Utils;
using CareWorker.Models.ResponseJSON;
using CareWorker.Data;

namespace CareWorker.Views.Home.Views_Home.CareCircle
{
    public partial class Invite_Form : ContentPage
    {
        string choice = "";
        public Invite_Form()
        {
            InitializeComponent();
            CareWorker.Data.Segment_Analytics.Segment_Screen("Invite Form");
            // Called without await, so the constructor returns and the page can appear before the
            // list arrives.
            GetGardaLorList();
        }

        /// <summary>
        /// Checks the form fields in order and focuses the first one that fails, then posts the
        /// typed details as a manual invitation.
        /// </summary>
        private async void SendInvite_Clicked(object sender, EventArgs e)
        {
            CareWorker.Data.Segment_Analytics.Segment_Track("Save button on invite careproviders");
            try
            {
                if (string.IsNullOrWhiteSpace(entry_firstName.Text))
                {
                    entry_firstName.Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(entry_lastName.Text))
                {
                    entry_lastName.Focus();
                    return;
                }

                // Either a mobile number or an email is enough. When both are blank, the email
                // field gets focus.
                if (string.IsNullOrWhiteSpace(entry_mobile.Text) && string.IsNullOrWhiteSpace(entry_email.Text))
                {
                    if (string.IsNullOrWhiteSpace(entry_email.Text))
                    {
                        entry_email.Focus();
                        return;
                    }
                    else
                    {
                        entry_mobile.Focus();
                        return;
                    }
                }
                // The country code is required even when only an email is given.
                if (string.IsNullOrWhiteSpace(entry_countryCode.Text)) {
                    entry_countryCode.Focus();
                    return;
                }
                // Rejects only when the mobile is short and the country code is short. For
                // example, mobile "12345678" (8 chars) with code "1" is rejected, but the same
                // mobile with "+1" passes. An empty mobile counts as length 0 here.
                if ((entry_mobile.Text ?? "").Length <= 9 && entry_countryCode.Text.Length < 2) {
                    entry_mobile.Focus();
                    return;
                }
                // The overlay is hidden again after the using block finishes without an
                // exception. If the post throws, the catch block hides the overlay.
                overlay.IsVisible = true;
                using (var cl = new HttpClient())
                {
                    var jsonString = new JObject();

                    // The request carries the session token and caregiver UUID alongside the typed
                    // fields. Blank mobile or email values are sent as they are.
                    jsonString.Add("jwtToken", Settings.SessionId);
                    jsonString.Add("caregiverUUID", Settings.EmployeUUID);
                    jsonString.Add("requestPersonEmailId", entry_email.Text);
                    jsonString.Add("requestPersonMobileNo", entry_mobile.Text);
                    jsonString.Add("requestPersonFirstName", entry_firstName.Text);
                    jsonString.Add("requestPersonLastName", entry_lastName.Text);
                    jsonString.Add("countryCode", entry_countryCode.Text);
                    var response = await cl.PostAsync(Constants.baseUrl + Constants.sendCgRequest, new StringContent(jsonString.ToString(), Encoding.UTF8, "application/json"));
                    // Reports the endpoint and HTTP status name for every response, whether it
                    // succeeded or not.
                    Segment_Analytics.Segment_Webservice(Constants.sendCgRequest, response.StatusCode.ToString() ?? "", "");
                    if (response.IsSuccessStatusCode)
                    {
                        // The alert is awaited, so the fields are cleared only after the user
                        // dismisses it.
                        await DisplayAlert("Message", "An invitation has been send to " + entry_firstName.Text + " " + entry_lastName.Text + "through email/sms. Meanwhile you can see status of your invitation in pending requests.", "Ok");
                        entry_firstName.Text = "";
                        entry_lastName.Text = "";
                        // The mobile field is cleared here, while the country code field
                        // keeps whatever was typed.
                        entry_mobile.Text = "";
                        entry_email.Text = "";
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound || response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        // The body is read and discarded, so a 404 or 500 shows the user no
                        // message. Any other failure status also falls through silently.
                        await response.Content.ReadAsStringAsync();
                    }
                }
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                Segment_Analytics.Segment_Exception(ex.Message, ex.StackTrace, "SendInvite_Clicked(object sender, System.EventArgs e)", "Invite_CareProviders");
            }
        }

        /// <summary>
        /// Fetches invitable users for the current caregiver and binds them to the caregivers list.
        /// The list overlay is shown only when dataList is non-empty, so an empty result leaves
        /// that overlay's visibility unchanged.
        /// </summary>
        async Task GetGardaLorList()
        {
            overlay.IsVisible = true;
            try
            {
                using (var cl = new HttpClient())
                {

                    var jsonString = new JObject();
                    jsonString.Add("jwtToken", Settings.SessionId);
                    jsonString.Add("caregiverUUID", Settings.EmployeUUID);
                    var response = await cl.PostAsync(Constants.baseUrl + Constants.getGardaLorUsers, new StringContent(jsonString.ToString(), Encoding.UTF8, "application/json"));
                    Segment_Analytics.Segment_Webservice(Constants.getGardaLorUsers, response.StatusCode.ToString() ?? "", "");
                    if (response.IsSuccessStatusCode)
                    {

                        JsonResponse_GetGardaLorUsers result = JsonConvert.DeserializeObject<JsonResponse_GetGardaLorUsers>(await response.Content.ReadAsStringAsync());
                        if (result.dataList.Length > 0)
                        {
                            overlay_caregivers.IsVisible = true;
                            caregivers.ItemsSource = result.dataList;
                        }
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound || response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        await response.Content.ReadAsStringAsync();
                        // On 404 or 500 the page tells the user no caregiver is nearby. Other
                        // failure statuses show nothing.
                        await DisplayAlert("Message", "No caregiver is available in your area", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the label "GetCaregiversList()", and the overlay below
                // is still hidden afterwards.
                CareWorker.Data.Segment_Analytics.Segment_Exception(ex.Message, ex.StackTrace, "GetCaregiversList()", "Invite_CareProviders");
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Sends an invitation for one list entry. The tapped button's ClassId supplies the
        /// careClientUUID, so each row's button must carry that id.
        /// </summary>
        private async void Add_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;

            try
            {
                using (var cl = new HttpClient())
                {
                    var jsonString = new JObject();
                    jsonString.Add("jwtToken", Settings.SessionId);
                    jsonString.Add("caregiverUUID", Settings.EmployeUUID);
                    // "appuser" marks this as an invitation to an existing user, unlike the form
                    // path, which sends names and contact details instead.
                    jsonString.Add("requestType", "appuser");
                    jsonString.Add("careClientUUID", ((Button)sender).ClassId);
                    var response = await cl.PostAsync(Constants.baseUrl + Constants.sendCgRequest, new StringContent(jsonString.ToString(), Encoding.UTF8, "application/json"));
                    Segment_Analytics.Segment_Webservice(Constants.sendCgRequest, response.StatusCode.ToString() ?? "", "");
                    if (response.IsSuccessStatusCode)
                    {
                        await DisplayAlert("Message", "An invitation has been send through email/sms. Meanwhile you can see status of your invitation in sent requests.", "Ok");
                        // Reloads the list after the alert is dismissed so it reflects the new
                        // request. The call is not awaited.
                        GetGardaLorList();
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound || response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        var dataString = response.StatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                CareWorker.Data.Segment_Analytics.Segment_Exception(ex.Message, ex.StackTrace, "Add_Clicked", "Invite_CareProviders");
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Hides the list and busy overlays and shows the manual invitation form.
        /// </summary>
        private void Invite_Clicked(object sender, EventArgs e)
        {
            CareWorker.Data.Segment_Analytics.Segment_Track("Invite button from invite form clicked");
            overlay_caregivers.IsVisible = false;
            overlay.IsVisible = false;
            overlay_invite.IsVisible = true;
        }

        /// <summary>
        /// Returns from the form to the list view and fetches the list again, so entries reflect
        /// any invitations sent meanwhile.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            CareWorker.Data.Segment_Analytics.Segment_Track("Cancel button from invite form clicked");
            overlay_caregivers.IsVisible = true;
            overlay.IsVisible = false;
            overlay_invite.IsVisible = false;
            GetGardaLorList();
        }
    }
}
