/*
 * Shows the medications for one shift as cards and lets the caregiver record each one as given, or
 * undo that record. The shift is the entry at `indexValue` in `Shift_Summaries.shiftDetails_List`.
 * The constructor builds a header with the client name, shift times and photo, plus a clock-out
 * link. It then loads the cards from the server when the device reports internet access, and from
 * the local database otherwise. The server path fetches the medication list and the
 * given-medication list, then matches them by medication id. Tapping a card's image goes to
 * `BtnGiven_Clicked`, which stores that card's id and type in fields and then either records or
 * undoes. Offline records go into the local medication table, which `CallOfflineData` reads back.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details
{
    public partial class Medication_Form : ContentPage
    {
        /// <summary>
        /// Index into `Shift_Summaries.shiftDetails_List` that every load, save and navigation call
        /// reads. It stays -1 when the parameterless constructor is used, and indexing the list
        /// with that would throw.
        /// </summary>
        int indexValue = -1;
        /// <summary>
        /// Local database handle, set in the constructor from `DBConnection.DefaultManager`. Used
        /// by the offline loader and by offline saves in `CallServiceGiven`.
        /// </summary>
        DBConnection dbOffline = null;
        List<string> listData = new List<string>();
        public static Boolean boolStatus = false;
        int row = 0;
        /// <summary>
        /// One recognizer shared by every tick image on the page. The handler tells the cards apart
        /// through `sender`, which is the tapped `Image`.
        /// </summary>
        TapGestureRecognizer Given = new TapGestureRecognizer();
        /// <summary>
        /// Outer grid of medication cards. Each loader adds one Auto-height row per medication and
        /// puts card i in row i, column 0.
        /// </summary>
        Grid grid = new Grid
        {
            VerticalOptions = LayoutOptions.StartAndExpand
        };
        /// <summary>
        /// Attached to the clock-out row built in the constructor; tapping it opens `OtherComments`
        /// for the same shift.
        /// </summary>
        TapGestureRecognizer clockOutTap = new TapGestureRecognizer();
        Button btnWellness = new Button
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            Text = AppResources.btn_Wellness,
            BackgroundColor = Color.LightGreen,
            TextColor = Color.White
        };
       
        /// <summary>
        /// Set from the tapped image's `AutomationId` in `BtnGiven_Clicked` just before
        /// `CallServiceGiven` or `Call_Undo_MedicStatus` runs. Both of those read the field rather
        /// than take a parameter, so the handler must set it first.
        /// </summary>
        string medicationId = "";
        /// <summary>
        /// Medication type taken from the tapped image's `ClassId`; sent by `CallServiceGiven` and
        /// stored in the offline row.
        /// </summary>
        string strMedicationType = "";

        public Medication_Form() {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page for the shift at `indexValue`, then starts loading medications.
        /// Everything runs inside one try. If any step throws, for example `DateTime.Parse` on a
        /// bad start or end time, the rest is skipped, including the data load, and only an
        /// analytics event is sent.
        /// </summary>
        public Medication_Form(int indexValue)
        {

            InitializeComponent();
            // Sets the text iOS shows on the back button of pages pushed from here.
            NavigationPage.SetBackButtonTitle(this, "Back");
            this.indexValue = indexValue;
            try
            {
                dbOffline = DBConnection.DefaultManager;

                // Reports the screen view to Segment under the employee UUID.
                Analytics.Client.Screen(Settings.EmployeUUID,
                "Medication Screen Called",
                new Properties() {
                    { "type", "Caregiver App" }
                });

                clockOutTap.Tapped += ClockoutClicked;
                Given.Tapped += BtnGiven_Clicked;
                // Holds the logo or the client header, followed by the clock-out row; it is the
                // first child added to `parent`.
                StackLayout topLayout = new StackLayout
                {

                };
                parent.Children.Add(topLayout);
                row = row + 1;
                // Puts the badge from `Settings.badgeCount` on the second toolbar item,
                // `ToolbarItems[1]`, so it needs that item to exist.
                if (ToolbarItems.Count > 0)
                {
                    // Badge count set
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, (ToolbarItems[1]), Settings.badgeCount.ToString(), Color.Red, Color.White);
                }

                // Default header image. It is hidden once a client header is built below, which
                // happens for both facility and non-facility shifts.
                Image logo = new Image
                {

                    Source = "hospital_well.png",
                    HeightRequest = 170,
                    WidthRequest = 100,
                    Aspect = Aspect.Fill
                };

                topLayout.Children.Add(logo);

                if (Options_Screen.isFacilityShift)
                {
                    Grid gridTop = new Grid
                    {

                        Margin = new Thickness(20, 20, 20, 0)

                    };

                    gridTop.IsVisible = false;
                    topLayout.Children.Add(gridTop);
                    gridTop.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(2, GridUnitType.Auto)
                    });
                    gridTop.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    });

                    gridTop.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
                    // Formats start and end as 12-hour times; for example, 14:05 and 18:30 give "
                    // From 02:05 PM To 06:30 PM".
                    Label lblTime = new Label()
                    {
                        Text = " From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") +
                        " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt"),
                        TextColor = Color.Black,
                        FontSize = 15
                    };
                    Label lblName = new Label()
                    {
                        Text = Shift_Summaries.shiftDetails_List[indexValue].careClientName,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    };
                    lblName.FontSize = 20;
                    var image = "";
                    // A null or blank image URL falls back to the bundled placeholder file name.
                    if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                    {
                        image = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    }
                    else
                    {
                        image = "sample_User.png";
                    }

                    ImageSource source = "sample_User.png";
                    // `new Uri` throws on a relative string such as the placeholder file name or a
                    // malformed URL. The catch then uses the bundled file as the image source.
                    try
                    {
                        source = ImageSource.FromUri(new Uri(image));
                    }
                    catch (Exception e)
                    {
                        source = "sample_User.png";
                    }

                    // A 100×100 frame with corner radius 50 and clipping shows the photo as a
                    // circle.
                    Frame frame = new Frame
                    {
                        CornerRadius = 50,
                        HeightRequest = 100,
                        WidthRequest = 100,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = 0,
                        IsClippedToBounds = true,
                        Content = new Image
                        {
                            Source = source,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center

                        }
                    };
                    StackLayout stackLayout = new StackLayout();
                    StackLayout stackLayout1 = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children = {
                        lblName,
                        lblTime,
                        new StackLayout {
                            Orientation = StackOrientation.Horizontal
                        },

                    }
                    };
                    // Column 0 holds the round photo and column 1 holds the name and time stack.
                    gridTop.Children.Add(stackLayout1, 1, 0);
                    gridTop.Children.Add(frame, 0, 0);
                    gridTop.IsVisible = true;


                    logo.IsVisible = false;
                }

                // The negative top margin of -60 pulls the clock-out row up into the space above
                // it, beside the header content.
                StackLayout checkLayout = new StackLayout
                {
                    Margin = new Thickness(0, -60, 5, 20),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                topLayout.Children.Add(checkLayout);
                checkLayout.GestureRecognizers.Add(clockOutTap);
                Image endShift = new Image
                {
                    Source = "checkout_well.png",
                    WidthRequest = 30,
                    HeightRequest = 30
                };
                checkLayout.Children.Add(endShift);

                // Facility shifts get no clock-out link on this page.
                if (Options_Screen.isFacilityShift)
                {
                    checkLayout.IsVisible = false;
                }

                // Non-facility branch; it builds the same header as the facility branch above.
                if (!Options_Screen.isFacilityShift)
                {
                    Grid gridTop1 = new Grid
                    {

                        Margin = new Thickness(20, 20, 20, 0)

                    };

                    gridTop1.IsVisible = false;
                    topLayout.Children.Add(gridTop1);
                    gridTop1.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(2, GridUnitType.Auto)
                    });
                    gridTop1.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    });

                    gridTop1.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
                    Label lblTime = new Label()
                    {
                        Text = " From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") +
                        " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt"),
                        TextColor = Color.Black,
                        FontSize = 15
                    };
                    Label lblName = new Label()
                    {
                        Text = Shift_Summaries.shiftDetails_List[indexValue].careClientName,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    };
                    lblName.FontSize = 20;
                    var image = "";
                    if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                    {
                        image = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    }
                    else
                    {
                        image = "sample_User.png";
                    }

                    ImageSource source = "sample_User.png";
                    try
                    {
                        source = ImageSource.FromUri(new Uri(image));
                    }
                    catch (Exception e)
                    {
                        source = "sample_User.png";
                    }

                    Frame frame = new Frame
                    {
                        CornerRadius = 50,
                        HeightRequest = 100,
                        WidthRequest = 100,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = 0,
                        IsClippedToBounds = true,
                        Content = new Image
                        {
                            Source = source,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center

                        }
                    };
                    StackLayout stackLayout = new StackLayout();
                    StackLayout stackLayout1 = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children = {
                        lblName,
                        lblTime,
                        new StackLayout {
                            Orientation = StackOrientation.Horizontal
                        },

                    }
                    };
                    gridTop1.Children.Add(stackLayout1, 1, 0);
                    gridTop1.Children.Add(frame, 0, 0);
                    gridTop1.IsVisible = true;

                    logo.IsVisible = false;
                }

                // Added after the checkout icon, so the icon sits to the left of the text in the
                // horizontal row.
                Label lblClockOut = new Label
                {
                    Text = AppResources.lbl_clockout,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(5, 0, 25, 0),
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 25,
                    TextColor = Color.FromHex("#393f4d")

                };

                checkLayout.Children.Add(lblClockOut);
                Label label = new Label
                {
                    Text = AppResources.lbl_Medication,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(20, 10, 0, 0),
                    FontSize = 25,
                    TextColor = Color.Green,

                };
                parent.Children.Add(label);
                row = row + 1;

                // The card grid sits in a scroll view, so a long medication list scrolls under the
                // fixed header. Rows are added to `grid` after this point by the loaders.
                parent.Children.Add(new ScrollView
                {
                    Content = grid
                });

                // Picks the data source once, when the page is built. The server call is started
                // without being awaited here, so the constructor returns and the cards appear when
                // the responses arrive.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    CallServiceGetData();
                }
                else
                {
                    CallOfflineData();
                }

                // Hooks the wellness button to `btnAddWellness`.
                btnWellness.Clicked += btnAddWellness;
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", e.StackTrace },
                { "Exception Message ",e.Message},
                {"Exception Class ", "Medication_Form"}
               });

            }
        }

        /// <summary>
        /// Builds cards from the local medication rows for this shift's appointment. In those rows
        /// `Status` holds the time the medication was recorded offline, written by
        /// `CallServiceGiven` as `timeS.ToString()`. A row with a Status counts as given and gets
        /// no tick image. Failures inside the card loop and failures while reading the database are
        /// caught separately, and each only sends an analytics event.
        /// </summary>
        private async void CallOfflineData()
        {
            try
            {
                // No network request runs on this path, so the loading indicator is hidden right
                // away.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                var medicatonDetails = await dbOffline.GetMedications(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                var items = medicatonDetails.ToList();
                var count = items.Count;
                try
                {
                    // Card i goes into grid row i. With no rows for the appointment, the grid
                    // stays empty and no message is shown.
                    for (int i = 0; i < items.Count; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Auto)
                        });

                        string Labeltext = "";
                        var checkedMedication = 0;
                        // The text and the given flag are set only for rows with a MedicationId;
                        // otherwise `Labeltext` stays empty and the card shows a tick.
                        if ((items[i].MedicationId != null) && (items[i].MedicationId == items[i].MedicationId))
                        {
                            if (items[i].Status != null)
                            {
                                checkedMedication = 1;
                                // Parses the stored Status back into a time. For example, a record
                                // made at 14:05 shows "Recorded at: 02:05 PM". Status was written
                                // with the current culture, so parsing uses the same culture.
                                Labeltext = "Recorded at: " + DateTime.Parse(items[i].Status).ToString("hh:mm tt");
                            }
                            else
                            {
                                Labeltext = "Not given";
                            }
                            System.Diagnostics.Debug.WriteLine(items[i].TypeOfMedication + "\nTime of Day: " + items[i].TimeofDay + "\n" + items[i].Frequency);
                        }
                        var cellframe = new Frame
                        {
                            HasShadow = false,
                            Margin = new Thickness(5, 10, 5, 0),
                            OutlineColor = Color.FromHex("#21184c"),
                            Padding = new Thickness(20)
                        };
                        grid.Children.Add(cellframe, 0, i);
                        var cellframeLayout = new Grid
                        {
                            VerticalOptions = LayoutOptions.Fill
                        };
                        var cellframeStackLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical
                        };
                        // Two star columns at 2:1 give the text two thirds of the card width and
                        // the tick one third.
                        cellframeLayout.ColumnDefinitions.Add(
                            new ColumnDefinition
                            {
                                Width = new GridLength(2, GridUnitType.Star)
                            });
                        cellframeLayout.ColumnDefinitions.Add(
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            });
                        cellframeLayout.Children.Add(cellframeStackLayout, 0, 0);
                        cellframe.Content = cellframeLayout;
                        var label = new Label
                        {
                            Text = items[i].TypeOfMedication
                        };
                        label.FontAttributes = FontAttributes.Bold;
                        var label1 = new Label { Text = Labeltext };
                        var label2 = new Label
                        {
                            Text = AppResources.lbl_Dosage + items[i].Dosage
                        };
                        var label3 = new Label
                        {
                            Text = AppResources.lbl_NoPills + items[i].NumberOfPills
                        };
                        var label4 = new Label
                        {
                            Text = AppResources.lbl_Amount + items[i].Amount + " " + items[i].AmountUnit
                        };
                        var label5 = new Label
                        {
                            Text = AppResources.lbl_Frequency + items[i].Frequency
                        };
                        var label6 = new Label
                        {
                            Text = AppResources.lbl_Instructions + items[i].Instructions
                        };

                        // `AutomationId` and `ClassId` carry this row's medication id and type.
                        // `BtnGiven_Clicked` reads them back from the tapped image.
                        var resultentryresult = new Image
                        {
                            Source = "checked_well.png",
                            HeightRequest = 40,
                            WidthRequest = 40,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            AutomationId = items[i].MedicationId,
                            ClassId = items[i].TypeOfMedication
                        };
                        resultentryresult.GestureRecognizers.Add(Given);
                        var unit2 = new Image
                        {
                            Source = "notchecked_well.png",
                            HeightRequest = 40,
                            WidthRequest = 40,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.Start
                        };

                        // Order matters: the name goes first and the status label (`label1`) goes
                        // last. `BtnGiven_Clicked` takes the last child of this stack as the label
                        // to update.
                        cellframeStackLayout.Children.Add(label);
                        label.FontAttributes = FontAttributes.Bold;
                        label.FontSize = 23;
                        // The time of day is shown only when present, as a short time string such
                        // as "9:30 AM".
                        if (!string.IsNullOrWhiteSpace(items[i].TimeofDay))
                        {
                            var Tod = DateTime.Parse(items[i].TimeofDay);
                            var newTod = Tod.ToString("t");
                            var labelTime = new Label { Text = newTod };
                            cellframeStackLayout.Children.Add(labelTime);
                        }
                        cellframeStackLayout.Children.Add(label2);
                        cellframeStackLayout.Children.Add(label3);
                        cellframeStackLayout.Children.Add(label4);
                        cellframeStackLayout.Children.Add(label5);
                        cellframeStackLayout.Children.Add(label6);
                        cellframeStackLayout.Children.Add(label1);
                        // Only medications not yet recorded get a tappable tick, so this path
                        // offers no undo.
                        if (checkedMedication == 0)
                        {
                            cellframeLayout.Children.Add(resultentryresult, 1, 0);
                        }
                    }
                }
                catch (Exception e)
                {
                    var v = e.GetBaseException();
                    Analytics.Client.Track(Settings.EmployeUUID,
                   "Exception",
                   new Segment.Model.Properties() {
                    { "Exception ", e.StackTrace },
                    { "Exception Message ",e.Message},
                    {"Exception Class ", "Medication_Form"}
                   });
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ",ex.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Opens `OtherComments` for the same shift, pushed on top of this page.
        /// </summary>
        private void ClockoutClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                Navigation.PushAsync(new OtherComments(indexValue));
            }
            catch (Exception e)
            {
                var message = e.GetBaseException();
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", e.StackTrace },
                { "Exception Message ",e.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Pushes the notifications page on top of this page.
        /// </summary>
        private void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ",ex.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Pushes `HomeWellness` for the same shift.
        /// </summary>
        void OnCancel(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new HomeWellness(indexValue));
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ",ex.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Wired to `btnWellness.Clicked` in the constructor; the body is empty.
        /// </summary>
        void btnAddWellness(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Replaces the app's main page with a new navigation stack rooted at `HomePage`. The
        /// current back history is dropped rather than popped.
        /// </summary>
        void OnClick(object sender, EventArgs e)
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
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ",ex.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Handles a tap on any card's tick or cross image. It finds the card's status label,
        /// copies the card's medication id and type into the shared fields, and then chooses an
        /// action from the image file name. A cross ("wrong.png") means the dose is recorded and
        /// the tap undoes it; anything else records it now.
        /// </summary>
        async void BtnGiven_Clicked(object sender, EventArgs e)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Click on Medication Given Button", new Properties() {
                {"User Email", Settings.Email}
            });
                // `sender` is the tapped `Image`, because each card's image carries the shared
                // `Given` recognizer.
                var cellframe = (Image)sender;
                Label recordedLabel = new Label();
                try
                {
                    // The image's parent is the card's inner grid, whose first child is the text
                    // stack added at card build time. The last child of that stack is the status
                    // label. If this lookup fails, the empty catch leaves `recordedLabel` as a new
                    // detached label, so later text changes are not shown on screen.
                    StackLayout stackLayout = (StackLayout)((Grid)cellframe.Parent).Children[0];
                    recordedLabel = (Label)stackLayout.Children[stackLayout.Children.Count - 1];

                }
                catch (Exception exception)
                {

                }
                medicationId = cellframe.AutomationId;
                strMedicationType = cellframe.ClassId;

                // Matches the file name inside the image source's text form. Server-loaded cards
                // for given medications are built with "wrong.png", and `CallServiceGiven`
                // switches to it after a successful save.
                if (cellframe.Source.ToString().Contains("wrong.png"))
                {
                    await Call_Undo_MedicStatus(recordedLabel, cellframe);
                }
                else
                {
                    await CallServiceGiven(recordedLabel, cellframe);
                }
            }
            catch (Exception g)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", g.StackTrace },
                { "Exception Message ",g.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Online loader, run in sequence on one `HttpClient`. It first posts the client and
        /// creator ids with the session token to the medication endpoint. It then posts only the
        /// appointment id to the given-medication endpoint. Cards are built only when the
        /// medication reply's code is "102". Any other code shows a not-found alert and pops this
        /// page.
        /// </summary>
        public async Task CallServiceGetData()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;
                // The client is disposed when the block ends, after both requests and the card
                // building have finished.
                using (var client = new HttpClient())
                {

                    var contentType = "application/json";
                    var urlGetData = Constants.baseUrl + Constants.getMedication;
                    var data = new JObject();
                    var jsonObject = new JObject();
                    // The first request body is built from `data`; `jsonObject`, which holds only
                    // the appointment id, becomes the second request body.
                    data.Add("CreatedBy", Shift_Summaries.shiftDetails_List[indexValue].loginUUID);
                    data.Add("careClientUUID", Shift_Summaries.shiftDetails_List[indexValue].uuid);
                    data.Add("jwtToken", Settings.SessionId);
                    jsonObject.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    var json = data.ToString();
                    var content = new StringContent(json, Encoding.UTF8, contentType);
                    var response = await client.PostAsync(urlGetData, content);

                    // A non-success HTTP status throws here and skips the second call. The outer
                    // catch hides the indicator, shows the message and logs it.
                    response.EnsureSuccessStatusCode();
                    var responseText = await response.Content.ReadAsStringAsync();
                    var urlGetData1 = Constants.baseUrl + Constants.getGivenMedication;
                    var json1 = jsonObject.ToString();
                    var content_1 = new StringContent(json1, Encoding.UTF8, contentType);
                    var response1 = await client.PostAsync(urlGetData1, content_1);
                    response1.EnsureSuccessStatusCode();
                    var responseText1 = await response1.Content.ReadAsStringAsync();
                    // `values` is the given-medication reply and `values1` is the medication list;
                    // the card loop walks `values1.list` and looks each entry up in `values.list`.
                    var values = JsonConvert.DeserializeObject<JsonResponse>(responseText1);
                    var values1 = JsonConvert.DeserializeObject<JsonResponseSaveFood>(responseText);
                    var ResponseCode = values1.ResponseCode;
                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    try
                    {
                        // A null `ResponseCode`, or a null `list` under a "102" reply, throws
                        // inside this try. The inner catch logs the error and shows its message.
                        if (ResponseCode.Equals("102"))
                        {
                            for (var i = 0; i < values1.list.Length; i++)
                            {
                                grid.RowDefinitions.Add(new RowDefinition
                                {
                                    Height = new GridLength(1, GridUnitType.Auto)
                                });

                                string Labeltext = "";

                                var checkedMedication = 0;
                                // Sets the status text and given flag by scanning the given list
                                // for this medication's id. A match with a given time sets
                                // "Recorded at …" and stops the scan. A match without a time is
                                // skipped. A non-match sets "Not given" but keeps scanning. For
                                // example, given list [B at 09:00, A at 09:30] for medication A:
                                // k=0 sets "Not given", then k=1 sets "Recorded at 9:30 AM". If
                                // the list is null or empty, the text stays empty and the card
                                // shows a tick.
                                if (values.list != null)
                                {
                                    for (var k = 0; k < values.list.Length; k++)
                                    {
                                        if (values1.list[i].medicationId == values.list[k].medicationId)
                                        {
                                            if (values.list[k].medicineGivenTime != null)
                                            {
                                                checkedMedication = 1;
                                                // `Convert.ToDateTime` parses with the current
                                                // culture and throws on text it cannot read. That
                                                // throw aborts the whole card loop through the inner
                                                // catch.
                                                var dtd = Convert.ToDateTime(values.list[k].medicineGivenTime);
                                                Labeltext = "Recorded at " + dtd.ToString("t");
                                                break;
                                            }
                                            else
                                            {
                                                continue;
                                            }

                                        }
                                        else
                                        {
                                            Labeltext = "Not given";
                                        }
                                    }
                                }
                                System.Diagnostics.Debug.WriteLine(values1.list[i].typeOfMedication + "\nTime of Day: " + values1.list[i].timeofDay + "\n" + values1.list[i].frequency);
                                var cellframe = new Frame
                                {
                                    HasShadow = false,
                                    Margin = new Thickness(5, 10, 5, 0),
                                    OutlineColor = Color.FromHex("#21184c"),
                                    Padding = new Thickness(20)
                                };
                                grid.Children.Add(cellframe, 0, i);
                                var cellframeLayout = new Grid
                                {
                                    VerticalOptions = LayoutOptions.Fill
                                };
                                var cellframeStackLayout = new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical
                                };
                                cellframeLayout.ColumnDefinitions.Add(
                                    new ColumnDefinition
                                    {
                                        Width = new GridLength(2, GridUnitType.Star)
                                    });
                                cellframeLayout.ColumnDefinitions.Add(
                                    new ColumnDefinition
                                    {
                                        Width = new GridLength(1, GridUnitType.Star)
                                    });
                                cellframeLayout.Children.Add(cellframeStackLayout, 0, 0);
                                cellframe.Content = cellframeLayout;
                                var label = new Label
                                {
                                    Text = values1.list[i].typeOfMedication
                                };
                                label.FontAttributes = FontAttributes.Bold;
                                var label1 = new Label { Text = Labeltext };
                                var label2 = new Label
                                {
                                    Text = AppResources.lbl_Dosage + values1.list[i].dosage
                                };
                                var label3 = new Label
                                {
                                    Text = AppResources.lbl_NoPills + values1.list[i].numberOfPills
                                };
                                var label4 = new Label
                                {
                                    Text = AppResources.lbl_Amount + values1.list[i].amount + " " + values1.list[i].amountUnit
                                };
                                var label5 = new Label
                                {
                                    Text = AppResources.lbl_Frequency + values1.list[i].frequency
                                };
                                var label6 = new Label
                                {
                                    Text = AppResources.lbl_Instructions + values1.list[i].instructions
                                };

                                // The image carries this medication's id and type for
                                // `BtnGiven_Clicked`. It starts as a tick and is switched to a
                                // cross below when the dose is already recorded.
                                var resultentryresult = new Image
                                {
                                    Source = "checked_well.png",
                                    HeightRequest = 40,
                                    WidthRequest = 40,
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    VerticalOptions = LayoutOptions.Start,
                                    AutomationId = values1.list[i].medicationId,
                                    ClassId = values1.list[i].typeOfMedication
                                };
                                resultentryresult.GestureRecognizers.Add(Given);
                                // Same child order as the offline loader: name, optional time,
                                // details, and the status label last, which `BtnGiven_Clicked`
                                // depends on.
                                cellframeStackLayout.Children.Add(label);
                                label.FontAttributes = FontAttributes.Bold;
                                label.FontSize = 23;
                                if (!string.IsNullOrWhiteSpace(values1.list[i].timeofDay))
                                {
                                    var TimeofDay = DateTime.Parse(values1.list[i].timeofDay);
                                    var newTimeofDay = TimeofDay.ToString("t");
                                    var labelTwotimeofDay = new Label { Text = newTimeofDay };
                                    cellframeStackLayout.Children.Add(labelTwotimeofDay);
                                }
                                cellframeStackLayout.Children.Add(label2);
                                cellframeStackLayout.Children.Add(label3);
                                cellframeStackLayout.Children.Add(label4);
                                cellframeStackLayout.Children.Add(label5);
                                cellframeStackLayout.Children.Add(label6);
                                cellframeStackLayout.Children.Add(label1);
                                // Unlike the offline loader, both states get an image: a tick to
                                // record, or a cross ("wrong.png") that the tap handler treats as
                                // undo.
                                if (checkedMedication == 0)
                                {
                                    cellframeLayout.Children.Add(resultentryresult, 1, 0);
                                }
                                else
                                {
                                    resultentryresult.Source = "wrong.png";
                                    cellframeLayout.Children.Add(resultentryresult, 1, 0);
                                }

                            }

                        }
                        else
                        {
                            // Shown when the medication reply's code is not "102"; after it is
                            // dismissed the page removes itself from the navigation stack.
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_medicationform_notFound, AppResources.alert_ok);

                            await Navigation.PopAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        var v = ex.GetBaseException();
                        Analytics.Client.Track(Settings.EmployeUUID,
                       "Exception",
                       new Segment.Model.Properties() {
                        { "Exception ", ex.StackTrace },
                        { "Exception Message ",ex.Message},
                        {"Exception Class ", "Medication_Form"}
                       });
                        await DisplayAlert(AppResources.alert_message, ex.Message, AppResources.alert_ok);
                    }
                }
            }
            catch (Exception e)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                await DisplayAlert(AppResources.alert_message, e.Message, AppResources.alert_ok);
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", e.StackTrace },
                { "Exception Message ",e.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Records the medication held in `medicationId` and `strMedicationType` as given now.
        /// `lbl` and `btn` are the card's status label and image. Online, it posts to the add
        /// endpoint and, on code "102", updates the label and swaps the image to a cross so the
        /// next tap undoes. Offline, it writes a local row, updates the label and hides the image.
        /// </summary>
        public async Task CallServiceGiven(Label lbl, Image btn)
        {
            try
            {
                // The time is taken once, so the value sent or stored and the time shown on the
                // label are the same.
                var timeS = DateTime.Now;
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {

                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";
                        var urlSaveData = Constants.baseUrl + Constants.addMedication;
                        var data1 = new JObject();
                        data1.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        data1.Add("medicationId", medicationId);
                        data1.Add("TypeOfMedication", strMedicationType);
                        data1.Add("jwtToken", Settings.SessionId);
                        // Json.NET stores the `DateTime` as a date value, which is written in ISO
                        // 8601 form in the request body.
                        data1.Add("medicineGivenTime", timeS);
                        var json = data1.ToString();
                        var content = new StringContent(json, Encoding.UTF8, contentType);
                        var response = await client.PostAsync(urlSaveData, content);
                        response.EnsureSuccessStatusCode();
                        var responseText = await response.Content.ReadAsStringAsync();
                        var values = JsonConvert.DeserializeObject<JsonResponseSaveFood>(responseText);
                        var statusCode = values.ResponseCode;

                        // The indicator is hidden once a response has been received and
                        // parsed. If the request throws, the catch hides the indicator, shows
                        // an alert and logs the error.
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;

                        if (statusCode.Equals("102"))
                        {
                            // For example, a dose recorded at 14:05 shows `lbl_RecordedAT`
                            // followed by "02:05 PM".
                            lbl.Text = AppResources.lbl_RecordedAT + timeS.ToString("hh:mm tt");
                            btn.Source = "wrong.png";
                        }
                        else
                        {
                            // Any other code leaves the label and image unchanged and shows the
                            // server's message.
                            await DisplayAlert(AppResources.alert_message, values.ResponseMessage, AppResources.alert_ok);
                        }
                    }
                }
                else
                {
                    // The offline row uses the same fields as the online body. `Status` holds the
                    // local time string, which `CallOfflineData` later parses back as the recorded
                    // time.
                    var medication = new MedicationTable
                    {
                        AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        MedicationId = medicationId,
                        TypeOfMedication = strMedicationType,
                        JwtToken = Settings.SessionId,
                        Status = timeS.ToString()
                    };
                    await dbOffline.AddMedications(medication);
                    lbl.Text = AppResources.lbl_RecordedAT + timeS.ToString("hh:mm tt");
                    // Hiding the image removes the tap target, so an offline record cannot be
                    // tapped again or undone from this page.
                    btn.IsVisible = false;
                }
            }
            catch (Exception e)
            {
                // Shared failure path for both the online and offline branches: hide the
                // indicator, show the exception message and log it.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                await DisplayAlert(AppResources.alert_message, e.Message, AppResources.alert_ok);
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", e.StackTrace },
                { "Exception Message ",e.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Undoes a recorded dose for the medication in `medicationId` by posting to the delete
        /// endpoint with the caregiver UUID as CreatedBy. On code "102" the label shows
        /// `lbl_NotGiven` and the image returns to the tick, so the next tap records again. A
        /// request is made only when the device reports internet access.
        /// </summary>
        public async Task Call_Undo_MedicStatus(Label lbl, Image btn)
        {
            try
            {
                // `timeS` is captured but is not part of the delete request body.
                var timeS = DateTime.Now;
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    using (var client = new HttpClient())
                    {
                        var contentType = "application/json";
                        var urlSaveData = Constants.baseUrl + Constants.deleteMedication;
                        var data1 = new JObject();
                        data1.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        data1.Add("medicationId", medicationId);
                        data1.Add("jwtToken", Settings.SessionId);
                        data1.Add("CreatedBy", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID);
                        var json = data1.ToString();
                        var content = new StringContent(json, Encoding.UTF8, contentType);
                        var response = await client.PostAsync(urlSaveData, content);
                        response.EnsureSuccessStatusCode();
                        var responseText = await response.Content.ReadAsStringAsync();
                        var values = JsonConvert.DeserializeObject<JsonResponseSaveFood>(responseText);
                        var statusCode = values.ResponseCode;
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;
                        // Any other code keeps the cross and the recorded label, and shows the
                        // server's message under the medication title.
                        if (statusCode.Equals("102"))
                        {
                            lbl.Text = AppResources.lbl_NotGiven;
                            btn.Source = "checked_well.png";
                        }
                        else
                        {
                            await DisplayAlert(AppResources.medication_Title, values.ResponseMessage, AppResources.alert_ok);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
               "Exception",
               new Segment.Model.Properties() {
                { "Exception ", e.StackTrace },
                { "Exception Message ",e.Message},
                {"Exception Class ", "Medication_Form"}
               });
            }
        }

        /// <summary>
        /// Reply shape used for the medication list and for the add and delete replies. Only the
        /// medication-list reply has its `list` read; the add and delete paths read just the code
        /// and message.
        /// </summary>
        private class JsonResponseSaveFood
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public MedicationList_Model[] list { get; set; }

        }

        /// <summary>
        /// Reply shape for the given-medication request. `list` is matched against the medication
        /// list by `medicationId`, and may be null.
        /// </summary>
        private class JsonResponse
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public GivenMedicationList[] list { get; set; }
        }

        /// <summary>
        /// One given-medication entry. `medicineGivenTime` is read as text and parsed with
        /// `Convert.ToDateTime`. A null value makes the matching loop skip the entry, so on its own
        /// it does not mark the card as given.
        /// </summary>
        public class GivenMedicationList
        {
            public string medicationId { get; set; }
            public string medicineGivenTime { get; set; }
        }
    }
}
