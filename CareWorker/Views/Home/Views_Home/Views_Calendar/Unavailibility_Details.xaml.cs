/*
 * Shows a day's unavailability entries as framed cards in the page's `layout` grid, and lets the
 * worker delete an entry that has not started yet by tapping its delete icon. The data constructor
 * sorts the entries, puts a header in row 0 and adds one card per entry in the rows below. Each
 * delete icon carries the entry id in ClassId and the employee UUID in StyleId, and
 * `Delete_Tapped` reads both back to build its request. Failures are sent to Segment analytics as
 * "Exception" events instead of being shown to the user.
 */
using System;
using CareWorker.Models.OtherModels;
using System.Net.Http;
using System.Collections.Generic;
using CareWorker.Data;
using Newtonsoft.Json;
using System.Linq;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Segment;
using Xamarin.Forms;
namespace CareWorker.Views.Home.Views_Home.Views_Calendar
{
    public partial class Unavailibility_Details : ContentPage
    {
        /// <summary>
        /// Builds every label on this page through `addLabelsShifts`; the data constructor replaces
        /// it with a fresh instance before building any labels.
        /// </summary>
        AddElements addElements = new AddElements();

        /// <summary>
        /// Loads only the XAML, so the page has no header and no cards.
        /// </summary>
        public Unavailibility_Details()
        {
            InitializeComponent();
        }

        /// <summary>
        /// `day` and `now` only form the header text; `dataList` supplies the cards. An exception
        /// partway through stops further cards, but the header and the cards already added stay on
        /// the page, and the exception is tracked.
        /// </summary>
        public Unavailibility_Details(UnavailabilityResponseModel[] dataList, string now, string day)
        {
            addElements = new AddElements();
            InitializeComponent();
            try
            {
               
                // One recognizer is shared by all delete icons; `Delete_Tapped` tells them apart
                // by the sender's ClassId and StyleId.
                TapGestureRecognizer Delete_Clicked = new TapGestureRecognizer();
                Delete_Clicked.Tapped += Delete_Tapped;

                // Header text is `day`, a comma and a space, then `now`; the same text is assigned
                // again after the header is placed.
                Label Header = addElements.addLabelsShifts(day+", "+now);
                    Header.FontAttributes = FontAttributes.Bold;
                    Header.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    Header.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Unavailability Details Screen",
                            new Segment.Model.Properties()
                                .Add("type", "Caregiver Android App")
                        );
                    // Row 0 holds the header, so entry cards start at row 1.
                    layout.Children.Add(Header, 0, 0);
                    Header.Text = day+", " + now;
                    Header.TextColor = Xamarin.Forms.Color.Black;
                    // Orders by the raw `startTime` string with the default string comparer, not
                    // by a parsed time.
                    dataList = dataList.OrderBy(o => o.startTime).ToArray();
                    for (var i = 0; i < dataList.Length; i++)
                    {
                        if (dataList[i] == null)
                            break;
                        // `DateTime.Parse` uses the current culture and throws on text it cannot
                        // read; the outer catch handles that. The result is shown in 12-hour form,
                        // so a time that parses to 14:30 becomes "02:30 PM".
                        string Checkstarttime1 = (DateTime.Parse(dataList[i].startTime)).ToString("hh:mm tt");
                        string Checkendtime1 = (DateTime.Parse(dataList[i].endTime)).ToString("hh:mm tt");
                       
                        var back = new Frame
                        {
                            Margin = new Thickness(0, 20, 0, 10),
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                        };
                        back.OutlineColor = Color.Black;
                        back.HasShadow = false;
                        back.Padding = new Thickness(10);

                        var mainStack = new Grid
                        {
                            Margin = new Thickness(0, 0, 0, 10),
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.StartAndExpand

                        };
                        // Three columns: an auto-width column for the agency caption and the
                        // times, a 2* column for the agency name and dates, and a 1* column for
                        // the delete icon. The card has one auto-height row.
                        mainStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                        mainStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                        mainStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        mainStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                        back.Content = mainStack;

                        Label shift = addElements.addLabelsShifts(AppResources.inboxdetails_from + Checkstarttime1);
                        shift.FontAttributes = FontAttributes.Bold;
                        shift.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                    Label shift2 = addElements.addLabelsShifts(AppResources.outboxdetails_to + Checkendtime1);
                        shift2.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                    // Only the text before the first space is parsed, so any time part in the date
                    // strings is dropped before formatting as MM-dd-yyyy.
                    DateTime startDate = DateTime.Parse(dataList[i].startDate.Split(' ')[0]);
                    string endDate = DateTime.Parse(dataList[i].endDate.Split(' ')[0]).ToString("MM-dd-yyyy");
                    Label shift3 = addElements.addLabelsShifts(AppResources.unavailability_startDate + " " + startDate.ToString("MM-dd-yyyy"));
                    shift3.FontAttributes = FontAttributes.Bold;
                    shift3.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                    Label shift4 = addElements.addLabelsShifts(AppResources.unavailability_endDate + " " + endDate);
                    shift4.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                    var sublay = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        };

                        var twoStacks = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.StartAndExpand
                        };

                        Label Name_Agency = addElements.addLabelsShifts(@AppResources.unavailability_agencyName +" ");
                        Name_Agency.FontAttributes = FontAttributes.Bold;
                        Name_Agency.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                        // A null agency name gives an empty label instead of a null text.
                        Label Name_Agency_Data = addElements.addLabelsShifts(dataList[i].agencyName ?? "");

                        Name_Agency_Data.FontAttributes = FontAttributes.Bold;
                        Name_Agency_Data.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                        // The middle column shows the agency name, start date and end date; the
                        // left column shows the agency caption and the from and to times.
                        twoStacks.Children.Add(Name_Agency_Data);
                        twoStacks.Children.Add(shift3);
                        twoStacks.Children.Add(shift4);
                        sublay.Children.Add(Name_Agency);
                        sublay.Children.Add(shift);
                        sublay.Children.Add(shift2);
                        mainStack.Children.Add(sublay, 0, 0);
                        mainStack.Children.Add(twoStacks, 1, 0);
                        // Joins the date part of `startDate` with `startTime` in 24-hour form. A
                        // date part D with a start time of 3:15 PM gives "D 15:15", which is
                        // parsed back into a DateTime.
                        DateTime startDateOfUnavailable= DateTime.Parse(dataList[i].startDate.Split(' ')[0] +" "+ DateTime.Parse(dataList[i].startTime).ToString("HH:mm"));
                        
                        DateTime nowdate = DateTime.Now;
                        
                        // Compared with the local clock, only entries starting now or later get a
                        // delete icon. Entries already past or in progress show no delete control.
                        if(startDateOfUnavailable >= nowdate)
                        {
                            // ClassId and StyleId carry the entry id and employee UUID for
                            // `Delete_Tapped`; the icon shows nothing of them.
                            Image stack4 = new Image { Source = "delete.png", ClassId = dataList[i].id, StyleId = dataList[i].employeeUUID };
                            stack4.WidthRequest = 40;
                            stack4.HeightRequest = 40;
                            stack4.VerticalOptions = LayoutOptions.Center;


                            // A failure while attaching or placing the icon is ignored, so the
                            // card is still added without it.
                            try
                            {

                                stack4.GestureRecognizers.Add(Delete_Clicked);
                                mainStack.Children.Add(stack4, 2, 0);

                            }
                            catch (Exception) { }
                        }

                        // Each card gets its own auto-height row; `i + 1` keeps it below the
                        // header in row 0.
                        layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        layout.Children.Add(back, 0, i + 1);
                    }
                }
                    catch (Exception e)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",
                            new Segment.Model.Properties()
                                .Add("Exception ", e.StackTrace)
                                .Add("Exception Message ", e.Message)
                                .Add("Exception Class ", "Unavailibilty_Details")
                        );
            }
        }
        void OnClick(object sender, EventArgs e)
        {
            try
            {
            // Replaces the whole main page with a new navigation stack rooted at HomePage, so this
            // page and its back stack are discarded.
            Application.Current.MainPage = new NavigationPage(new HomePage()) {BarBackgroundColor = Xamarin.Forms.Color.FromHex ("#393f4d"), BarTextColor = Color.White} ;

            }
            catch (Exception ee)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",
                            new Segment.Model.Properties()
                                .Add("Exception ", ee.StackTrace)
                                .Add("Exception Message ", ee.Message)
                                .Add("Exception Class ", "Unavailibilty_Details")
                        );
            }
        }
        /// <summary>
        /// `async void` because it is an event handler. Exceptions are caught inside, since none
        /// can reach a caller. The request succeeds only if the server answers with response code
        /// "102".
        /// </summary>
        public async void Delete_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The cast throws if the sender is not an Image; the catch below handles it.
                Image Text = (Image)sender;
                string judgeIdInbox = Text.ClassId;
                string uuidInbox = Text.StyleId;
                // The busy indicator is shown before the request and hidden on both the normal
                // path and the failure path.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;
                using (var httpClient = new HttpClient())
                {
                    // The request is a form-encoded POST with the entry id, the stored session
                    // token and the UUID taken from the tapped icon.
                    var content = new FormUrlEncodedContent(new[]
                  {
                        new KeyValuePair<string, string>("unavailabilityId", judgeIdInbox),
                        new KeyValuePair<string, string>("jwtToken", Utils.Settings.SessionId),
                        new KeyValuePair<string, string>("uuid", uuidInbox)
                    });
                    var response = await httpClient.PostAsync(Constants.baseUrl + Constants.deleteUnAvailabilityData, content);
                    // A non-2xx status throws here, so the body is never parsed and control goes
                    // to the catch.
                    response.EnsureSuccessStatusCode();
                    var responseBody = await response.Content.ReadAsStringAsync();
                    var responseJSON = JsonConvert.DeserializeObject<JsonResponseGetUnavailable>(responseBody);
                    // A null deserialized object or a null ResponseCode throws, either here or at
                    // the `Equals` call; the catch handles both.
                    var responseCode = responseJSON.ResponseCode;

                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    // The response message and code are tracked whether or not the delete
                    // succeeded.
                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Delete Unavailability Response",
                           new Segment.Model.Properties()
                               .Add("User Email", Utils.Settings.Email)
                               .Add("Response Message", responseJSON.ResponseMessage)
                               .Add("Response Code", responseJSON.ResponseCode)
                       );
                    // Any code other than "102" hides the indicator and leaves the page as it is,
                    // with no message to the user.
                    if (responseCode.Equals("102"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_unavailability_deleteSuccess, AppResources.alert_ok);
                        // Returns to the previous page instead of removing the card, so the
                        // deleted entry is never shown again here.
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception errorException)
            {
                // Without this, a failed request would leave the busy indicator visible and
                // spinning.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",
                            new Segment.Model.Properties()
                                .Add("Exception ", errorException.StackTrace)
                                .Add("Exception Message ", errorException.Message)
                                .Add("Exception Class ", "Unavailibilty_Details")
                        );
            }
        }
    }
}
