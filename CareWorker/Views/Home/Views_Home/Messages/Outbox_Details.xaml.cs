/*
 * Shows one sent message and lists links to its attachments. The constructor fills the title,
 * sender and body labels from the list item it is given, then starts CallServiceAsync. That call
 * posts the message identifiers to the message-details web service and, for a success code, adds
 * one tappable label per attachment to attachmentLayout. Each label stores its URL in StyleId, and
 * Url_Tapped reads it back to open the link. Errors in both paths are reported to Segment
 * analytics instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using CareWorker.Models.ResponseJSON;
using CareWorker.Data;
using CareWorker.Resources;
using CareWorker.Utils;

namespace CareWorker.Views.Home.Views_Home.Messages
{
    public partial class Outbox_Details : ContentPage
    {
        JsonResponse_Outbox_List outboxList;
        /// <summary>
        /// A single recognizer instance is shared by every attachment label, so one Tapped
        /// subscription covers all of them and the sender tells Url_Tapped which label was tapped.
        /// </summary>
        TapGestureRecognizer UrlTapped;
        WebView browser;
        public Outbox_Details(JsonResponse_Outbox_List outboxList)
        {
            UrlTapped = new TapGestureRecognizer();
            browser = new WebView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 300,
                WidthRequest = 200,
                Margin = 10
            };

            // The item is stored before the fetch starts because CallServiceAsync reads its
            // identifiers to build the request.
            this.outboxList = outboxList;
            InitializeComponent();
            lblFrom.Text = outboxList.companyName;
            lblEntry.Text = outboxList.messageTitle;
            EntryMessage.Text = outboxList.message;
            UrlTapped.Tapped += Url_Tapped;
            // Not awaited, so the constructor returns and the page can show before the details
            // arrive. Attachment labels appear later, when the response has been handled.
            CallServiceAsync();
        }

        internal async Task CallServiceAsync()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {

                    var values = new[]
                    {
                        new KeyValuePair<string, string>("clientIdentifier",outboxList.fromIdentifier),
                        new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                        new KeyValuePair<string, string>("patientId",outboxList.patientId),
                        new KeyValuePair<string, string>("boxType", "Outbox"),
                        new KeyValuePair<string, string>("patientIdentifier",outboxList.patientIdentifier),
                        new KeyValuePair<string, string>("messageId",outboxList.messageId)

                    };
                    // The request is sent as form fields, not as JSON. boxType is fixed to
                    // "Outbox" so the service looks up a sent message.
                    var content = new FormUrlEncodedContent(values);
                    string post_url = Constants.baseUrl + Constants.showMessageDetails;
                    var response = await httpClient.PostAsync(post_url, content);
                    // A non-2xx status throws here, which skips parsing and goes straight to the
                    // outer catch for tracking, with no alert shown.
                    response.EnsureSuccessStatusCode();
                    var responseString = await response.Content.ReadAsStringAsync();

                    var contentResponse = JsonConvert.DeserializeObject<CareWorker.Models.ResponseJSON.JsonResponseOutbox>(responseString);
                    string responseCode = contentResponse.ResponseCode;

                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response of Outbox WS " + Constants.showMessageDetails
                    , new Segment.Model.Properties(){
                        {"User Email", Settings.Email},
                        {"Response Code", contentResponse.ResponseCode },
                        {"Response Message",contentResponse.ResponseMessage }
                    }
                    );

                    // Only code "102" adds attachment labels. Any other code leaves the layout
                    // empty. A null ResponseCode makes Equals throw, and the outer catch handles
                    // that.
                    if (responseCode.Equals("102"))
                    {
                        try
                        {
                            // Attachments from every entry in dataList are flattened into one
                            // list. For example, two entries holding 1 and 2 attachments give
                            // three identical labels in order. A null dataList or
                            // messageAttachment throws and falls to the inner catch, which shows
                            // the alert.
                            foreach (CareWorker.Models.ResponseJSON.JsonResponseMsgSendDetails att in contentResponse.dataList)
                            {
                                foreach (CareWorker.Models.ResponseJSON.JsonAttachment attachments in att.messageAttachment)
                                {
                                    string url = attachments.url;
                                    Label attachmentLabel = new Label { Text = AppResources.inboxdetails_viewAttachments };
                                    attachmentLabel.TextColor = Color.FromHex("#808080");
                                    attachmentLabel.FontSize = 15;
                                    attachmentLayout.Children.Add(attachmentLabel);
                                    attachmentLabel.Margin = new Thickness(2, 0, 0, 0);
                                    // StyleId carries the URL so the tap handler can recover it
                                    // from the label alone.
                                    attachmentLabel.StyleId = url.ToString();
                                    attachmentLabel.GestureRecognizers.Add(UrlTapped);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.GetBaseException();
                            await DisplayAlert(AppResources.alert_alert, AppResources.alert_webServiceDown, AppResources.alert_ok);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {
                            "Exception ", ex.StackTrace
                        },
                        {
                            "Exception Message ", ex.Message
                        }
                        ,{
                            "Exception Class ","OutboxDetails_forms"
                        }
                        
                });
            }
        }

        public void Url_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The cast assumes the recognizer is only attached to Labels, as CallServiceAsync
                // does.
                Label lb = (Label)sender;
                string url = lb.StyleId;
                // new Uri throws on a relative or malformed string. That exception is caught below
                // and tracked, and nothing is opened.
                Device.OpenUri(new Uri(url));
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {
                            "Exception ", ex.StackTrace
                        },
                        {
                            "Exception Message ", ex.Message
                        }
                        ,{
                            "Exception Class ","OutboxDetails_forms"
                        }
                        
                });
            }
        }
    }
}
