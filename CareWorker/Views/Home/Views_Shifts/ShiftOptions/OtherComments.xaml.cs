/*
 * Collects end-of-shift details for one entry of Shift_Summaries.shiftDetails_List: whether the
 * shift was safe (with a reason when it was not), comments, miles and expenses. With internet the
 * details go to the server; without it they go to the local database. Each working constructor
 * builds the Yes/No images, reason entry, comments editor and buttons in code, prefills miles, and
 * starts CallServiceContinue without awaiting it. That method compares required tasks with
 * responded ones; if any remain, it clears ifAllTaskComplete and pops the page, and OnDisappearing
 * then warns the user. Save runs NextClicked, then CallServiceSaveTask, which sends or stores the
 * data and moves on to TaskDetails_Well, with Options_Screen.isFacilityShift choosing the facility
 * or regular variant throughout.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using static CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.ToDo_Well;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Debug = System.Diagnostics.Debug;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherComments : ContentPage
    {
        /// <summary>
        /// Static, so every instance of this page shares it. Each working constructor sets it true
        /// and OnDisappearing sets it false. CallServiceContinue checks it before popping, so a
        /// page that has already disappeared is not popped.
        /// </summary>
        public static Boolean isViewInPresentState = true;
        /// <summary>
        /// Position of the shift in Shift_Summaries.shiftDetails_List. Every request, the miles
        /// prefill and the local lookups read that entry, so it must be a valid index when a
        /// working constructor runs.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Left empty by the regular-shift constructor. For facility shifts it is sent as
        /// appointmentId to the task count service and as facilityId to the facility save service.
        /// It is also the key for the local client list.
        /// </summary>
        String facShiftId = "";
        /// <summary>
        /// Values sent on save. strWorkSafe is "Yes" or "No" from Update_Tapped and stays empty
        /// until an image is tapped, which NextClicked rejects. The other three are read from the
        /// inputs in NextClicked, becoming empty strings when an input has no text.
        /// </summary>
        String strWorkSafe = "", strExpenses = "", strComments = "", strMiles = "";
        /// <summary>
        /// Reason entry, shown only after the No image is tapped and hidden again on Yes.
        /// CallServiceSaveTask reads its text whether it is visible or not.
        /// </summary>
        Xamarin.Forms.Entry noReason = new Entry
        {
            Placeholder = AppResources.placeHolder_Whappen,
            Margin = new Thickness(20, 20, 20, 5),
            IsVisible = false,
            HeightRequest = 50

        };
        /// <summary>
        /// Bordered frame that wraps Entry_Comments, giving the editor a visible outline in the
        /// stacked layout.
        /// </summary>
        Frame frameComments = new Frame
        {
            HasShadow = false,
            BorderColor = Color.Black,
            Margin = new Thickness(20, 5, 20, 5)
        };
        /// <summary>
        /// Comments editor built in code. It grows as text is typed, and NextClicked reads it into
        /// strComments.
        /// </summary>
        Editor Entry_Comments = new Editor
        {

            Placeholder = AppResources.entry_PlGComments,
            IsVisible = true,
            AutoSize = EditorAutoSizeOption.TextChanges,
            Keyboard = Keyboard.Chat,
            TextColor = Color.Black,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        ToolbarItem cancelItem = new ToolbarItem
        {
            Text = AppResources.btn_Cancel,

        };
        ToolbarItem doneItem = new ToolbarItem
        {
            Text = AppResources.lbl_Done,

        };
        /// <summary>
        /// Local database, used when there is no internet to count tasks in CallServiceContinue and
        /// to store the miles and expenses row in CallServiceSaveTask.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// Required and responded task counts filled by CallServiceContinue; the page is popped
        /// when tTotal exceeds toTals. Both start at zero, so if nothing is found the page stays
        /// open.
        /// </summary>
        Int32 tTotal = 0, toTals = 0;
        /// <summary>
        /// Cleared just before the page pops, when tasks remain unfinished (from
        /// CallServiceContinue or a "104" save response). OnDisappearing then shows the task error
        /// alert.
        /// </summary>
        Boolean ifAllTaskComplete = true;



        /// <summary>
        /// Only loads the XAML. It builds none of the code-made controls, starts no task check, and
        /// leaves indexValue at zero and facShiftId empty.
        /// </summary>
        public OtherComments()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Regular-shift constructor. Any exception during setup is only tracked, so a failure
        /// partway leaves a partly built page with no message to the user.
        /// </summary>
        public OtherComments(int indexValue)
        {
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
            this.indexValue = indexValue;

            try
            {
                // Must be set before CallServiceContinue starts, because its offline path reads
                // dbOffline.
                dbOffline = DBConnection.DefaultManager;
                isViewInPresentState = true;

                // Reports the screen view to Segment under the employee UUID, tagged ShiftType
                // "Regular"; the facility constructor sends "Facility".
                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Miles Expenses Screen", new Segment.Model.Properties()
                    { { "type", "Caregiver App" }, { "ShiftType", "Regular" } });

                // Both images share one tap recognizer. Update_Tapped tells them apart by each
                // image's current source.
                var taps = new TapGestureRecognizer();
                taps.Tapped += Update_Tapped;
                // One 45-unit row split into two equal star columns: No on the left, Yes on the
                // right.
                Grid btn = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                btn.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
                btn.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                btn.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Image image_YES = new Image()
                {
                    Source = "taskyes.png",

                };
                image_YES.GestureRecognizers.Add(taps);
                Image image_No = new Image()
                {
                    Source = "taskno.png",

                };
                image_No.GestureRecognizers.Add(taps);
                var frameYes = new Frame { HasShadow = true, BorderColor = Color.Gray };
                Xamarin.Forms.Button btnNext = new Xamarin.Forms.Button
                {

                    Text = AppResources.btn_Save,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0, 20, 0),
                    FontSize = 20,
                    TextColor = Color.White,
                    BackgroundColor = Color.FromHex("#393f4d"),
                    FontAttributes = FontAttributes.Bold
                };
                btnNext.Clicked += NextClicked;

                Xamarin.Forms.Button btnBack = new Xamarin.Forms.Button
                {

                    Text = AppResources.btn_GoShiftDetails,
                    Margin = new Thickness(20, 20, 20, 0),
                    FontSize = 20,
                    TextColor = Color.Black,
                    IsVisible = true,
                    BorderColor = Color.Black,
                    BorderWidth = 1,
                    BackgroundColor = Color.White
                };
                btnBack.Clicked += BackShiftClicked;


                Label lblSafeshift = new Label
                {
                    Text = AppResources.btn_HaveSafeShift,
                    Margin = new Thickness(10, 0, 10, 0),
                    FontFamily = "Roboto#500",
                    TextColor = Color.Black,
                    FontSize = 20
                };

                // Yes is added first, so it is child 0 even though it sits in column 1.
                // Update_Tapped finds the other image by child index, not by column.
                btn.Children.Add(image_YES, 1, 0);
                btn.Children.Add(image_No, 0, 0);
                // The order of root children sets the vertical layout: question label, Yes/No row,
                // reason entry, comments, Save, then the back-to-shift button.
                root.Children.Add(lblSafeshift);
                root.Children.Add(btn);
                root.Children.Add(noReason);

                frameComments.Content = Entry_Comments;
                root.Children.Add(frameComments);
                root.Children.Add(btnNext);
                root.Children.Add(btnBack);
                // Not awaited. The constructor finishes while the check runs on, and the check may
                // pop this page later once it finds unfinished tasks.
                _ = CallServiceContinue();
                // Prefills miles with the shift's readyToDriveDistance. strMiles gets the same
                // text, though NextClicked reads the entry again on save.
                Entry_Miles.Text = Shift_Summaries.shiftDetails_List[indexValue].readyToDriveDistance.ToString() ?? "";
                strMiles = Shift_Summaries.shiftDetails_List[indexValue].readyToDriveDistance.ToString() ?? "";
                if (ToolbarItems.Count > 0)
                {
                    // Shows Settings.badgeCount as a red badge with white text on ToolbarItems[1],
                    // the second toolbar item.
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception e)
            {
                // Errors go to Segment as an "Exception" event with stack trace, message and class
                // name, the same pattern every handler here uses. Nothing is shown to the user.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "OtherComments" } });

            }


        }


        /// <summary>
        /// Facility-shift constructor. It builds the same layout as the regular one, also keeps
        /// facShiftId for requests and navigation, and tags the screen event "Facility".
        /// </summary>
        public OtherComments(String facShiftId, int indexValue)
        {
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
            this.indexValue = indexValue;
            this.facShiftId = facShiftId;
            try
            {
                dbOffline = DBConnection.DefaultManager;
                isViewInPresentState = true;

                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Miles Expenses Screen", new Segment.Model.Properties()
                    { { "type", "Caregiver App" }, { "ShiftType", "Facility" } });

                var taps = new TapGestureRecognizer();
                taps.Tapped += Update_Tapped;
                Grid btn = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                btn.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
                btn.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                btn.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Image image_YES = new Image()
                {
                    Source = "taskyes.png",

                };
                image_YES.GestureRecognizers.Add(taps);
                Image image_No = new Image()
                {
                    Source = "taskno.png",

                };
                image_No.GestureRecognizers.Add(taps);
                var frameYes = new Frame { HasShadow = true, BorderColor = Color.Gray };
                Xamarin.Forms.Button btnNext = new Xamarin.Forms.Button
                {

                    Text = AppResources.btn_Save,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0, 20, 0),
                    FontSize = 20,
                    TextColor = Color.White,
                    BackgroundColor = Color.FromHex("#393f4d"),
                    FontAttributes = FontAttributes.Bold
                };
                btnNext.Clicked += NextClicked;

                Xamarin.Forms.Button btnBack = new Xamarin.Forms.Button
                {

                    Text = AppResources.btn_GoShiftDetails,
                    Margin = new Thickness(20, 20, 20, 0),
                    FontSize = 20,
                    TextColor = Color.Black,
                    IsVisible = true,
                    BorderColor = Color.Black,
                    BorderWidth = 1,
                    BackgroundColor = Color.White
                };
                btnBack.Clicked += BackShiftClicked;

                Label lblSafeshift = new Label
                {
                    Text = AppResources.btn_HaveSafeShift,
                    Margin = new Thickness(10, 0, 10, 0),
                    FontFamily = "Roboto#500",
                    TextColor = Color.Black,
                    FontSize = 20
                };

                btn.Children.Add(image_YES, 1, 0);
                btn.Children.Add(image_No, 0, 0);
                root.Children.Add(lblSafeshift);
                root.Children.Add(btn);
                root.Children.Add(noReason);

                frameComments.Content = Entry_Comments;
                root.Children.Add(frameComments);
                root.Children.Add(btnNext);
                root.Children.Add(btnBack);
                _ = CallServiceContinue();
                Entry_Miles.Text = Shift_Summaries.shiftDetails_List[indexValue].readyToDriveDistance.ToString() ?? "";
                strMiles = Shift_Summaries.shiftDetails_List[indexValue].readyToDriveDistance.ToString() ?? "";
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "OtherComments" } });

            }

        }
        /// <summary>
        /// Marks the page as gone so a queued pop in CallServiceContinue is skipped. If unfinished
        /// tasks were found, it shows the task error alert, which is not awaited.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                isViewInPresentState = false;
                if (!ifAllTaskComplete)
                {
                    DisplayAlert(AppResources.alert_message, AppResources.alert_othercomments_taskErrors, AppResources.alert_ok);

                }
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "OtherComments" } });

            }
        }

        /// <summary>
        /// Opens the notification page on top of this one.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new CareWorker.Views.Home.Notification_Form());
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "OtherComments" } });

            }
        }

        /// <summary>
        /// Toggles the safe-shift answer. FileImageSource.ToString gives "File: " plus the file
        /// name, so the tapped image's source shows which plain image it was. An image already in
        /// its selected state matches neither name, so tapping it again changes nothing.
        /// </summary>
        private async void Update_Tapped(object sender, EventArgs e)
        {

            try
            {
                // The sender is one of the two images in the Yes/No grid; the other image is
                // whichever grid child has the other index.
                Image clickedImage = (Image)sender;
                Grid myParent = (Grid)clickedImage.Parent;
                Image otherImage;
                if (myParent.Children.IndexOf(clickedImage) == 0)
                {
                    otherImage = (Image)myParent.Children[1];
                }
                else
                {
                    otherImage = (Image)myParent.Children[0];
                }



                // Example: a tap on Yes changes its source to task_select_yes.png. A later tap on
                // No then matches "File: taskno.png", sets strWorkSafe to "No", shows the reason
                // entry and puts Yes back to taskyes.png.
                if (((Image)sender).Source.ToString().Equals("File: taskyes.png"))
                {
                    noReason.IsVisible = false;
                    otherImage.Source = "taskno.png";
                    ((Image)sender).Source = "task_select_yes.png";
                    strWorkSafe = "Yes";

                }
                else if (((Image)sender).Source.ToString().Equals("File: taskno.png"))
                {
                    noReason.IsVisible = true;
                    otherImage.Source = "taskyes.png";
                    ((Image)sender).Source = "tasknot.png";
                    strWorkSafe = "No";
                }
            }
            catch (Exception exx)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", exx.StackTrace }, { "Exception Message ", exx.Message }, { "Exception Class ", "OtherComments" } });

            }
        }

        /// <summary>
        /// Save handler. A null Text makes ToString throw, and each inner catch stores an empty
        /// string instead. It refuses to continue until a safe-shift answer is chosen.
        /// </summary>
        private void NextClicked(object sender, EventArgs e)
        {
            try
            {

                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Button Save Clicked on Miles Expenses Screen", new Segment.Model.Properties { { "User Email", Settings.Email } });

                try
                {
                    strMiles = Entry_Miles.Text.ToString();

                }
                catch (Exception exx)
                {
                    strMiles = "";
                }

                try
                {
                    strComments = Entry_Comments.Text.ToString();

                }
                catch (Exception exx)
                {
                    strComments = "";
                }

                try
                {
                    strExpenses = Entry_Expenses.Text.ToString();
                }
                catch (Exception exx)
                {
                    strExpenses = "";
                }




                // The alert is not awaited; returning here sends nothing.
                if (string.IsNullOrWhiteSpace(strWorkSafe))
                {

                    DisplayAlert(AppResources.alert_message, AppResources.alert_othercomments_safeShiftError, AppResources.alert_ok);
                    return;
                }


                // Started without awaiting, so NextClicked returns at once. Failures inside the
                // save are handled by its own catch.
                CallServiceSaveTask();
            }
            catch (Exception exc)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", exc.StackTrace }, { "Exception Message ", exc.Message }, { "Exception Class ", "OtherComments" } });

            }
        }

        /// <summary>
        /// Replaces the whole navigation stack with a new NavigationPage rooted at HomePage, using
        /// the primary bar colour and white bar text.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex(Constants.colorPrimary), BarTextColor = Color.White };
            }
            catch (Exception ebacks)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ebacks.StackTrace }, { "Exception Message ", ebacks.Message }, { "Exception Class ", "OtherComments" } });

            }
        }

        /// <summary>
        /// Returns to shift details by pushing a new page rather than popping: HomeWellness for a
        /// regular shift, Facility_Clients with facShiftId for a facility shift.
        /// </summary>
        private void BackShiftClicked(object sender, EventArgs ex)
        {
            try
            {

                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on Back Buttons", new Segment.Model.Properties { { "User Email", Settings.Email } });
                if (!Options_Screen.isFacilityShift)
                {
                    Navigation.PushAsync(new HomeWellness(indexValue));
                }
                else
                {
                    Navigation.PushAsync(new Facility_Clients(facShiftId, indexValue));

                }
            }
            catch (Exception exback)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", exback.StackTrace }, { "Exception Message ", exback.Message }, { "Exception Class ", "OtherComments" } });

            }
        }

        /// <summary>
        /// With internet, posts form-encoded fields, reads a JsonResponse and branches on
        /// ResponseCode. Without internet, stores an OtherComments_Table row. Both success paths
        /// push TaskDetails_Well for the same shift. Any exception hides the loading overlay and
        /// shows the service-down alert.
        /// </summary>
        public async Task CallServiceSaveTask()
        {
            try
            {

                String reason = "";
                try
                {
                    // The reason entry has null text until typed in; the catch turns that into an
                    // empty string.
                    reason = noReason.Text.ToString();

                }
                catch (Exception exx)
                {
                    reason = "";
                }
                // The overlay stays up until the online response is read, or until the catch hides
                // it on failure.
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                indicatorLayout.IsVisible = true;
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Appointment/addServiceExpenses ws called for miles and expenses ", new Segment.Model.Properties { { "User Email", Settings.Email } });

                    using (var httpClient = new HttpClient())
                    {
                        // Regular-shift body, keyed by the shift's appointmentId.
                        var dataContent = new FormUrlEncodedContent(new[]
                                {
                                                     new KeyValuePair<string, string>("jwtToken",Settings.SessionId),
                                                    new KeyValuePair<string, string>("appointmentId",Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                                                    new KeyValuePair<string, string>("expenses",strExpenses),
                                                    new KeyValuePair<string, string>("comments",strComments),
                                                    new KeyValuePair<string, string>("workSafe",strWorkSafe),
                               new KeyValuePair<string, string>("miles",strMiles),
                               new KeyValuePair<string, string>("reason",reason)
                                });

                        String url = Constants.AddOtherTasks;

                        // Facility shifts replace both the endpoint and the whole body, sending
                        // facilityId set to facShiftId instead of appointmentId.
                        if (Options_Screen.isFacilityShift)
                        {
                            url = Constants.addFacilityMilesExpenses;
                            dataContent = new FormUrlEncodedContent(new[]
                            {
                                                    new KeyValuePair<string, string>("jwtToken",Settings.SessionId),
                                                   new KeyValuePair<string, string>("facilityId",facShiftId),
                                                   new KeyValuePair<string, string>("expenses",strExpenses),
                                                   new KeyValuePair<string, string>("comments",strComments),
                                                   new KeyValuePair<string, string>("workSafe",strWorkSafe),
                                                   new KeyValuePair<string, string>("miles",strMiles),
                                                   new KeyValuePair<string, string>("reason",reason)
                                                   });
                        }

                        var response = await httpClient.PostAsync(Constants.baseUrl + url, dataContent);

                        // A non-success HTTP status throws here. The outer catch logs it, hides
                        // the loading overlay and tells the user.
                        response.EnsureSuccessStatusCode();
                        var stringContent = await response.Content.ReadAsStringAsync();

                        // A body without ResponseCode leaves responseCheck null. The Equals call
                        // below then throws, and the outer catch shows the service-down alert.
                        var res = JsonConvert.DeserializeObject<JsonResponse>(stringContent);
                        String responseCheck = res.ResponseCode;

                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;
                        indicatorLayout.IsVisible = false;





                        // "102" means saved: the user moves on to task details for the same shift,
                        // and the success event is tracked after navigation.
                        if (responseCheck.Equals("102"))

                        {
                            if (Options_Screen.isFacilityShift)
                            {
                                await Navigation.PushAsync(new TaskDetails_Well(facShiftId, indexValue));

                            }

                            else
                            {
                                await Navigation.PushAsync(new TaskDetails_Well(indexValue));
                            }
                            Segment.Analytics.Client.Track(Settings.EmployeUUID, "miles and expenses added", new Segment.Model.Properties { { "User Email", Settings.Email } });

                        }
                        else if (responseCheck.Equals("104"))
                        {
                            // "104" means tasks are still open. Clearing the flag makes
                            // OnDisappearing show the task error alert once the page is popped on
                            // the main thread.
                            ifAllTaskComplete = false;
                            Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
                        }
                        else
                        {


                            // Any other code shows the service-down alert and tracks the server's
                            // message.
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_webServiceDown, AppResources.alert_ok);
                            Segment.Analytics.Client.Track(Settings.EmployeUUID, "Web service is down please try again " + res.ResponseMessage, new Segment.Model.Properties { { "User Email", Settings.Email } });

                        }
                        // Returns after any online attempt, so the offline block below runs only
                        // when there is no internet.
                        return;
                    }
                }

                {


                    // The local row is keyed by the appointmentId from the shift list, with the
                    // same values the online request would send.
                    var other = new OtherComments_Table
                    {
                        AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        Expenses = strExpenses,
                        Comments = strComments,
                        Miles = strMiles,
                        WorkSafe = strWorkSafe,
                        Reason = reason
                    };

                    // The row is stored before navigating, so it is kept even if the push fails.
                    await dbOffline.AddMilesExpenses(other);

                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;
                    indicatorLayout.IsVisible = true;



                    // Same destination as a "102" online result.
                    if (Options_Screen.isFacilityShift)
                    {
                        await Navigation.PushAsync(new TaskDetails_Well(facShiftId, indexValue));

                    }

                    else
                    {
                        await Navigation.PushAsync(new TaskDetails_Well(indexValue));
                    }
                }
            }
            catch (Exception e)
            {
                // Hides the overlay before the alert so the user can dismiss it.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "OtherComments" } });
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                indicatorLayout.IsVisible = false;
                await DisplayAlert(AppResources.alert_message, AppResources.alert_webServiceDown, AppResources.alert_ok);
            }
        }



        /// <summary>
        /// Online, it asks the getTotalTasks service; offline, it counts from local tables. The
        /// overlay is hidden at the end in every case because those lines sit after the try.
        /// </summary>
        public async Task CallServiceContinue()
        {
            try

            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                // Gathers required tasks offline; only its Count is used, becoming tTotal. It is
                // not cleared between clients, so in the facility branch it accumulates.
                List<ClockInTaskModel2> listTask = new List<ClockInTaskModel2>();

                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // Any failure of the online request ends in the empty catch below. The counts
                    // keep their current values (zero on a fresh page), so the page stays open.
                    try

                    {
                        using (var httpClient = new HttpClient())
                        {


                            // The JSON body carries the client uuid, the caregiver uuid as
                            // createdBy, and the shift type with its matching appointmentId.
                            JObject jsonObject = new JObject();
                            jsonObject.Add("jwtToken", Settings.SessionId);
                            jsonObject.Add("clientId", Shift_Summaries.shiftDetails_List[indexValue].uuid);
                            jsonObject.Add("createdBy", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID);
                            if (Options_Screen.isFacilityShift)
                            {
                                jsonObject.Add("shiftType", "facility");
                                jsonObject.Add("appointmentId", facShiftId);
                            }
                            else
                            {
                                jsonObject.Add("shiftType", "regular");
                                jsonObject.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                            }


                            // Unlike the save request, this one is sent as UTF-8 JSON.
                            var httpContent = new StringContent(jsonObject.ToString(), Encoding.UTF8, "application/json");
                            var response = await httpClient.PostAsync(Constants.baseUrl + Constants.getTotalTasks, httpContent);

                            response.EnsureSuccessStatusCode();
                            var stringContent = await response.Content.ReadAsStringAsync();

                            JsonResponse_GetTotalTasks res = JsonConvert.DeserializeObject<JsonResponse_GetTotalTasks>(stringContent);



                            Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties { { "User Email ", Settings.Email }, { "Response WS ", Constants.getTotalTasks }, { "Response Code ", res.responseCode }, { "Response Message ", res.responseMessage } });


                            // Only "102" sets the counts, taken from the first appointmentList
                            // entry. Any other code leaves them unchanged.
                            if (res.responseCode.Equals("102"))
                            {

                                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties { { "User Email ", Settings.Email }, { "Response WS ", Constants.getTotalTasks }, { "Response Code ", res.responseCode }, { "Response Message ", res.responseMessage }, { "TotalTask ", res.appointmentList[0].totalTask }, { "TaskResponded ", res.appointmentList[0].completedTask } });

                                tTotal = (int)res.appointmentList[0].totalTask;
                                toTals = (int)res.appointmentList[0].completedTask;
                            }
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                else
                {
                    // Offline facility shift: counts tasks across every client of facShiftId.
                    if (Options_Screen.isFacilityShift)
                    {

                        var res = (await dbOffline.GetClientsList(facShiftId)).ToList();
                        foreach (var clients in res)
                        {
                            // The first locally recorded attendance overrides the client's
                            // IsAttend and AbsentReasons.
                            var AttendList = await dbOffline.Get_Fac_CL_Attendance(clients.AppointmentId);
                            if (AttendList.Count > 0)
                            {
                                clients.IsAttend = AttendList[0].IsAttend;
                                clients.AbsentReasons = AttendList[0].Reason;
                            }
                            // A client counts unless IsAttend is exactly "no". Example: clients
                            // marked "yes", empty and "no" give two counted clients.
                            Boolean check = true;

                            if (string.IsNullOrWhiteSpace(clients.IsAttend))
                            {
                                check = true;
                            }
                            else if (clients.IsAttend.Equals("no"))
                            {
                                check = false;
                            }
                            else
                            {
                                check = true;
                            }

                            if (check)
                            {



                                // Required tasks are rows with Type "T" and an empty Prn; PRN rows
                                // are left out.
                                var init = await dbOffline.GetYesNoTasks(clients.AppointmentId);
                                for (int i = 0; i < init.Count; i++)
                                {
                                    if (init[i].Type.Equals("T"))
                                    {
                                        if (string.IsNullOrWhiteSpace(init[i].Prn))
                                        {
                                            ClockInTaskModel2 cr = new ClockInTaskModel2();
                                            cr.questions = init[i].Questions;
                                            cr.queId = init[i].QueId;
                                            listTask.Add(cr);
                                        }
                                    }
                                }
                                // listTask keeps growing across clients, so tTotal is the running
                                // total. Example: two attending clients with 4 and 3 required
                                // tasks give 7.
                                tTotal = listTask.Count;

                                //to get total responded task

                                var selTask = (await dbOffline.GetSelectedTasks(clients.AppointmentId)).ToList();
                                // Responses come only from the first selected-task record, and
                                // only non-PRN answers count. toTals is never reset here, so it
                                // adds up across clients from its current value.
                                if (selTask.Count > 0)
                                {


                                    foreach (GetActivityTaskList ss in selTask[0].ListTaskYesNo)
                                    {
                                        if (string.IsNullOrWhiteSpace(ss.isPRN))
                                        {
                                            toTals++;
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else

                    {

                        // Offline regular shift: the same count for the shift's single
                        // appointment.
                        var init = await dbOffline.GetYesNoTasks(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        for (int i = 0; i < init.Count; i++)
                        {
                            if (init[i].Type.Equals("T"))
                            {
                                if (string.IsNullOrWhiteSpace(init[i].Prn))
                                {
                                    ClockInTaskModel2 cr = new ClockInTaskModel2();
                                    cr.questions = init[i].Questions;
                                    cr.queId = init[i].QueId;
                                    listTask.Add(cr);
                                }
                            }
                        }
                        tTotal = listTask.Count;

                        //to get total responded task

                        var selTask = (await dbOffline.GetSelectedTasks(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                        if (selTask.Count > 0)
                        {


                            foreach (GetActivityTaskList ss in selTask[0].ListTaskYesNo)
                            {
                                if (string.IsNullOrWhiteSpace(ss.isPRN))
                                {
                                    toTals++;
                                }
                            }
                        }

                    }



                }

                // Example: tTotal 5 and toTals 3 flag the page and pop it. Counts of 5 and 5, or 0
                // and 0, leave it open.
                if (tTotal > toTals)
                {

                    Segment.Analytics.Client.Screen(Settings.EmployeUUID, "All tasks are not completed",
                                               new Segment.Model.Properties { { "TotalTasks", tTotal }, { "RespondedTasks", toTals } });

                    try
                    {
                        ifAllTaskComplete = false;
                        // The pop is queued on the main thread and rechecks isViewInPresentState
                        // when it runs, so a page the user has already left is not popped.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (isViewInPresentState)
                            {
                                await Navigation.PopAsync();
                            }

                        });
                    }
                    catch (IndexOutOfRangeException ex)
                    {
                        if (isViewInPresentState)
                        {
                            Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "OtherComments" } });

            }

            // Runs after both success and a caught exception, so the overlay never stays up.
            indicatorLayout.IsVisible = false;
            actIndicator2.IsRunning = false;
            actIndicator2.IsVisible = false;
        }


        /// <summary>
        /// Save response shape. Only ResponseCode drives the branch; ResponseMessage is added to
        /// the tracked event when the code is unexpected.
        /// </summary>
        public class JsonResponse
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
        }
    }
}
