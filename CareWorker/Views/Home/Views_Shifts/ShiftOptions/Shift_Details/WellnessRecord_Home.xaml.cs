/*
 * Shows the wellness menu for one shift and opens a recording page for pain, mood, activity,
 * sleep, nutrition, hydration, client observations or the clock-out comments, passing along the
 * shift's position in Shift_Summaries.shiftDetails_List. The constructor that takes that position
 * reads the shift from the list and, for facility shifts, builds a client header from it. Each tap
 * handler pushes its page on the current navigation stack and sends any exception it catches to
 * Segment analytics under the employee's UUID. Which header and which activity or clock-out page
 * are used depends on Options_Screen.isFacilityShift, read when the page is built or tapped.
 */
using System;
using Segment;
using Segment.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Models.OtherModels;
using System.Diagnostics;
using Xamarin.Essentials;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WellnessRecord_Home : ContentPage
    {
        /// <summary>
        /// Builds the header labels. The indexed constructor replaces this instance with a new one
        /// before the labels are made.
        /// </summary>
        AddElements addElements = new AddElements();
        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List. Every handler forwards it
        /// to the page it opens.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Only lays out the XAML. indexValue stays 0, so the handlers open pages for the first
        /// shift in the list, and no screen event is sent.
        /// </summary>
        public WellnessRecord_Home()
        {
            InitializeComponent();
        }
        public WellnessRecord_Home(int indexValue)
        {
            addElements = new AddElements();
			this.indexValue = indexValue;


            // Must run before the try block, because that block uses the named XAML elements
            // clientDetails, stackClockOut, bg_Image, stackParentClck, overlay and
            // indicatorLayout.
            InitializeComponent();

            Analytics.Client.Screen(Settings.EmployeUUID, "WellnessRecord_Home Screen", new Properties() {
                { "type", "Caregiver App" }
            });

            try
            {
                if (Options_Screen.isFacilityShift)
                {
                    // Facility header grid: the client photo goes in column 0 and the name and
                    // times in column 1, all in a single auto-sized row.
                    clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) });
                    clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    clientDetails.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    stackClockOut.IsVisible = false;
                    // DateTime.Parse throws on a start or end time it cannot read, which jumps to
                    // the outer catch. A parsed 14:30 shows as "02:30 PM", so the text reads "From
                    // 02:30 PM To …".
                    Label timeStartEnd = addElements.addLabelsShifts("From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") + " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt"));
                    timeStartEnd.TextColor = Color.Black;
                    timeStartEnd.FontSize = 15;
                    Label labelClick = addElements.addLabelsShifts(Shift_Summaries.shiftDetails_List[indexValue].careClientName);
                    labelClick.FontAttributes = FontAttributes.Bold;
                    labelClick.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    // This assignment replaces the named Medium size set on the line above, so the
                    // name is drawn at 20.
                    labelClick.FontSize = 20;
                    // With no image URL the path falls back to the bundled placeholder file name.
                    string urlFnD = "";
                    if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                    {
                        urlFnD = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    }
                    else
                    {
                        urlFnD = "sample_User.png";
                    }
                    ImageSource imageSource = "sample_User.png";
                    try
                    {
                        // new Uri accepts only an absolute URI. A relative value, including the
                        // "sample_User.png" fallback, throws UriFormatException, and the catch
                        // then shows the bundled file instead.
                        imageSource = ImageSource.FromUri(new Uri(urlFnD));
                    }
                    catch (Exception ex)
                    {
                        imageSource = "sample_User.png";
                    }
                    // A 100 by 100 frame with corner radius 50 that clips its content, so the
                    // photo is drawn as a circle.
                    Frame imageLayout = new Frame
                    {
                        CornerRadius = 50,
                        HeightRequest = 100,
                        WidthRequest = 100,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = 0,
                        IsClippedToBounds = true,
                        Content = new Image
                        {
                            Source = imageSource,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        }
                    };
                    StackLayout clockvst = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                    // Empty horizontal row under the time label. Nothing in this code adds
                    // children to it.
                    StackLayout clockOutIr = new StackLayout { Orientation = StackOrientation.Horizontal };
                    clockvst.Children.Add(labelClick);
                    clockvst.Children.Add(timeStartEnd);
                    clockvst.Children.Add(clockOutIr);
                    // Grid Children.Add(view, left, top) takes the column first: the text stack
                    // goes in column 1, row 0, and the photo in column 0, row 0.
                    clientDetails.Children.Add(clockvst, 1, 0);
                    clientDetails.Children.Add(imageLayout, 0, 0);
                    clientDetails.IsVisible = true;
                    bg_Image.IsVisible = false;
                }
                else
                {
                   // Non-facility shifts do not get the client header, so its parent stack is
                   // hidden.
                   stackParentClck.IsVisible = false;
                }
                // These run on both branches, and the catch below repeats them if anything above throws.
                overlay.IsVisible = false;
                indicatorLayout.IsVisible = false;
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                indicatorLayout.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", ex.StackTrace },
                    {"Exception Message ",ex.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// PushAsync is not awaited. This catch sees errors thrown while the Pain page is
        /// constructed or the push starts, but not failures inside the returned task.
        /// </summary>
        void OnClickPain(object sender, EventArgs args)
        {
            try
            {
                Navigation.PushAsync(new Shift_Details.Wellness.Pain(indexValue));
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }

        void OnClickMood(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Shift_Details.Wellness.Record_Mood(indexValue));
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// The two activity pages receive the same shift index.
        /// </summary>
        void OnClickActivity(object sender, EventArgs args)
        {
            try
            {
                // A facility client's activities are the facility's daily activities.
                if (Options_Screen.isFacilityShift)
                    Navigation.PushAsync(new Shift_Details.Wellness.Facility_Activities(indexValue));
                else
                Navigation.PushAsync(new Shift_Details.Wellness.Normal_Activity(indexValue));
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }

        void OnClickSleep(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Shift_Details.Wellness.Record_Sleep(indexValue));
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// Unlike most handlers here, any exception is swallowed without an analytics event.
        /// </summary>
        void OnClickNutrition(object sender, EventArgs ex)
        {
            try
            {
                Navigation.PushAsync(new Shift_Details.Wellness.Nutritions_Home(indexValue));
            }
            catch (Exception exception) { }
        }

        /// <summary>
        /// Also swallows exceptions without tracking them.
        /// </summary>
        void OnClickHydration(object sender, EventArgs es)
        {
            try
            {
                Navigation.PushAsync(new Shift_Details.Wellness.Record_Water(indexValue));
            }
            catch (Exception exception) { }
        }

        /// <summary>
        /// Opens the comments page that ends the shift. Facility shifts also pass
        /// Options_Screen.fac_shiftId, and other shifts pass only the list index.
        /// </summary>
        private void ClockoutClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                if (Options_Screen.isFacilityShift)
                {
                    Navigation.PushAsync(new OtherComments(Options_Screen.fac_shiftId,indexValue));
                }
                else
                {
                    Navigation.PushAsync(new OtherComments(indexValue));
                }
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
                var error = exception.GetBaseException();
            }
        }

        /// <summary>
        /// Its analytics events are labelled "Mood_Form", not "Wellness_Main" like the other
        /// handlers.
        /// </summary>
        void OnNotificationClick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Mood_Form" },
                });
            }
        }

        /// <summary>
        /// Sets a new NavigationPage rooted at HomePage as the app's main page. This replaces the
        /// root, so back navigation cannot return to this page or the pages that led here.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White,
                };
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }


        /// <summary>
        /// Uses the fully qualified type name but works like the other handlers, passing the shift
        /// index to the observations page.
        /// </summary>
        void Handle_ClientObservation_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness.Client_Observations(indexValue));
            }
            catch (Exception exception)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                    { "Exception ", exception.StackTrace },
                    {"Exception Message ",exception.Message},
                    {"Exception Class ",  "Wellness_Main" },
                });
            }
        }
    }
}
