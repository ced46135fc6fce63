/*
 * Shows one inbox message: the constructor fills the labels from the message it is given, logs a
 * Segment screen view, then starts a form-encoded POST for the message's details. Each attachment
 * URL in the reply becomes a label that stores its target in StyleId. One shared
 * TapGestureRecognizer sends taps on any of these labels to Url_Tapped, which opens the URL with
 * the device. Handle_Clicked pushes a Compose page addressed to the same company. Most exceptions
 * are sent to Segment as "Exception" track events, but failures while building the attachment
 * labels show an alert instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using CareWorker.Models.ResponseJSON;
using System.Net.Http;
using CareWorker.Data;
using CareWorker.Utils;
using Newtonsoft.Json;
using CareWorker.Resources;
using Segment;

namespace CareWorker.Views.Home.Views_Home.Messages
{
    public partial class Inbox_Details : ContentPage
    {
        /// <summary>
        /// Starts as an empty instance so Handle_Clicked and the request body can still read its
        /// fields after the parameterless constructor; the message-taking constructor replaces it.
        /// </summary>
        JsonResponse_InboxMsgList selected_message = new JsonResponse_InboxMsgList();
        /// <summary>
        /// One recognizer instance is shared by every attachment label, and Url_Tapped tells the
        /// labels apart by the sender's StyleId.
        /// </summary>
        TapGestureRecognizer UrlTapped = new TapGestureRecognizer();

        /// <summary>
        /// Only builds the XAML layout; no fields are filled, no analytics are sent and no details
        /// are fetched.
        /// </summary>
        public Inbox_Details()
        {
            InitializeComponent();
        }

        public Inbox_Details(JsonResponse_InboxMsgList inboxMessage)
        {
            InitializeComponent();
            selected_message = inboxMessage;

            Analytics.Client.Screen(Settings.EmployeUUID, "Inbox Details Screen", new Segment.Model.Properties()
                .Add("devicePlatform", Xamarin.Essentials.DeviceInfo.Platform)
                .Add("deviceType", Xamarin.Essentials.DeviceInfo.DeviceType));

            // Subscribed once here, so every label that later receives UrlTapped fires Url_Tapped.
            UrlTapped.Tapped += Url_Tapped;
            lblFrom.Text = inboxMessage.companyName;
            lblEntry.Text = inboxMessage.messageTitle;
            EntryMessage.Text = inboxMessage.message;
            // Date and time are joined with a single space.
            lblTime.Text = inboxMessage.createdOn + " " + inboxMessage.time;

            // The returned Task is not awaited, so the constructor returns before the request
            // finishes and the attachment labels appear later.
            Call_GetMessageDetails();
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Passes the company name from the stored message and the title currently shown in
                // lblEntry.
                Navigation.PushAsync(new Compose(selected_message.companyName, lblEntry.Text));
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                     .Add("Exception ", ex.StackTrace)
                     .Add("Exception Message ", ex.Message)
                     .Add("Exception Class ", "Inbox_Details_Form"));
            }
        }

        public void Url_Tapped(object sender, EventArgs e)
        {
            try
            {
                // StyleId holds the attachment's "url" value set in Call_GetMessageDetails; a
                // value that is not an absolute URI makes the Uri constructor throw, which goes to
                // the catch below.
                string NavigateTo = ((Label)sender).StyleId;
                indicatorLayout.IsVisible = true;
                activity_indicator.IsVisible = true;
                activity_indicator.IsRunning = true;
                // The indicator is shown only around this synchronous call and is hidden right
                // after it returns.
                Device.OpenUri(new Uri(NavigateTo));
                indicatorLayout.IsVisible = false;
                activity_indicator.IsVisible = false;
                activity_indicator.IsRunning = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                     .Add("Exception ", ex.StackTrace)
                     .Add("Exception Message ", ex.Message)
                     .Add("Exception Class ", "Inbox_Details_Form"));
            }
        }

        internal async Task Call_GetMessageDetails()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                activity_indicator.IsRunning = true;
                activity_indicator.IsVisible = true;

                using (var httpClient = new HttpClient())
                {
                    // The body identifies the session, patient and message, and boxType is always
                    // "Inbox".
                    var content = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string, string>("clientIdentifier", selected_message.fromIdentifier),
                            new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                            new KeyValuePair<string, string>("patientId", selected_message.patientId),
                            new KeyValuePair<string, string>("boxType", "Inbox"),
                            new KeyValuePair<string, string>("patientIdentifier", selected_message.patientIdentifier),
                            new KeyValuePair<string, string>("messageId",selected_message.messageId)
                    });

                    var httpResponse = await httpClient.PostAsync(Constants.baseUrl + Constants.showMessageDetails, content);
                    // A non-success HTTP status throws here and is handled by the outer catch.
                    httpResponse.EnsureSuccessStatusCode();
                    string contentResponse = await httpResponse.Content.ReadAsStringAsync();

                    JsonResponseOutbox inbox_response = JsonConvert.DeserializeObject<JsonResponseOutbox>(contentResponse);
                    // If ResponseCode is null, the Equals call below throws, and the outer catch
                    // handles it.
                    string status_code = inbox_response.ResponseCode;

                    indicatorLayout.IsVisible = false;
                    activity_indicator.IsRunning = false;
                    activity_indicator.IsVisible = false;
                    // Labels are built only when the code equals the string "102"; any other code
                    // leaves attachmentLayout unchanged and shows nothing.
                    if (status_code.Equals("102"))
                    {
                        try
                        {
                            foreach (CareWorker.Models.ResponseJSON.JsonResponseMsgSendDetails item in inbox_response.dataList)
                            {
                                foreach (CareWorker.Models.ResponseJSON.JsonAttachment url in item.messageAttachment)
                                {
                                    // The attachment's url field holds JSON array text, not a
                                    // single URL, and each element's "url" property becomes one
                                    // label. An array of two objects yields two labels ending in 1
                                    // and 2, and this numbering restarts at 1 for every
                                    // attachment.
                                    var array = Newtonsoft.Json.Linq.JArray.Parse(url.url);

                                    for (int i = 0; i < array.Count; i++)
                                    {
                                        var index = i + 1;
                                        var lbl_url = new Label { Text = AppResources.inboxdetails_viewAttachments + index.ToString() };
                                        lbl_url.TextColor = Color.FromHex("#808080"); 
                                        lbl_url.FontSize = 15;
                                        attachmentLayout.Children.Add(lbl_url);
                                        lbl_url.Margin = new Thickness(2, 5, 0, 0);
                                        // An element with no "url" property throws here and goes
                                        // to the inner catch.
                                        lbl_url.StyleId = array[i]["url"].ToString();
                                        lbl_url.GestureRecognizers.Add(UrlTapped);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.GetBaseException();
                            // Any parsing failure shows the web-service alert, and labels added
                            // before the failure stay on the page.
                            await DisplayAlert(AppResources.alert_alert, AppResources.alert_webServiceDown, AppResources.alert_ok);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                     .Add("Exception ", ex.StackTrace)
                     .Add("Exception Message ", ex.Message)
                     .Add("Exception Class ", "Inbox_Details_Form"));
            }
        }

        /// <summary>
        /// Only reads the selected item into a local variable.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                     .Add("Exception ", ex.StackTrace)
                     .Add("Exception Message ", ex.Message)
                     .Add("Exception Class ", "Inbox_Details_Form"));
            }
        }
    }
}
