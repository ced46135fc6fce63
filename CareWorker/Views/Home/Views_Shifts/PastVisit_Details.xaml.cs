/*
 * Shows the details of one past visit and lets the caregiver add a missing signature to it. The
 * constructor that is called picks the data path. The appointment constructor reads an appointment
 * id from the shared Shift_Summaries.shiftDetails_List entry, then loads per-client times, ratings
 * and tasks. The facility constructor takes a facility shift id, then loads check-in times and the
 * facility's client list. Both loaders build labels into a scrollable stack in the page's parent
 * grid, store the caregiver-signature flag in strSignStatus, and show the Add signature button
 * only when that flag is non-blank and not "yes"; saving a signature uploads a PNG, posts its URL
 * and closes the page on success.
 */
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignaturePad.Forms;
using Syncfusion.XForms.ProgressBar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.Resources;
using Segment;
using System.Net.NetworkInformation;

namespace CareWorker.Views.Home.Views_Shifts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PastVisit_Details : ContentPage
    {
        /// <summary>
        /// Position of this visit in Shift_Summaries.shiftDetails_List. The facility loader and
        /// SaveSignClicked read the caregiver id, and the facility loader also reads the client
        /// location, from this entry, so the list must still hold it when they run.
        /// </summary>
        int indexShift;
        string rating = " ";
        /// <summary>
        /// Set only by the facility-shift constructor. SaveSignClicked sends it as the appointment
        /// id when appointmentId is blank.
        /// </summary>
        string fac_ShiftId = "";
        /// <summary>
        /// Caregiver-signature flag copied from a server response by either loader. Any non-blank
        /// value other than "yes" makes the Add signature button visible.
        /// </summary>
        string strSignStatus = "";
        /// <summary>
        /// Set only by the appointment constructor. In SaveSignClicked, a blank value means the
        /// signature is saved as a facility shift.
        /// </summary>
        string appointmentId = "";
        /// <summary>
        /// Builds only the XAML controls; nothing is loaded and no button is added.
        /// </summary>
        public PastVisit_Details()
        {
            InitializeComponent();
        }
        public PastVisit_Details(string rate,string aptId,int index)
        {
            rating = " ";
            fac_ShiftId = "";
            strSignStatus = "";
            appointmentId = "";
            InitializeComponent();
            try
            {
                indexShift = index;
                // The appointment id comes from the shared shift list entry at index. An index
                // outside that list throws here; the catch below logs it and the page stays
                // without content.
                appointmentId = Shift_Summaries.shiftDetails_List[index].appointmentId;
                // The loader is async void and is not awaited, so the constructor returns and the
                // page can appear while its requests are still running.
                GetPreviousShiftDetails(appointmentId);
                Analytics.Client.Screen(Settings.EmployeUUID, "Past Visits Screen Called", new Segment.Model.Properties() { { "type", "Caregiver App" } });
                if (ToolbarItems.Count > 0)
                {
                    // Shows the stored badge count, in red with white text, on the second toolbar
                    // item through the platform's badge service.
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                // Sends the stack trace, message and class name to Segment as an "Exception"
                // event; the exception is not rethrown.
                Analytics.Client.Track(Settings.EmployeUUID,"Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
            }
        }

        /// <summary>
        /// Facility-shift variant. appointmentId keeps its blank initial value here, which later
        /// routes the signature save to the facility branch.
        /// </summary>
        public PastVisit_Details(string fac_ShiftId,int indexShift)
        {
            InitializeComponent();
            try
            {
                this.fac_ShiftId = fac_ShiftId;
                this.indexShift = indexShift;
                // Started without awaiting, so its results appear on the page once both requests
                // have finished.
                GetPreviousFac_ShiftDetails(fac_ShiftId);
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
            }
        }
        /// <summary>
        /// Builds the facility visit view from two requests run one after the other: the check-in
        /// times, then the facility's clients, then the Add signature button. Any exception in
        /// these steps is caught and discarded by the inner catch, so every step after the failure
        /// is skipped without being logged.
        /// </summary>
        public async void GetPreviousFac_ShiftDetails(string fac_ShiftID)
        {
            try
            {
               
                // The loader stays visible until after the inner block has finished or failed.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                try
                {
                    // Holds every piece of content built below. It is wrapped in a ScrollView and
                    // placed at column 0, row 0 of the parent grid.
                    var stackLayout = new StackLayout
                    {
                        Padding = new Thickness(10, 10, 10, 10),
                        Margin = new Thickness(15, 15, 15, 15),
                    };
                    var frame = new Frame
                    {
                        CornerRadius = 0,
                        BorderColor = Color.Black,
                        HasShadow = false,
                        Padding = new Thickness(10, 10, 10, 10),
                        Margin = new Thickness(15, 15, 15, 15),
                        Content = new ScrollView
                        {
                            Content = stackLayout
                        }
                    };

                    parent.Children.Add(new ScrollView
                    {
                        Content = stackLayout
                    }, 0, 0);

                    var client = new HttpClient();
                    using (client)
                    {
                        // Form fields for the check-in lookup. The caregiver id and client
                        // location come from the shift list entry at indexShift, and the facility
                        // id comes from the parameter.
                        var dict1 = new List<KeyValuePair<string, string>>
                            {
                                new KeyValuePair<string, string>("employeeId", Shift_Summaries.shiftDetails_List[indexShift].caregiverUUID),
                                new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                                new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexShift].clientLocation),
                                new KeyValuePair<string, string>("facilityId",fac_ShiftID),
                            };

                        HttpContent q1 = new FormUrlEncodedContent(dict1);
                        var url = "" + Constants.baseUrl + Constants.checkFacilityCheckedIn + "";

                        HttpResponseMessage responsemessage1 = await client.PostAsync(url, q1);
                        // A non-success HTTP status throws here, so no labels, client list or
                        // button are added.
                        responsemessage1.EnsureSuccessStatusCode();
                        string response1 = await responsemessage1.Content.ReadAsStringAsync();
                        JsonResponseGetClockStatus jsonResponse = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(response1);
                        // Only "102" counts as success. With any other code, no name or time
                        // labels appear and strSignStatus keeps its value, which leaves the button
                        // hidden unless a value was set earlier.
                        if (jsonResponse.ResponseCode.Equals("102"))
                        {
                            // Parse throws on a null or unreadable time. The inner catch then ends
                            // the build, so the client list and button are not added either.
                            DateTime checkIn = DateTime.Parse(jsonResponse.checkInTime);
                            DateTime checkOut = DateTime.Parse(jsonResponse.checkOutTime);

                            Label txtClientName = new Label();
                            txtClientName.Text = AppResources.pastvisit_name + " " + Shift_Summaries.shiftDetails_List[indexShift].careClientName;
                            txtClientName.TextColor = Color.Black;
                            txtClientName.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                            txtClientName.FontAttributes= FontAttributes.Bold;

                            Label txtCheckIn = new Label();
                            FormattedString fs = new FormattedString();
                            fs.Spans.Add(new Span { Text = AppResources.pastvisit_checkInT + " ", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            // Shown as two-digit month and day, a four-digit year, and a 12-hour
                            // time with the culture's AM/PM marker.
                            fs.Spans.Add(new Span { Text = checkIn.ToString("MM/dd/yyyy hh:mm tt"), FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            txtCheckIn.FormattedText = fs;

                            Label txtCheckOut = new Label();
                            FormattedString fs1 = new FormattedString();
                            fs1.Spans.Add(new Span { Text = AppResources.pastvisit_checkOutT + " ", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            fs1.Spans.Add(new Span { Text = checkOut.ToString("MM/dd/yyyy hh:mm tt"), FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            txtCheckOut.FormattedText = fs1;

                            txtCheckIn.FontAttributes = txtCheckOut.FontAttributes = FontAttributes.Bold;

                            stackLayout.Children.Add(txtClientName);
                            stackLayout.Children.Add(txtCheckIn);
                            stackLayout.Children.Add(txtCheckOut);

                            // A blank flag leaves strSignStatus unchanged.
                            if (!string.IsNullOrWhiteSpace(jsonResponse.isCaregiverSign))
                            {
                                strSignStatus = jsonResponse.isCaregiverSign;
                            }
                        }
                    }
                    client = null;
                    // A fresh client for the second request, because the first one was disposed
                    // when its using block ended.
                    client = new HttpClient();
                    using (client)
                    {
                        var content = "application/json";
                        // This endpoint takes a JSON body with the facility shift id, unlike the
                        // form-encoded check-in request above.
                        var jsonObject = new JObject();
                        jsonObject.Add("facilityShiftId", fac_ShiftID);
                        StringContent queryString = new StringContent(jsonObject.ToString(), Encoding.UTF8, content);
                        var url1 = "" + Constants.baseUrl + Constants.getAllFacilityClients + "";
                        HttpResponseMessage responsemessage = await client.PostAsync(url1, queryString);
                        responsemessage.EnsureSuccessStatusCode();
                        string response = await responsemessage.Content.ReadAsStringAsync();
                        JsonResponsePastShift jsonResponse1 = JsonConvert.DeserializeObject<JsonResponsePastShift>(response);

                        Label txtClients = new Label();
                        txtClients.Text = AppResources.pastvisit_clients;
                        txtClients.TextColor = Color.Black;
                        txtClients.FontAttributes = FontAttributes.Bold;

                        // An empty grid is kept when the code is not "102", so the Clients heading
                        // is still shown with no names under it.
                        Grid gridResult = new Grid();
                        if (jsonResponse1.ResponseCode.Equals("102"))
                        {
                            gridResult = new Grid { RowSpacing = 5, Padding = new Thickness(10, 00, 0, 0) };

                            int Row = 0;

                            // Each client goes on its own row in column 0: the first name at row
                            // 0, the second at row 1, and so on, each prefixed with " -".
                            foreach (var item in jsonResponse1.list)
                            {
                                
                                var txtGridClientName = new Label
                                {
                                    Text = " -" + item.careClientName,
                                   TextColor = Color.Black,
                                };
                                gridResult.Children.Add(txtGridClientName, 0, Row);

                                Row++;
                            }
                        }

                        stackLayout.Children.Add(txtClients);
                        stackLayout.Children.Add(gridResult);
                    }
                    client = null;

                    // Starts hidden. The check below shows it only for a non-blank flag other than
                    // "yes".
                    var btnAddSign = new Button { Text = AppResources.pastvisit_addSign };
                    btnAddSign.TextColor = Color.White;
                    btnAddSign.VerticalOptions = LayoutOptions.EndAndExpand;
                    btnAddSign.BackgroundColor = Color.FromHex("#393f4d");
                    btnAddSign.Margin = new Thickness(0, 10, 0, 10);
                    btnAddSign.FontAttributes = FontAttributes.Bold;
                    btnAddSign.IsVisible = false;
                    btnAddSign.Clicked += BtnAddSign_Clicked;
                    // Example: "no" shows the button, "yes" hides it, and a blank or missing flag
                    // keeps it hidden.
                    if (!string.IsNullOrWhiteSpace(strSignStatus))
                    {
                        if (strSignStatus.Equals("yes"))
                        {
                            btnAddSign.IsVisible = false;
                        }
                        else
                        {
                            btnAddSign.IsVisible = true;
                        }
                    }
                    else
                    {
                        btnAddSign.IsVisible = false;
                    }
                    stackLayout.Children.Add(btnAddSign);
                }
                catch (Exception)
                {
                }
                // Reached whether or not the inner block failed, because its catch discards the
                // exception, so the loader is hidden either way.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Only failures outside the inner block, such as when showing or hiding the
                // loader, reach this logging.
                Analytics.Client.Track(Settings.EmployeUUID,"Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
            }
        }

        /// <summary>
        /// Opens the overlay that holds the signature pad. SaveSignClicked or remindLater closes it
        /// again.
        /// </summary>
        private void BtnAddSign_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Saves the drawn signature in two steps: it uploads the pad's PNG to blob storage, then
        /// posts the resulting URL to the addPastSign service for this appointment or facility
        /// shift.
        /// </summary>
        private async void SaveSignClicked(object sender, EventArgs e)
        {
             
            string url;
           
            try
            {
                // The overlay is hidden first so the loader is visible while the upload and
                // request run.
                overlay.IsVisible = false;
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;

                string signatureImage = string.Empty;
                using (var stream = await signature_pad.GetImageStreamAsync(SignatureImageFormat.Png))
                {
                    long imageSize = (stream?.Length ?? 0) / 1000;
                    var signaturePoints = signature_pad.Points.ToArray();
                    int numberOfPoints = signaturePoints.Count();

                    int numberOfZeroPoints = signaturePoints.Count(p => p == Point.Zero);

                    bool hasValidSignature = signaturePoints.Length != 0;

                    // When the pad yields no stream, nothing is uploaded or posted; the handler
                    // only resets the overlay and loader below.
                    if (stream != null)
                    {
                        // The value returned by the upload is appended to Constants.blobImgURI to
                        // form the URL that is sent to the server.
                        var guid = await BlobContainer.Instance.UploadSignatureAsync(stream,".png");
                        signatureImage = Constants.blobImgURI + guid;

                        using (var client = new HttpClient())
                        {
                            var content = "application/json";
                            var jsonObject = new JObject();
                            // The session id is sent under the key "jwtToken" in this body, while
                            // the loaders send it as "sessionId".
                            jsonObject.Add("jwtToken", Settings.SessionId);
                            jsonObject.Add("updatedBy", Shift_Summaries.shiftDetails_List[indexShift].caregiverUUID);
                            jsonObject.Add("signatureUrl", signatureImage);
                            // A non-blank appointmentId means the appointment constructor built
                            // this page. Otherwise the facility shift id is sent in the same
                            // "appointmentId" field, marked with isFacilityShift "yes".
                            if (!string.IsNullOrWhiteSpace(appointmentId))
                            {
                                jsonObject.Add("isFacilityShift", "no");
                                jsonObject.Add("appointmentId", appointmentId);
                            }
                            else
                            {
                                jsonObject.Add("isFacilityShift", "yes");
                                jsonObject.Add("appointmentId", fac_ShiftId);
                            }

                            StringContent queryString = new StringContent(jsonObject.ToString(), Encoding.UTF8, content);

                            url = "" + Constants.baseUrl + Constants.addPastSign + "";

                            var responsemessage = await client.PostAsync(url, queryString);
                            // A non-success status throws here and is shown to the user by the
                            // catch below.
                            responsemessage.EnsureSuccessStatusCode();
                            var response = await responsemessage.Content.ReadAsStringAsync();

                            JsonAddPastSignature jsonResponse = JsonConvert.DeserializeObject<JsonAddPastSignature>(response);

                            // Every parsed response is tracked with its code, message and raw
                            // body, whether or not the save succeeded.
                            Analytics.Client.Track(Settings.EmployeUUID, "Response of WS", new Segment.Model.Properties() { { "Web Service ", Constants.addPastSign }, { "Response Message", jsonResponse.responseMessage }, { "Response Code", jsonResponse.responseCode }, { "Response", response } });

                            // On "102" the user sees a success alert and the page is popped. Any
                            // other code shows no alert, and the page stays open with the button
                            // still visible.
                            if (jsonResponse.responseCode.Equals("102"))
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.pastvisit_addSignSuccess, AppResources.alert_ok);
                                await Navigation.PopAsync();
                            }
                        }
                        stream?.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
                // The raw exception message is shown to the user after it has been logged.
                await DisplayAlert(AppResources.alert_message, ex.Message, AppResources.alert_ok);
            }
            // Runs after success, failure or a null stream. After a successful pop, it acts on the
            // page that has just been removed.
            overlay.IsVisible = false;
            indicatorLayout.IsVisible = false;
            actIndicator2.IsVisible = false;
        }

        /// <summary>
        /// Closes the signature overlay without saving. The pad is not cleared, so its strokes
        /// remain if the overlay is reopened.
        /// </summary>
        private async void remindLater(object sender, EventArgs e)
        {
            overlay.IsVisible = false;
        }

        private void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // PushAsync is not awaited, so this catch sees only exceptions thrown before the
                // navigation starts.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replacing MainPage discards the whole navigation stack, so Back cannot return to
                // this page.
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
            }
        }

        /// <summary>
        /// Builds the visit view: one block per client with times and rating, then completed and
        /// not completed tasks, then the "Add signature" button. Any exception ends the whole build,
        /// is logged and hides the loader.
        /// </summary>
        public async void GetPreviousShiftDetails(string appointmentId)
        {
            try
            {
                // The loader is hidden again either at the end of the build or in the catch.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(15, 15, 15, 15),
                };

                var frame = new Frame
                {
                    CornerRadius = 0,
                    BorderColor = Color.Black,
                    HasShadow = false,
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(15, 15, 15, 15),
                    Content = new ScrollView
                    {
                        Content = stackLayout
                    }
                };

                parent.Children.Add(new ScrollView
                {
                    Content = stackLayout
                }, 0, 0);

                var client = new HttpClient();
                using (client)
                {
                    // Form fields for the visit lookup. Only the session id and the appointment id
                    // passed in are sent.
                    var dict1 = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                            new KeyValuePair<string, string>("appointmentId", appointmentId),
                        };

                    HttpContent q1 = new FormUrlEncodedContent(dict1);

                    var url1 = "" + Constants.baseUrl + Constants.getPreviousShiftDetail + "";

                    HttpResponseMessage responsemessage = await client.PostAsync(url1, q1);
                    // A non-success status jumps to the catch, so none of the client blocks, tasks
                    // or button are built.
                    responsemessage.EnsureSuccessStatusCode();
                    string response = await responsemessage.Content.ReadAsStringAsync();
                    JsonResponsePastShift jsonResponse = JsonConvert.DeserializeObject<JsonResponsePastShift>(response);
                    // With any code other than "102", no client blocks are added and strSignStatus
                    // keeps its value.
                    if (jsonResponse.ResponseCode.Equals("102"))
                    {
                        // Each returned entry adds one block in order: name, check-in, check-out,
                        // and then either a rating row or a no-rating label.
                        foreach (var item in jsonResponse.list)
                        {
                            Label txtCareName = new Label();
                            txtCareName.Text = AppResources.pastvisit_clname + " " + item.careClientName;
                            txtCareName.TextColor = Color.Black;
                            txtCareName.FontAttributes = FontAttributes.Bold;

                            Label txtCheckIn = new Label();
                            FormattedString fs = new FormattedString();
                            // An unparseable or null time throws to the catch. Blocks already
                            // added stay, but the tasks and button are not built.
                            DateTime checkIn = DateTime.Parse(item.checkInTime);
                            DateTime checkOut = DateTime.Parse(item.checkOutTime);
                            fs.Spans.Add(new Span { Text = AppResources.pastvisit_checkInT + " ", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            fs.Spans.Add(new Span { Text = checkIn.ToString("MM/dd/yyyy hh:mm tt"), FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            txtCheckIn.FormattedText = fs;

                            Label txtCheckOut = new Label();
                            FormattedString fs1 = new FormattedString();
                            fs1.Spans.Add(new Span { Text = AppResources.pastvisit_checkOutT + " : ", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            fs1.Spans.Add(new Span { Text = checkOut.ToString("MM/dd/yyyy hh:mm tt"), FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = "Roboto#500", });
                            txtCheckOut.FormattedText = fs1;

                            // A blank rating shows the no-rating text instead of an image.
                            if (!string.IsNullOrWhiteSpace(item.rating))
                            {
                                var rating = new StackLayout { Orientation = StackOrientation.Horizontal };
                                var txtRating = new Label { Text = AppResources.pastvisit_rating + " ", TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
                                var imgRating = new Image { HeightRequest = 25, WidthRequest = 25 };
                                // Matched as a substring of the rating text: "0.00" shows the
                                // thumbs-down image and "1.00" shows thumbs up.
                                if (item.rating.Contains("0.00"))
                                {
                                    imgRating.Source = "rating_thumbDown.png";
                                }
                                else
                                {
                                    imgRating.Source = "rating_thumbUp.png";
                                }

                                txtCheckIn.FontAttributes = txtCheckOut.FontAttributes = FontAttributes.Bold;

                                stackLayout.Children.Add(txtCareName);
                                stackLayout.Children.Add(txtCheckIn);
                                stackLayout.Children.Add(txtCheckOut);
                                rating.Children.Add(txtRating);
                                rating.Children.Add(imgRating);
                                stackLayout.Children.Add(rating);
                                txtRating.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                var txtNoRate = new Label { Text = AppResources.pastvisit_noRating, TextColor = Color.Black };
                                txtCheckIn.FontAttributes = txtCheckOut.FontAttributes = FontAttributes.Bold;
                                
                                stackLayout.Children.Add(txtCareName);
                                stackLayout.Children.Add(txtCheckIn);
                                stackLayout.Children.Add(txtCheckOut);
                                stackLayout.Children.Add(txtNoRate);
                                txtNoRate.FontAttributes = FontAttributes.Bold;

                            }

                            // Each non-blank flag overwrites the previous one, so the last entry
                            // decides. Example: "yes" then "no" leaves "no", and the button is
                            // shown.
                            if (!string.IsNullOrWhiteSpace(item.isCaregiverSign) && !string.IsNullOrWhiteSpace(item.isCaregiverSign))
                            {
                                strSignStatus = item.isCaregiverSign;
                            }
                        }

                    }
                }

                client = null;
                // Second request: the visit's tasks, fetched with accessType "All" and read from
                // appointmentList in the response.
                client = new HttpClient();
                using (client)
                {
                    var dict = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                            new KeyValuePair<string, string>("appointmentId", appointmentId),
                            new KeyValuePair<string, string>("accessType", "All"),
                        };

                    HttpContent q = new FormUrlEncodedContent(dict);

                    var url = "" + Constants.baseUrl + Constants.signatureTask + "";

                    HttpResponseMessage message = await client.PostAsync(url, q);
                    message.EnsureSuccessStatusCode();
                    string responseBody = await message.Content.ReadAsStringAsync();

                    JsonResponsePastShift response1 = JsonConvert.DeserializeObject<JsonResponsePastShift>(responseBody);

                    Label txtFinalTask = new Label
                    {
                        Text = AppResources.pastvisit_comTask,
                        TextColor = Color.Black,
                        FontAttributes= FontAttributes.Bold
                    };

                    Label txtNotPerformed = new Label
                    {
                        Text = AppResources.pastvisit_notComTask,
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.Bold
                    };

                    // A code other than "102" leaves both grids empty, but both headings are still
                    // added.
                    string finalResult = response1.ResponseCode;
                    Grid finalTaskGrid = new Grid(), notPerformedTaskGrid = new Grid();
                    if (finalResult.Equals("102"))
                    {
                        // Separate row counters keep each grid packed from row 0. Example:
                        // statuses yes, no, yes put two tasks in rows 0 and 1 of the completed
                        // grid and one task in row 0 of the not-completed grid.
                        int row 
                            = 0;
                        int row1 = 0;
                        finalTaskGrid = new Grid { RowSpacing = 5, };
                        notPerformedTaskGrid = new Grid { RowSpacing = 5,  };

                        foreach (var item in response1.appointmentList)
                        {
                            foreach (var item1 in item.activityList)
                            {
                                var GridData = new Label
                                {
                                    Text = item1.activityName,
                                    TextColor = Color.Black,
                                };

                                // Case-sensitive exact match, so any other value, including "Yes",
                                // lists the task as not completed. A null status throws to the
                                // catch and stops the remaining build.
                                if (item1.activityStatus.Equals("yes"))
                                {
                                    finalTaskGrid.Children.Add(GridData, 0, row);
                                    row++;
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(item1.activityReason))
                                    {
                                        // The reason resource text and the reason itself are
                                        // appended straight after the task name.
                                        GridData.Text = GridData.Text + AppResources.pastvisit_reason + " " + item1.activityReason;
                                    }
                                    notPerformedTaskGrid.Children.Add(GridData, 0, row1);
                                    row1++;
                                }
                            }
                        }
                    }

                    stackLayout.Children.Add(txtFinalTask);
                    stackLayout.Children.Add(finalTaskGrid);
                    stackLayout.Children.Add(txtNotPerformed);
                    stackLayout.Children.Add(notPerformedTaskGrid);
                }
                client = null;

                var btnAddSign = new Button { Text = AppResources.pastvisit_addSign };
                btnAddSign.TextColor = Color.White;
                btnAddSign.VerticalOptions = LayoutOptions.EndAndExpand;
                btnAddSign.BackgroundColor = Color.FromHex("#393f4d");
                btnAddSign.Margin = new Thickness(0, 10, 0, 10);
                btnAddSign.FontAttributes = FontAttributes.Bold;
                btnAddSign.IsVisible = false;
                btnAddSign.Clicked += BtnAddSign_Clicked;
                stackLayout.Children.Add(btnAddSign);
                // Same rule as the facility view: only a non-blank flag other than "yes" shows the
                // button.
                if (!string.IsNullOrWhiteSpace(strSignStatus))
                {
                    if (strSignStatus.Equals("yes"))
                    {
                        btnAddSign.IsVisible = false;
                    }
                    else
                    {
                        btnAddSign.IsVisible = true;
                    }
                }
                else
                {
                    btnAddSign.IsVisible = false;
                }

                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Any failure in the build is logged here and the loader is hidden. Content added
                // before the failure stays on the page.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "PastVisit_Details" } });
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
            }
        }
    }
}
