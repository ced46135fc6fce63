/*
 * Lists the invitation requests that the signed-in caregiver has sent, and lets the caregiver
 * delete one of them. Each time the page appears, it posts the session token and caregiver UUID to
 * the sent-requests endpoint and binds the returned list. A delete button posts the same two
 * values plus a request id, then reloads the list. Both calls show the overlay, send a JSON body,
 * log the endpoint and status code through Segment_Analytics, and log any exception there too.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace CareWorker.Views.Home.Views_Home.CareCircle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pending_Invites : ContentPage
    {
        public Pending_Invites()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            // OnAppearing runs every time the page is shown, so the list is fetched again when the
            // user returns to it.
            Data.Segment_Analytics.Segment_Screen("Pending Invites");
            // Resetting the label clears any empty-list message left from the previous load.
            loadingLabel.Text = "Loading...";
            GetSentRequests();
        }
        async void GetSentRequests()
        {
            overlay.IsVisible = true;
            try {
                using (HttpClient client = new HttpClient())
                {
                    JObject jPayload = new JObject() {
                          { "jwtToken", Utils.Settings.SessionId },
                          { "caregiverUUID",Utils.Settings.EmployeUUID}
                    };
                    // The body looks like {"jwtToken": ..., "caregiverUUID": ...}, and the URL is
                    // the base URL joined directly to the endpoint path.
                    HttpResponseMessage apiResponse = await client.PostAsync(Data.Constants.baseUrl+Data.Constants.getCgSentRequests, new StringContent(jPayload.ToString(), Encoding.UTF8, "application/json"));
                    Data.Segment_Analytics.Segment_Webservice(Data.Constants.getCgSentRequests, apiResponse.StatusCode.ToString() ?? "", "");
                    if (apiResponse.IsSuccessStatusCode)
                    {
                        string content = await apiResponse.Content.ReadAsStringAsync();
                        Models.ResponseJSON.JsonResponse_GetSentRequests sentReqInfo = JsonConvert.DeserializeObject<Models.ResponseJSON.JsonResponse_GetSentRequests>(content);
                        // A missing dataList throws here, and the catch below then hides the
                        // overlay.
                        if (sentReqInfo.dataList.Length > 0)
                        {
                            // Results exist, so the list overlay replaces the loading overlay.
                            overlay_requests.IsVisible = true;
                            overlay.IsVisible = false;
                            // Select is lazy, so the flags are set when the list view enumerates
                            // the items. A blank or whitespace-only address such as "  " leaves
                            // isEmailVisible false.
                            sentRequests.ItemsSource = sentReqInfo.dataList.Select(x => {
                                x.isEmailVisible = string.IsNullOrWhiteSpace(x.RequestPersonEmailId) ? false : true;
                                x.isMobileVisible = string.IsNullOrWhiteSpace(x.RequestPersonMobileNo) ? false : true;
                                return x; });
                        }
                        else
                        {
                            // With no results the loading overlay stays up, but the spinner stops
                            // and the message replaces "Loading...".
                            sentRequests.ItemsSource = null;
                            indicator.IsRunning = false;
                            loadingLabel.Text = "You haven't sent any requests, please invite from connections tab.";
                        }
                    }
                    else if (apiResponse.StatusCode == System.Net.HttpStatusCode.NotFound || apiResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        // A 404 or 500 reply is shown like an empty list. Other failure codes
                        // hide the overlay.
                        var content = await apiResponse.Content.ReadAsStringAsync();
                        indicator.IsRunning = false;


                        loadingLabel.Text = "You haven't sent any requests, please invite from connections tab.";
                        sentRequests.ItemsSource = null;
                    }
                    else
                    {
                        overlay.IsVisible = false;
                    }
                }
            } catch (Exception ex) {
                // Network, HTTP and JSON errors all land here and are logged with the method and
                // page names.
                Data.Segment_Analytics.Segment_Exception(ex.Message,ex.StackTrace,"GetSentRequests()",this.GetType().Name);
                overlay.IsVisible = false;
            }
        }

        async void Delete_Clicked(System.Object sender, System.EventArgs e)
        {
            Data.Segment_Analytics.Segment_Track("Delete request clicked");
            overlay.IsVisible = true;
            try {
                // The request id travels in the tapped button's ClassId. A sender that is not a
                // Button throws InvalidCastException, which the catch below logs.
                var button = (Button)sender;
                string requestId = button.ClassId;
                using (HttpClient client = new HttpClient())
                {
                    JObject jPayload = new JObject() {
                          { "jwtToken", Utils.Settings.SessionId },
                          { "caregiverUUID",Utils.Settings.EmployeUUID},
                          { "requestId",requestId}
                    };
                    HttpResponseMessage apiResponse = await client.PostAsync(Data.Constants.baseUrl+Data.Constants.deleteCgSentRequests, new StringContent(jPayload.ToString(), Encoding.UTF8, "application/json"));
                    Data.Segment_Analytics.Segment_Webservice(Data.Constants.deleteCgSentRequests, apiResponse.StatusCode.ToString() ?? "", "");

                    // Only a success status shows a confirmation, and every other outcome goes
                    // straight on to the reload.
                    if (apiResponse.IsSuccessStatusCode)
                    {
                        await DisplayAlert("Message", "Request deleted successfully", "Ok");
                    }
                    else if (apiResponse.StatusCode == System.Net.HttpStatusCode.NotFound || apiResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        var content = await apiResponse.Content.ReadAsStringAsync();
                    }
                }
            } catch (Exception ex) {
                Data.Segment_Analytics.Segment_Exception(ex.Message,ex.StackTrace,"Delete_Clicked(object sender, System.EventArgs e)",this.GetType().Name);
            }
            // This runs after success, failure or exception. GetSentRequests shows the overlay
            // again and refetches, so a deleted request drops out of the list. That call is not
            // awaited, so this handler returns while the reload is still running.
            overlay.IsVisible = false;
            GetSentRequests();
        }
    }
}
