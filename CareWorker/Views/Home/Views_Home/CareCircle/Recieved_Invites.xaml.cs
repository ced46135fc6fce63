using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Home.CareCircle
{
    /// <summary>
    /// The care-circle requests that other users sent to this caregiver.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Recieved_Invites : ContentPage
    {
        public Recieved_Invites()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Data.Segment_Analytics.Segment_Screen("Received Invites");
            GetReceivedRequests();
        }

        /// <summary>
        /// No loading overlay is used here; loadingLabel is set only after the response arrives.
        /// </summary>
        async void GetReceivedRequests()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    JObject jPayload = new JObject() {
                          { "jwtToken", Utils.Settings.SessionId },
                          { "caregiverUUID", Utils.Settings.EmployeUUID }
                    };
                    HttpResponseMessage apiResponse = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.getCgReceivedRequests, new StringContent(jPayload.ToString(), Encoding.UTF8, "application/json"));
                    Data.Segment_Analytics.Segment_Webservice(Data.Constants.getCgReceivedRequests, apiResponse.StatusCode.ToString(), "");
                    // A body that deserializes to null throws on dataList; the catch then leaves
                    // the list and label as they were.
                    var received = apiResponse.IsSuccessStatusCode
                        ? JsonConvert.DeserializeObject<Models.ResponseJSON.JsonResponse_GetReceivedRequests>(await apiResponse.Content.ReadAsStringAsync()).dataList
                        : null;
                    receivedRequests.ItemsSource = received;
                    // A failure status also sets received to null, so an error reads the same as
                    // having no requests.
                    loadingLabel.IsVisible = received == null || received.Length == 0;
                    loadingLabel.Text = "You haven't received any requests.";
                }
            }
            catch (Exception ex)
            {
                Data.Segment_Analytics.Segment_Exception(ex.Message, ex.StackTrace, "GetReceivedRequests()", this.GetType().Name);
            }
        }
    }
}
