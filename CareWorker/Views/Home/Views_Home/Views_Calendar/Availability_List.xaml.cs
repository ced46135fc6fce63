/*
 * Shows the signed-in caregiver's agencies and, once one is tapped, lists that agency's
 * availability as one card per day with a delete icon. The constructor starts the agency request.
 * Tapping an agency card stores its caregiverId in uuid, hides the agency list and calls
 * GetAvailableList, which rebuilds stackUI and the static availability_Models from the server. The
 * uuid field is the shared key: OnAppearing reloads only once it is set, the add button passes it
 * on, and deleteSchedule sends it together with the dayId that deleteDay_Clicked stores just
 * before. Exceptions are tracked in Segment analytics rather than shown to the user.
 */
using CareWorker.Data;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CareWorker.Views.Home.Views_Home.Views_Calendar
{
    public partial class Availability_List : ContentPage
    {
        /// <summary>
        /// On the first display uuid is still empty, so nothing loads here and the agency list
        /// comes from the constructor. After returning from the page pushed by
        /// AddAvailable_Clicked, uuid is set, so the availability is fetched again and new entries
        /// appear. The call is not awaited, so the page shows before the data arrives.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(uuid))
                {
                    GetAvailableList();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Maps each agency card's companyName back to its caregiverId for frame_Tapped. It is
        /// filled by getAgencyList and never cleared.
        /// </summary>
        List<AgencyContactList> listContacts = new List<AgencyContactList>();

        /// <summary>
        /// The caregiverId of the chosen agency. It stays empty until an agency card is tapped and
        /// is read by OnAppearing, AddAvailable_Clicked, GetAvailableList and deleteSchedule.
        /// </summary>
        string uuid = "";
        /// <summary>
        /// Set by deleteDay_Clicked before its confirmation prompt and read by deleteSchedule, so a
        /// delete must always go through deleteDay_Clicked first.
        /// </summary>
        string strDayId = "";

        public Availability_List()
        {
            InitializeComponent();

            // Not awaited, so the constructor returns while the request runs. getAgencyList
            // catches its own exceptions.
            getAgencyList();
        }

        public async Task getAgencyList()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator.IsVisible = true;
                using (var client = new HttpClient())
                {
                    var contentType = "application/json";
                    var json = new JObject();
                    json.Add("jwtToken", Settings.SessionId);
                    json.Add("email", Settings.Email);
                    // The body is a JSON object with jwtToken and email, posted to the agency-list
                    // endpoint.
                    var response = await client.PostAsync(Constants.baseUrl + Constants.getCallAgencyList, new StringContent(json.ToString(), Encoding.UTF8, contentType));
                    // A non-2xx status throws here. The catch below logs it, no cards are built,
                    // and the indicator is still hidden afterwards.
                    response.EnsureSuccessStatusCode();
                    var content = await response.Content.ReadAsStringAsync();

                    var resCallAgencyData = JsonConvert.DeserializeObject<JsonResponseAgencyData>(content);
                    var respons = resCallAgencyData.ResponseCode;

                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                        .Add("Response Code ", resCallAgencyData.ResponseCode)
                        .Add("Response Message ", resCallAgencyData.ResponseMessage)
                        .Add("Response WS ", Constants.getCallAgencyList));
                    // Only the response code "102" builds cards. Any other code is tracked but
                    // leaves the contact area hidden and empty.
                    if (respons == "102")
                    {
                        stackContacts.IsVisible = true;
                        contact_View.IsVisible = true;
                        foreach (Agencylist agency in resCallAgencyData.list)
                        {
                            AgencyContactList agencyData = new AgencyContactList();
                            agencyData.companyName = agency.companyName;
                            agencyData.caregiverId = agency.caregiverId;
                            listContacts.Add(agencyData);

                            // ClassId carries the company name so that frame_Tapped can find the
                            // agency again. Two agencies with the same name would share one value.
                            var frame = new Frame { BorderColor = Color.FromHex("#393f4d"), Padding = 10, HasShadow = false, Margin = 10, ClassId = agency.companyName };

                            var headerView = new StackLayout { Orientation = StackOrientation.Horizontal };
                            var label = new Label
                            {
                                Text = agency.companyName,
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 20,
                                VerticalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(6, 1, 0, 0)
                            };
                            headerView.Children.Add(label);

                            frame.Content = headerView;
                            stackContacts.Children.Add(frame);

                            // Each card gets its own recognizer, and all of them lead to
                            // frame_Tapped.
                            var tapGestureRecognizer = new TapGestureRecognizer();
                            tapGestureRecognizer.Tapped += frame_Tapped;
                            frame.GestureRecognizers.Add(tapGestureRecognizer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception in Call Agency List WS", new Segment.Model.Properties()
                          .Add("User Email", Settings.Email)
                          .Add("Exception", ex.StackTrace)
                          .Add("Exception Message", ex.Message)
                          .Add("Function", "getAgencyList"));
            }
            // These lines sit outside the try, so they run after both a normal finish and a caught
            // exception.
            indicatorLayout.IsVisible = false;
            actIndicator.IsVisible = false;
        }

        /// <summary>
        /// Resolves the tapped card to a caregiverId, swaps the agency list out of view and loads
        /// that caregiver's availability.
        /// </summary>
        private async void frame_Tapped(object sender, EventArgs e)
        {
            try
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on agency list for Availability",
                   new Properties()
                      .Add("User Email", Settings.Email));
                // The agency cards are hidden here, and nothing on this page makes them visible
                // again, so an agency is chosen once per page instance.
                actIndicator.IsVisible = false;
                indicatorLayout.IsVisible = false;
                stackContacts.IsVisible = false;
                contact_View.IsVisible = false;

                var frame = (Frame)sender;
                var compName = frame.ClassId;

                // The loop does not break. If several agencies share a name, the last match's
                // caregiverId wins. If none match, uuid keeps its previous value.
                foreach (var item in listContacts)
                {
                    if (item.companyName.Equals(compName))
                    {
                        uuid = item.caregiverId;
                    }
                }
                await GetAvailableList();
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                .Add("Exception ", ex.StackTrace)
                .Add("Exception Message ", ex.Message)
                .Add("Exception Class ", "Availability"));
            }

        }

        /// <summary>
        /// Passes uuid as it stands, which is still empty if no agency was chosen. When the pushed
        /// page is popped, OnAppearing reloads the list.
        /// </summary>
        public async void AddAvailable_Clicked(object sender, EventArgs es)
        {
            try
            {
                await Navigation.PushAsync(new Availability(uuid));
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                .Add("Exception ", ex.StackTrace)
                .Add("Exception Message ", ex.Message)
                .Add("Exception Class ", "Availability"));
            }
        }

        /// <summary>
        /// This list is static, so every instance of the page shares it. It is cleared with the
        /// cards before each request, so it holds only the agency shown.
        /// </summary>
        public static List<Availability_Model> availability_Models = new List<Availability_Model>();

        /// <summary>
        /// Rebuilds the availability cards for uuid. Each day in dataList becomes a Frame holding a
        /// grid, with a horizontal row of the day name and its time ranges in column 0 and a trash
        /// icon in column 1. Each time range also becomes an Availability_Model entry.
        /// </summary>
        async Task GetAvailableList()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator.IsVisible = true;

                // Clearing first makes a reload replace the cards instead of appending to them. On
                // a failed or empty response the area stays empty or shows only the not-found
                // label.
                stackUI.Children.Clear();
                availability_Models.Clear();
                using (var client = new HttpClient())
                {
                    var contentType = "application/json";
                    var json = new JObject();
                    json.Add("jwtToken", Settings.SessionId);
                    // The body is a JSON object with jwtToken and the selected caregiverUUID.
                    json.Add("caregiverUUID", uuid);
                    var response = await client.PostAsync(Constants.baseUrl + Constants.getAvailabilityData, new StringContent(json.ToString(), Encoding.UTF8, contentType));
                    // A 2xx response is parsed. A 500 or 404 shows the not-found label. Any other
                    // status leaves the area empty with no message.
                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();

                        var goc = JsonConvert.DeserializeObject<Response_GetAvailability>(content);

                        Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                              .Add("Response Code ", goc.responseCode)
                              .Add("Response Message ", goc.responseMessage)
                              .Add("Response WS ", Constants.getAvailabilityData));
                        // If responseCode is null, Equals throws a NullReferenceException, which
                        // is caught and tracked below.
                        if (goc.responseCode.Equals("102"))
                        {
                            foreach (GetAvailabilityList x in goc.dataList)
                            {
                                // ClassId holds the day name, which deleteSchedule uses to drop
                                // that day's entries from availability_Models.
                                Frame frame = new Frame { HasShadow = false, BorderColor = Color.FromHex("#393f4d"), ClassId = x.Days };

                                var grid = new Grid();
                                frame.Content = grid;
                                var headerView = new StackLayout { Orientation = StackOrientation.Horizontal };
                                var label = new Label
                                {
                                    Text = x.Days,
                                    TextColor = Color.Black,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                                };
                                headerView.Children.Add(label);


                                // The day row goes in row 0, column 0. The trash icon is added to
                                // row 0, column 1 further down.
                                grid.Children.Add(headerView, 0, 0);

                                // A day whose Timing is null still gets a card with its name and
                                // trash icon, but no time labels and no model entries.
                                if (x.Timing != null)
                                {
                                    foreach (TimingList times in x.Timing)
                                    {

                                        var formattedString = new FormattedString();
                                        Availability_Model availability_Model = new Availability_Model();
                                        availability_Model.day = x.Days;
                                        // DateTime.Parse uses the current culture. An unparsable
                                        // time throws FormatException, and the catch leaves on
                                        // screen the cards already added before this day.
                                        availability_Model.startTime = DateTime.Parse(times.StartTime);
                                        availability_Model.endTime = DateTime.Parse(times.EndTime);
                                        availability_Models.Add(availability_Model);

                                        var time = new Label();
                                        formattedString.Spans.Add(new Span { Text = AppResources.time_from, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), });
                                        // "hh:mm tt" is a 12-hour clock with a designator. For
                                        // example, a start time of "14:30" shows as "02:30 PM" in
                                        // an English culture.
                                        formattedString.Spans.Add(new Span { Text = DateTime.Parse(times.StartTime).ToString("hh:mm tt"), ForegroundColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
                                        formattedString.Spans.Add(new Span { Text = AppResources.time_to, ForegroundColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold });
                                        formattedString.Spans.Add(new Span { Text = DateTime.Parse(times.EndTime).ToString("hh:mm tt"), ForegroundColor = Color.Black, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
                                        time.FormattedText = formattedString;

                                        // Every time range goes into the same horizontal row after
                                        // the day label. A day with two slots reads: day,
                                        // from..to, from..to.
                                        headerView.Children.Add(time);
                                        var timeSlot = new Label()
                                        {
                                            Text = times.StartTime,
                                            TextColor = Color.Black,
                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                        };
                                    }
                                }

                                // StyleId carries the dayId that the delete request needs, while
                                // the Frame's ClassId carries the day name.
                                var imageBinButton = new Image
                                {
                                    Source = "trash.png",
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.End,
                                    HeightRequest = 30,
                                    WidthRequest = 30,
                                    StyleId = x.dayId
                                };
                                // columnWidth is used only in the Android branch below, where the
                                // icon column is fixed at 50 units.
                                var columnWidth = Device.RuntimePlatform == Device.Android ? 50 : 30;

                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    imageBinButton.HeightRequest = 100;
                                    imageBinButton.WidthRequest = 100;
                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = columnWidth });
                                }
                                else
                                {
                                    // Off Android, column 1 takes the remaining width, and the
                                    // icon's End alignment pushes it to the right edge of the
                                    // card.
                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                }

                                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += deleteDay_Clicked;

                                imageBinButton.GestureRecognizers.Add(tapGestureRecognizer);

                                grid.Children.Add(imageBinButton, 1, 0);

                                // The cards are added to stackUI, which is why deleteSchedule can
                                // cast the frame's parent to StackLayout.
                                stackUI.Children.Add(frame);
                            }
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        // The 500 and 404 branches show the same not-found text.
                        var label = new Label
                        {
                            Text = AppResources.availability_notFound,
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                        };

                        stackUI.Children.Add(label);
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        var label = new Label
                        {
                            Text = AppResources.availability_notFound,
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                        };

                        stackUI.Children.Add(label);
                    }
                    // This is reached for every status that returns a response. Exceptions hide
                    // the indicator in the catch instead.
                    indicatorLayout.IsVisible = false;
                    actIndicator.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                actIndicator.IsVisible = false;
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                          .Add("Exception ", ex.StackTrace)
                          .Add("Exception Message ", ex.Message)
                          .Add("Exception Class ", "Availability_List")
                          .Add("Function ", "GetAvailableList")
                       );
            }
        }

        /// <summary>
        /// Depends on the tree built by GetAvailableList: image inside a Grid inside a Frame. If
        /// that layout changes, the casts throw InvalidCastException, which is caught and tracked.
        /// </summary>
        public async void deleteDay_Clicked(object sender, EventArgs e)
        {
            try
            {
                var imgBtn = (Image)sender;
                var stk = (Grid)imgBtn.Parent;
                var parentFrame = (Frame)stk.Parent;
                var dayID = imgBtn.StyleId;
                // The dayId is kept in a field instead of being passed, and deleteSchedule reads
                // it from there.
                strDayId = dayID;

                // DisplayAlert returns true only when the OK button is chosen. Cancel leaves the
                // card and the data untouched.
                var answer = await DisplayAlert(AppResources.alert_alert, AppResources.alert_availability_deleteConfirm, AppResources.alert_ok, AppResources.btn_Cancel);
                if (answer)
                {
                    await deleteSchedule(parentFrame);
                }
            }
            catch (Exception exs)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                          .Add("Exception ", exs.StackTrace)
                          .Add("Exception Message ", exs.Message)
                          .Add("Exception Class ", "Availability_List/deleteDay_Clicked")
                          .Add("Line No", "300"));
            }
        }

        /// <summary>
        /// Posts the delete for strDayId and, on success, removes the card and that day's model
        /// entries locally without refetching the list.
        /// </summary>
        public async Task deleteSchedule(Frame frame1)
        {
            indicatorLayout.IsVisible = true;
            actIndicator.IsVisible = true;

            try
            {
                using (var cl = new HttpClient())
                {
                    var contentType = "application/json";
                    var json = new JObject();
                    json.Add("jwtToken", Settings.SessionId);
                    json.Add("caregiverUUID", uuid);
                    // daysId comes from the strDayId field, so it refers to the card that was last
                    // tapped in deleteDay_Clicked.
                    json.Add("daysId", strDayId);
                    var strData = JsonConvert.SerializeObject(json);
                    var response = await cl.PostAsync(Constants.baseUrl + Constants.deleteAvailabilityData, new StringContent(strData, Encoding.UTF8, contentType));
                    // A non-2xx status shows no alert and changes nothing. Only the indicator is
                    // hidden.
                    if (response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();

                        var dataResponse = JsonConvert.DeserializeObject<Response_DeleteAvailability>(content);
                        var reposnsecode = dataResponse.ResponseCode;

                        Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                              .Add("Response Code ", dataResponse.ResponseCode)
                              .Add("Response Message ", dataResponse.ResponseMessage)
                              .Add("Response WS ", Constants.deleteAvailabilityData));
                        // The success alert is awaited, so the card stays on screen until the user
                        // dismisses the alert.
                        if (reposnsecode.Equals("102"))
                        {
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_availability_deleteSuccess, AppResources.alert_ok);

                            // frame1.Parent is stackUI, where GetAvailableList added every card.
                            var stkParent = (StackLayout)frame1.Parent;
                            var day = frame1.ClassId;
                            // Removes every model entry whose day equals this card's day name. If
                            // the data held two cards with the same Days value, the entries of
                            // both would go, but only this card is removed.
                            availability_Models.RemoveAll(arg => arg.day.Equals(day));
                            stkParent.Children.Remove(frame1);
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_error, AppResources.alert_availability_deleteFailed, AppResources.alert_ok);
                        }
                    }
                    indicatorLayout.IsVisible = false;
                    actIndicator.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                actIndicator.IsVisible = false;
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Function ", "Availability_List/deleteSchedule"));
            }
        }

        /// <summary>
        /// Maps the delete response. Json.NET matches these property names to the JSON keys without
        /// regard to case.
        /// </summary>
        public class Response_DeleteAvailability
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
        }

        /// <summary>
        /// Replaces the application's root page, so the current navigation stack is dropped, and
        /// HomePage starts fresh inside a new NavigationPage with the app's bar colours.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "Availability_List/OnClick")
                    .Add("Line No", "236"));
            }
        }
    }
}
