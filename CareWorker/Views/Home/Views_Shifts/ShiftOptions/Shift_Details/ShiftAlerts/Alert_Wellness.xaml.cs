/*
 * Builds, in code, a wellness alert form for one shift from Shift_Summaries.shiftDetails_List,
 * fills it with alerts already on record and saves the caregiver's answers. The constructor that
 * takes an index builds several parts: a header with client photo, name and times, plus a
 * clock-out link outside facility shifts; eight yes/no switches, each paired with a hidden note
 * entry; a general notes box; and a Save button. It then starts getProfile without awaiting it.
 * getProfile and ReadyBtn_Clicked both branch on network access: online they post JSON to the
 * server, offline they read from or write to the local database through dbOffline.
 * switcher_Toggled keeps each note entry's visibility in step with its switch, and every handler
 * reads the shared static indexValue, so the constructor must set it before any of them runs.
 */
using CareWorker.Data;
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
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.ShiftAlerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alert_Wellness : ContentPage
    {
        /// <summary>
        /// Local database handle from DBConnection.DefaultManager; getProfile reads stored alerts
        /// through it and ReadyBtn_Clicked writes them when there is no internet access.
        /// </summary>
        CareWorker.LocalDB.DBConnection dbOffline;
        /// <summary>
        /// Question labels. The digit ties each label to the switch with the same digit and to one
        /// note entry: 1 entryInjury, 2 entryHospital, 3 entryCondition, 4 entryAssist, 5
        /// entryCombative, 6 entryWoken, 7 entryRequire, 8 entryIsHosp. The on-screen order differs
        /// from the digit order; see the grid placement in the constructor.
        /// </summary>
        Label label1;
        Label label2;
        Label label3;
        Label label4;
        Label label5;
        Label label6;
        Label label7;
        Label label8;
        /// <summary>
        /// General notes box for the whole alert, sent as notes; unlike the other entries it is
        /// never hidden.
        /// </summary>
        Entry entryBox;
        /// <summary>
        /// Per-question note entries, hidden until their switch is on; their text is only saved for
        /// switches that are on.
        /// </summary>
        Entry entryInjury;
        Entry entryHospital;
        Entry entryCondition;
        Entry entryAssist;
        Entry entryCombative;
        Entry entryWoken;
        Entry entryRequire;
        Entry entryIsHosp;
        /// <summary>
        /// Yes/no switches. A switch that is on is what marks its question as yes when saving, and
        /// getProfile turns them on for yes answers on record.
        /// </summary>
        Switch switch1;
        Switch switch2;
        Switch switch3;
        Switch switch4;
        Switch switch5;
        Switch switch6;
        Switch switch7;
        Switch switch8;
        /// <summary>
        /// Index into Shift_Summaries.shiftDetails_List for the shift this page shows. It is
        /// static, so every Alert_Wellness instance shares one value, and the handlers read it when
        /// they run, not when their page was built.
        /// </summary>
        public static int indexValue;
        /// <summary>
        /// Tap handler for the clock-out row; created with every page but only attached to a view
        /// in the non-facility header.
        /// </summary>
        TapGestureRecognizer clockOutTap = new TapGestureRecognizer();
        /// <summary>
        /// Only inflates the XAML and gets the database handle. None of the header, switches,
        /// entries or Save button is built and indexValue is not set, so the control fields above
        /// stay null on this path.
        /// </summary>
        public Alert_Wellness()
        {
            try
            {
                InitializeComponent();
                dbOffline = CareWorker.LocalDB.DBConnection.DefaultManager;

            }
            catch (Exception ex)
            {
                // Errors are reported to Segment as an Exception event under the employee UUID,
                // with stack trace, message and class name; the same pattern repeats in every
                // handler below and nothing is rethrown.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }

        }

        /// <summary>
        /// Builds the whole form in code. index picks the shift in
        /// Shift_Summaries.shiftDetails_List and must be valid for that list, because the header
        /// and getProfile index into it; an out-of-range value or an unparsable time lands in the
        /// catch below and leaves the page part-built.
        /// </summary>
        public Alert_Wellness(int index)
        {
            try
            {
                // Pages pushed on top of this one show Back as their back button text.
                NavigationPage.SetBackButtonTitle(this, "Back");

                InitializeComponent();

                dbOffline = CareWorker.LocalDB.DBConnection.DefaultManager;
                // Records a screen view for analytics under the employee UUID.
                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Alert Screen", new Segment.Model.Properties { { "type", "Caregiver App" }, });


                // Set before anything reads the shift list or any handler can fire, since every
                // later step goes through indexValue.
                indexValue = index;

                // Subscribed for every instance, although the recognizer only receives taps in the
                // non-facility header further down.
                clockOutTap.Tapped += ClockoutClicked;

                StackLayout sl = new StackLayout();

                // sl holds the banner image and the client header; it goes into parent first, so
                // it stays above the form frame and the Save row added later.
                parent.Children.Add(sl);
                Image BackImage = new Image
                {
                    Source = "hospital_well.png",
                    HeightRequest = 170,
                    WidthRequest = 100,
                    Aspect = Aspect.Fill,
                };
                sl.Children.Add(BackImage);

                // Flag read once here. The two branches below differ only in avatar size and in
                // whether a clock-out row is added. Exactly one of them runs and each ends by
                // hiding BackImage, so the banner stays hidden unless an exception stops the
                // constructor first.
                bool isfacShift = Options_Screen.isFacilityShift;

                if (isfacShift == true)
                {
                    // Starts hidden and is shown at the end of the branch, after its children are
                    // in place.
                    Grid gridHeader2 = new Grid
                    {
                        Margin = new Thickness(20, 20, 20, 0),
                        IsVisible = false
                    };
                    sl.Children.Add(gridHeader2);

                    gridHeader2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) });
                    gridHeader2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    gridHeader2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    // startTime and endTime are parsed with DateTime.Parse in the current culture
                    // and shown as 12-hour times: a start of 14:30 and an end of 18:00 give " From
                    // 02:30 PM To 06:00 PM" in an English culture. A string Parse cannot read
                    // throws and ends the constructor in its catch.
                    Label Time_Label = new Label
                    {
                        Text = " From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") + " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt"),
                        TextColor = Color.Black,
                        FontSize = 15
                    };

                    Label CareClientName_label = new Label
                    {
                        Text = Shift_Summaries.shiftDetails_List[indexValue].careClientName,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    };
                    // Overrides the named medium size set just above, so the name renders at size
                    // 20.
                    CareClientName_label.FontSize = 20;

                    string picUrl = "";

                    // Falls back to the bundled image name when the shift has no photo URL.
                    if (!String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                    {
                        picUrl = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    }
                    else
                    {
                        picUrl = "sample_User.png";
                    }

                    ImageSource imgSource = "sample_User.png";

                    try
                    {
                        // new Uri needs an absolute URI. For the fallback "sample_User.png", or
                        // any other relative or malformed value, it throws UriFormatException, and
                        // the catch loads the bundled image instead; a blank imgUrl reaches the
                        // placeholder through this exception.
                        imgSource = ImageSource.FromUri(new Uri(picUrl));

                    }
                    catch (Exception e)
                    {
                        imgSource = "sample_User.png";
                    }

                    // A corner radius of half the 60 size, together with clipping, crops the photo
                    // into a circle.
                    Frame fr = new Frame
                    {
                        CornerRadius = 30,
                        HeightRequest = 60,
                        WidthRequest = 60,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = 0,
                        IsClippedToBounds = true
                    };

                    Image img;
                    img = new Image
                    {
                        Source = imgSource,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };

                    fr.Content = img;


                    // st2 stacks the name, the time and an empty horizontal row st3 in the grid's
                    // second column.
                    StackLayout st2 = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand

                    };
                    StackLayout st3 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };



                    st2.Children.Add(CareClientName_label);
                    st2.Children.Add(Time_Label);
                    st2.Children.Add(st3);
                    // Details go in column 1 and the avatar in column 0, so the photo sits left of
                    // the name and times.
                    gridHeader2.Children.Add(st2, 1, 0);
                    gridHeader2.Children.Add(fr, 0, 0);
                    gridHeader2.IsVisible = true;
                    BackImage.IsVisible = false;
                }
                // Non-facility shifts get the same header with a larger avatar plus a clock-out
                // row.
                if (isfacShift == false)
                {
                    Grid gridHeader = new Grid
                    {
                        Margin = new Thickness(20, 20, 20, 0),
                        IsVisible = false
                    };

                    sl.Children.Add(gridHeader);

                    StackLayout headerStackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(0, 0, 5, 20),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    };

                    // Added to sl after the grid, so the clock-out row appears below the client
                    // header, pushed to the right.
                    sl.Children.Add(headerStackLayout);

                    // The tap covers the whole row, icon and label alike, and leads to
                    // ClockoutClicked.
                    headerStackLayout.GestureRecognizers.Add(clockOutTap);
                    // Checkout Img
                    Image Checkout_Icon = new Image
                    {
                        Source = "checkout_well.png",
                        WidthRequest = 30,
                        HeightRequest = 30,
                    };
                    headerStackLayout.Children.Add(Checkout_Icon);

                    Label Checkout = new Label
                    {
                        Text = CareWorker.Resources.AppResources.lbl_clockout,
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(5, 0, 25, 0),
                        FontSize = 25,
                        TextColor = Color.FromHex("#393f4d"),
                    };
                    headerStackLayout.Children.Add(Checkout);

                    gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) });
                    gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    gridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    Label Time_Label = new Label
                    {
                        Text = " From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") + " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt"),
                        TextColor = Color.Black,
                        FontSize = 15
                    };

                    Label CareClientName_label = new Label
                    {
                        Text = Shift_Summaries.shiftDetails_List[indexValue].careClientName,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    };
                    CareClientName_label.FontSize = 20;



                    string picUrl = "";

                    if (!String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                    {
                        picUrl = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    }
                    else
                    {
                        picUrl = "sample_User.png";
                    }

                    ImageSource imgSource = "sample_User.png";

                    try
                    {
                        // Same fallback as the facility header: a relative or bad URL throws and
                        // the bundled image is used.
                        imgSource = ImageSource.FromUri(new Uri(picUrl));

                    }
                    catch (Exception e)
                    {
                        imgSource = "sample_User.png";
                    }

                    // Radius 50 on a 100 square gives the same circular crop at a larger size.
                    Frame fr = new Frame
                    {
                        CornerRadius = 50,
                        HeightRequest = 100,
                        WidthRequest = 100,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = 0,
                        IsClippedToBounds = true
                    };

                    Image img;
                    img = new Image
                    {
                        Source = imgSource,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };

                    fr.Content = img;


                    StackLayout st2 = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand

                    };
                    StackLayout st3 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal
                    };



                    st2.Children.Add(CareClientName_label);
                    st2.Children.Add(Time_Label);
                    st2.Children.Add(st3);

                    gridHeader.Children.Add(st2, 1, 0);
                    gridHeader.Children.Add(fr, 0, 0);
                    gridHeader.IsVisible = true;
                    BackImage.IsVisible = false;
                }


                // Form grid: column 0 is auto-sized for labels and entries, column 1 is fixed at
                // 50 for the switches. It sits in a ScrollView inside a bordered frame so the list
                // of questions can scroll.
                Grid grid = new Grid
                {
                    Margin = 10,
                    VerticalOptions = LayoutOptions.Fill
                };
                Frame tabFrame = new Frame
                {
                    Margin = 10,
                    Padding = 0,
                    BorderColor = Color.Black,
                    HasShadow = false,
                    Content = new ScrollView
                    {
                        Content = grid,
                        VerticalOptions = LayoutOptions.Fill
                    }
                };

                // Added after sl, so the form appears below the header.
                parent.Children.Add(tabFrame);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                // Auto rows for the question pairs: each question puts its label on an even row
                // and its note entry on the odd row below.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // Texts come from AppResources, so wording changes go there; labels are matched to
                // switches by digit, not by screen position.
                label1 = new Label { Text = CareWorker.Resources.AppResources.lbl_ClientNoInjury };
                label1.TextColor = Color.Black;
                label2 = new Label { Text = CareWorker.Resources.AppResources.lbl_ClientHospital };
                label2.TextColor = Color.Black;
                label3 = new Label { Text = CareWorker.Resources.AppResources.lbl_ClientConditionChange };
                label3.TextColor = Color.Black;
                label4 = new Label { Text = CareWorker.Resources.AppResources.lbl_CGInjuredAssist };
                label4.TextColor = Color.Black;
                label5 = new Label { Text = CareWorker.Resources.AppResources.lbl_CGInjuredCombative };
                label5.TextColor = Color.Black;
                label6 = new Label { Text = CareWorker.Resources.AppResources.lbl_WokenUp };
                label6.TextColor = Color.Black;
                label7 = new Label { Text = CareWorker.Resources.AppResources.lbl_ReqSchedule };
                label7.TextColor = Color.Black;
                label8 = new Label { Text = CareWorker.Resources.AppResources.lbl_ClientHospitalized };
                label8.TextColor = Color.Black;

                entryBox = new Entry
                {
                    Placeholder = CareWorker.Resources.AppResources.placeHolder_Whappen
                };
                // Note entries start with no text; the save code tests them with
                // IsNullOrWhiteSpace, so blank or whitespace-only notes are never sent or stored.
                entryInjury = new Entry { };
                entryHospital = new Entry { };
                entryCondition = new Entry { };
                entryAssist = new Entry { };
                entryCombative = new Entry { };
                entryWoken = new Entry { };
                entryRequire = new Entry { };
                entryIsHosp = new Entry { };


                // Screen order from the top is combative (5), assist (4), no injury (1), hospital
                // (2), hospitalized (8), schedule (7), condition (3), woken (6). Each note entry
                // spans both columns so it runs under the switch, and starts hidden until
                // switcher_Toggled shows it.
                grid.Children.Add(label5, 0, 0);
                grid.Children.Add(entryCombative, 0, 1);
                Grid.SetColumnSpan(entryCombative, 2);
                entryCombative.IsVisible = false;



                grid.Children.Add(label4, 0, 2);
                grid.Children.Add(entryAssist, 0, 3);
                Grid.SetColumnSpan(entryAssist, 2);
                entryAssist.IsVisible = false;

                grid.Children.Add(label1, 0, 4);
                grid.Children.Add(entryInjury, 0, 5);
                Grid.SetColumnSpan(entryInjury, 2);
                entryInjury.IsVisible = false;



                grid.Children.Add(label2, 0, 6);
                grid.Children.Add(entryHospital, 0, 7);
                Grid.SetColumnSpan(entryHospital, 2);
                entryHospital.IsVisible = false;

                grid.Children.Add(label8, 0, 8);
                grid.Children.Add(entryIsHosp, 0, 9);
                Grid.SetColumnSpan(entryIsHosp, 2);
                entryIsHosp.IsVisible = false;

                grid.Children.Add(label7, 0, 10);
                grid.Children.Add(entryRequire, 0, 11);
                Grid.SetColumnSpan(entryRequire, 2);
                entryRequire.IsVisible = false;

                grid.Children.Add(label3, 0, 12);
                grid.Children.Add(entryCondition, 0, 13);
                Grid.SetColumnSpan(entryCondition, 2);
                entryCondition.IsVisible = false;

                grid.Children.Add(label6, 0, 14);
                grid.Children.Add(entryWoken, 0, 15);
                Grid.SetColumnSpan(entryWoken, 2);
                entryWoken.IsVisible = false;

                // The general notes box follows the last pair, in row 16, and is never hidden.
                grid.Children.Add(entryBox, 0, 16);
                Grid.SetColumnSpan(entryBox, 2);

                switch1 = new Switch();
                switch2 = new Switch();
                switch3 = new Switch();
                switch4 = new Switch();
                switch5 = new Switch();
                switch6 = new Switch();
                switch7 = new Switch();
                switch8 = new Switch();

                // Each switch sits in column 1 on its label's row: switch5 row 0, switch4 row 2,
                // switch1 row 4, switch2 row 6, switch8 row 8, switch7 row 10, switch3 row 12,
                // switch6 row 14.
                grid.Children.Add(switch5, 1, 0);
                grid.Children.Add(switch4, 1, 2);
                grid.Children.Add(switch1, 1, 4);
                grid.Children.Add(switch2, 1, 6);
                grid.Children.Add(switch8, 1, 8);
                grid.Children.Add(switch7, 1, 10);
                grid.Children.Add(switch3, 1, 12);
                grid.Children.Add(switch6, 1, 14);

                // All eight share one handler that re-evaluates every switch, so the handler does
                // not need to know which one fired.
                switch1.Toggled += switcher_Toggled;
                switch2.Toggled += switcher_Toggled;
                switch3.Toggled += switcher_Toggled;
                switch4.Toggled += switcher_Toggled;
                switch5.Toggled += switcher_Toggled;
                switch6.Toggled += switcher_Toggled;
                switch7.Toggled += switcher_Toggled;
                switch8.Toggled += switcher_Toggled;

                // Bottom area holding the Save button; EndAndExpand pushes it to the foot of
                // parent, below the form frame.
                StackLayout fl = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                StackLayout stlay = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(3),
                };
                fl.Padding = new Thickness(3);
                entryBox.HeightRequest = 40;
                fl.Children.Add(stlay);
                parent.Children.Add(fl);

                // ReadyBtn_Clicked performs the save when this button is tapped.
                Button ReadyBtn = (new Button { Text = CareWorker.Resources.AppResources.btn_Save, TextColor = Color.White, FontAttributes = FontAttributes.Bold, FontSize = 15 });
                ReadyBtn.BackgroundColor = Color.FromHex("#393f4d");

                stlay.Children.Add(ReadyBtn);
                ReadyBtn.Clicked += ReadyBtn_Clicked;
                ReadyBtn.HorizontalOptions = LayoutOptions.FillAndExpand;
                // getProfile is async void and not awaited: it runs until its first await and
                // finishes after the constructor returns, so the switches and entries must already
                // exist here. Turning switches on inside it fires switcher_Toggled, which is
                // subscribed just above.
                getProfile();
                // The badge showing Settings.badgeCount goes on the second toolbar item through
                // the platform IToolbarItemBadgeService.
                if (this.ToolbarItems.Count > 0)
                    DependencyService.Get<Interfaces.IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }
        }

        /// <summary>
        /// Recomputes the visibility of all eight note entries from their switches, whichever
        /// sender fired. Hiding an entry does not clear its text, so a note typed before switching
        /// off reappears when the switch goes back on; while the switch is off, the save code skips
        /// that note.
        /// </summary>
        private void switcher_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                // switch1 shows entryInjury; the remaining blocks follow the same digit mapping
                // given on the label fields.
                if (switch1.IsToggled)
                {
                    entryInjury.IsVisible = true;
                }
                else
                {
                    entryInjury.IsVisible = false;
                }

                if (switch2.IsToggled)
                {
                    entryHospital.IsVisible = true;
                }
                else
                {
                    entryHospital.IsVisible = false;
                }

                if (switch3.IsToggled)
                {
                    entryCondition.IsVisible = true;
                }
                else
                {
                    entryCondition.IsVisible = false;
                }

                if (switch4.IsToggled)
                {
                    entryAssist.IsVisible = true;
                }
                else
                {
                    entryAssist.IsVisible = false;
                }

                if (switch5.IsToggled)
                {
                    entryCombative.IsVisible = true;
                }
                else
                {
                    entryCombative.IsVisible = false;
                }

                if (switch6.IsToggled)
                {
                    entryWoken.IsVisible = true;
                }
                else
                {
                    entryWoken.IsVisible = false;
                }

                if (switch7.IsToggled)
                {
                    entryRequire.IsVisible = true;
                }
                else
                {
                    entryRequire.IsVisible = false;
                }

                if (switch8.IsToggled)
                {
                    entryIsHosp.IsVisible = true;
                }
                else
                {
                    entryIsHosp.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }
        }

        /// <summary>
        /// Opens OtherComments for the current shift. The facility branch also passes
        /// Options_Screen.fac_shiftId; the flag is read at tap time. On this page the tap is only
        /// attached in the non-facility header.
        /// </summary>
        void ClockoutClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                if (Options_Screen.isFacilityShift == true)
                {
                    Navigation.PushAsync(new OtherComments(Options_Screen.fac_shiftId, indexValue));
                }
                else
                {
                    Navigation.PushAsync(new OtherComments(indexValue));
                }
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }
        }

        /// <summary>
        /// Pushes Notification_Form onto the navigation stack, so Back returns to this page.
        /// </summary>
        void OnCancel(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }
        }
        /// <summary>
        /// Replaces the app's MainPage with a new NavigationPage rooted at HomePage, which drops
        /// the current navigation stack, this page included, so Back cannot return here. The bar
        /// colour matches the dark colour used for the clock-out label and the Save button.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {

                App.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }
        }

        /// <summary>
        /// Loads alerts already recorded for the shift's appointment and sets the form from them:
        /// online from the server, otherwise from the local table. It only turns switches on and
        /// fills text. A question answered anything but exactly "yes" leaves its switch as it is.
        /// With several records, a yes from any one of them sticks, and later records overwrite
        /// notes read from earlier ones.
        /// </summary>
        private async void getProfile()
        {
            try
            {
                // Only full internet access counts as online; limited or constrained access takes
                // the local-database branch.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // The loading indicator is shown only on the online path; both paths hide it
                    // at the end.
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    using (HttpClient client = new HttpClient())
                    {
                        string mContentType = "application/json";
                        JObject parameter = new JObject();

                        // The request body is a JSON object of the form {"appointmentId": ...,
                        // "jwtToken": ...}; the session token from Settings.SessionId travels in
                        // the body, not in a header.
                        parameter.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        parameter.Add("jwtToken", Utils.Settings.SessionId);

                        HttpResponseMessage response = await client.PostAsync(Constants.baseUrl + Constants.getClientsShiftAlerts, new StringContent(parameter.ToString(), Encoding.UTF8, mContentType));
                        // A non-success HTTP status throws here and goes to the outer catch, which
                        // hides the indicator and logs.
                        response.EnsureSuccessStatusCode();

                        var ResponseUserLogin = await response.Content.ReadAsStringAsync();

                        // Deserializes into the nested JsonResponselogin shape. A null result or a
                        // missing ResponseCode throws on the next line and is handled by the outer
                        // catch.
                        JsonResponselogin jsonResponselogin = JsonConvert.DeserializeObject<JsonResponselogin>(ResponseUserLogin);

                        // Only "102" is treated as success; any other code leaves the form
                        // untouched and just hides the indicator.
                        if (jsonResponselogin.ResponseCode.Equals("102"))
                        {
                            // Errors while filling the form are swallowed here without logging, so
                            // the flow still reaches the indicator reset after the using block.
                            try
                            {
                                if (jsonResponselogin.dataList != null)
                                {
                                    foreach (GetAlerts data in jsonResponselogin.dataList)
                                    {

                                        // string.Equals is ordinal and case-sensitive: "yes" turns
                                        // switch1 on, while "Yes" or "true" does not. Setting
                                        // IsToggled raises Toggled, so switcher_Toggled already
                                        // shows entryInjury; the lines below fill its text when a
                                        // note exists.
                                        if (data.clientFellNoInjury != null && data.clientFellNoInjury.Equals("yes"))
                                        {
                                            switch1.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.clientFellNoInjuryNotes))
                                            {
                                                entryInjury.IsVisible = true;
                                                entryInjury.Text = data.clientFellNoInjuryNotes;
                                            }


                                        }
                                        // The same rule repeats for each question using the digit
                                        // mapping: 2 hospital, 3 condition, 4 assist, 5 combative,
                                        // 6 woken, 7 schedule, 8 hospitalized.
                                        if (data.clientFellTakenToHospital != null && data.clientFellTakenToHospital.Equals("yes"))
                                        {
                                            switch2.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.clientFellTakenToHospitalNotes))
                                            {
                                                entryHospital.IsVisible = true;
                                                entryHospital.Text = data.clientFellTakenToHospitalNotes;
                                            }

                                        }
                                        if (data.clientConditionHasChanged != null && data.clientConditionHasChanged.Equals("yes"))
                                        {
                                            switch3.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.clientConditionHasChangedNotes))
                                            {
                                                entryCondition.IsVisible = true;
                                                entryCondition.Text = data.clientConditionHasChangedNotes;
                                            }

                                        }
                                        if (data.caregiverInjuredWhileAssesstigClient != null && data.caregiverInjuredWhileAssesstigClient.Equals("yes"))
                                        {
                                            switch4.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.caregiverInjuredWhileAssesstigClientNotes))
                                            {
                                                entryAssist.IsVisible = true;
                                                entryAssist.Text = data.caregiverInjuredWhileAssesstigClientNotes;
                                            }


                                        }
                                        if (data.caregiverInjuredByCombativeClient != null && data.caregiverInjuredByCombativeClient.Equals("yes"))
                                        {
                                            switch5.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.caregiverInjuredByCombativeClientNotes))
                                            {
                                                entryCombative.IsVisible = true;
                                                entryCombative.Text = data.caregiverInjuredByCombativeClientNotes;
                                            }


                                        }
                                        if (data.wokenUpToProvaideCare != null && data.wokenUpToProvaideCare.Equals("yes"))
                                        {
                                            switch6.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.wokenUpToProvaideCareNotes))
                                            {
                                                entryWoken.IsVisible = true;
                                                entryWoken.Text = data.wokenUpToProvaideCareNotes;
                                            }


                                        }
                                        if (data.clientRequireScheduleChange != null && data.clientRequireScheduleChange.Equals("yes"))
                                        {
                                            switch7.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.clientRequireScheduleChangeNotes))
                                            {
                                                entryRequire.IsVisible = true;
                                                entryRequire.Text = data.clientRequireScheduleChangeNotes;
                                            }


                                        }
                                        if (data.clientIsHospitalized != null && data.clientIsHospitalized.Equals("yes"))
                                        {
                                            switch8.IsToggled = true;

                                            if (!string.IsNullOrWhiteSpace(data.clientIsHospitalizedNotes))
                                            {
                                                entryIsHosp.IsVisible = true;
                                                entryIsHosp.Text = data.clientIsHospitalizedNotes;
                                            }


                                        }
                                        // Any non-null notes value replaces the box text, even an
                                        // empty string; with several records the last one wins.
                                        if (data.notes != null)
                                        {
                                            entryBox.Text = data.notes;
                                        }



                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
                else
                {
                    // Offline read of the local rows for the same appointment id. The column names
                    // mirror the server fields in PascalCase and are checked with the same exact
                    // "yes" rule.
                    var responseOffline = await dbOffline.GetAlerts(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    List<CareWorker.LocalDB.Tables.Alerts_Table> mList = responseOffline.ToList();

                    foreach (var item in mList)
                    {

                        if (item.ClientFellNoInjury != null && item.ClientFellNoInjury.Equals("yes"))
                        {
                            switch1.IsToggled = true;
                            if (!string.IsNullOrWhiteSpace(item.ClientFellNoInjuryNotes))
                            {
                                entryInjury.IsVisible = true;
                                entryInjury.Text = item.ClientFellNoInjuryNotes;
                            }



                        }
                        if (item.ClientFellTakenToHospital != null && item.ClientFellTakenToHospital.Equals("yes"))
                        {
                            switch2.IsToggled = true;
                            if (!string.IsNullOrWhiteSpace(item.ClientFellTakenToHospitalNotes))
                            {
                                entryHospital.IsVisible = true;
                                entryHospital.Text = item.ClientFellTakenToHospitalNotes;
                            }

                        }
                        if (item.ClientConditionHasChanged != null && item.ClientConditionHasChanged.Equals("yes"))
                        {
                            switch3.IsToggled = true;

                            if (!string.IsNullOrWhiteSpace(item.ClientConditionHasChangedNotes))
                            {
                                entryCondition.IsVisible = true;
                                entryCondition.Text = item.ClientConditionHasChangedNotes;
                            }


                        }
                        if (item.CaregiverInjuredWhileAssesstigClient != null && item.CaregiverInjuredWhileAssesstigClient.Equals("yes"))
                        {
                            switch4.IsToggled = true;

                            if (!string.IsNullOrWhiteSpace(item.CaregiverInjuredWhileAssesstigClientNotes))
                            {
                                entryAssist.IsVisible = true;
                                entryAssist.Text = item.CaregiverInjuredWhileAssesstigClientNotes;
                            }

                        }
                        if (item.CaregiverInjuredByCombativeClient != null && item.CaregiverInjuredByCombativeClient.Equals("yes"))
                        {
                            switch5.IsToggled = true;

                            if (!string.IsNullOrWhiteSpace(item.CaregiverInjuredByCombativeClientNotes))
                            {
                                entryCombative.IsVisible = true;
                                entryCombative.Text = item.CaregiverInjuredByCombativeClientNotes;
                            }


                        }
                        if (item.WokenUpToProvaideCare != null && item.WokenUpToProvaideCare.Equals("yes"))
                        {
                            switch6.IsToggled = true;

                            if (!string.IsNullOrWhiteSpace(item.WokenUpToProvaideCareNotes))
                            {
                                entryWoken.IsVisible = true;
                                entryWoken.Text = item.WokenUpToProvaideCareNotes;
                            }


                        }
                        if (item.ClientRequireScheduleChange != null && item.ClientRequireScheduleChange.Equals("yes"))
                        {
                            switch7.IsToggled = true;
                            if (!string.IsNullOrWhiteSpace(item.ClientRequireScheduleChangeNotes))
                            {
                                entryRequire.IsVisible = true;
                                entryRequire.Text = item.ClientRequireScheduleChangeNotes;
                            }


                        }
                        if (item.ClientIsHospitalized != null && item.ClientIsHospitalized.Equals("yes"))
                        {
                            switch8.IsToggled = true;

                            if (!string.IsNullOrWhiteSpace(item.ClientIsHospitalizedNotes))
                            {
                                entryIsHosp.IsVisible = true;
                                entryIsHosp.Text = item.ClientIsHospitalizedNotes;
                            }


                        }
                        // As online, a non-null Notes value, even an empty one, overwrites the
                        // box.
                        if (item.Notes != null)
                        {
                            entryBox.Text = item.Notes;
                        }

                    }

                }

                // Hides the indicator on both paths and is also reached after the inner catch;
                // when the outer catch runs, it does its own reset instead.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
            }
        }


        /// <summary>
        /// Saves the form. Online it posts the answers and shows a result alert; offline it writes
        /// one Alerts_Table row through dbOffline and shows the success alert. Only switches that
        /// are on are written, each as "yes" plus its note when that entry has non-blank text; a
        /// switch that is off sends or stores nothing for its question.
        /// </summary>
        private async void ReadyBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                var current = Connectivity.NetworkAccess;
                if (current.Equals(NetworkAccess.Internet))
                {

                    // The indicator stays up while the result alert is displayed, since it is
                    // hidden only after DisplayAlert has been awaited.
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    using (HttpClient client = new HttpClient())
                    {
                        string mContentType = "application/json";

                        JObject parameter = new JObject();

                        // Base fields: the appointment id and caregiver UUID of the selected
                        // shift, plus the session token.
                        parameter.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        parameter.Add("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID);
                        parameter.Add("jwtToken", Utils.Settings.SessionId);
                        // Becomes true once there is something to send; if it stays false, no
                        // request is made and the warning alert is shown instead.
                        bool istrue = false;

                        try
                        {
                            // If the box text is null, ToString throws; the catch then sets the
                            // box to an empty string and notes is left out. Any non-null text,
                            // even empty or blank, is added and sets istrue, so a box reset to ""
                            // by an earlier tap lets a request through that carries only notes.
                            parameter.Add("notes", entryBox.Text.ToString());
                            istrue = true;

                        }
                        catch (Exception)
                        {
                            entryBox.Text = "";
                        }


                        // Example: with only switch2 on, "slipped in bathroom" in entryHospital
                        // and "ok" in the notes box, the body holds appointmentId, caregiverUUID,
                        // jwtToken, "notes":"ok", "clientFellTakenToHospital":"yes" and
                        // "clientFellTakenToHospitalNotes":"slipped in bathroom". JObject.Add
                        // throws on a repeated key, so each key may be added only once.
                        if (switch1.IsToggled)
                        {
                            parameter.Add("clientFellNoInjury", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryInjury.Text))
                            {
                                parameter.Add("clientFellNoInjuryNotes", entryInjury.Text);
                            }

                        }
                        if (switch2.IsToggled)
                        {
                            parameter.Add("clientFellTakenToHospital", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryHospital.Text))
                            {
                                parameter.Add("clientFellTakenToHospitalNotes", entryHospital.Text);
                            }
                        }
                        if (switch3.IsToggled)
                        {
                            parameter.Add("clientConditionHasChanged", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryCondition.Text))
                            {
                                parameter.Add("clientConditionHasChangedNotes", entryCondition.Text);
                            }
                        }
                        if (switch4.IsToggled)
                        {
                            parameter.Add("caregiverInjuredWhileAssesstigClient", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryAssist.Text))
                            {
                                parameter.Add("caregiverInjuredWhileAssesstigClientNotes", entryAssist.Text);
                            }
                        }
                        if (switch5.IsToggled)
                        {
                            parameter.Add("caregiverInjuredByCombativeClient", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryCombative.Text))
                            {
                                parameter.Add("caregiverInjuredByCombativeClientNotes", entryCombative.Text);
                            }
                        }
                        if (switch6.IsToggled)
                        {
                            parameter.Add("wokenUpToProvaideCare", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryWoken.Text))
                            {
                                parameter.Add("wokenUpToProvaideCareNotes", entryWoken.Text);
                            }
                        }
                        if (switch7.IsToggled)
                        {
                            parameter.Add("clientRequireScheduleChange", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryRequire.Text))
                            {
                                parameter.Add("clientRequireScheduleChangeNotes", entryRequire.Text);
                            }
                        }
                        if (switch8.IsToggled)
                        {
                            parameter.Add("clientIsHospitalized", "yes");
                            istrue = true;
                            if (!string.IsNullOrWhiteSpace(entryIsHosp.Text))
                            {
                                parameter.Add("clientIsHospitalizedNotes", entryIsHosp.Text);
                            }

                        }

                        // Posts to the add endpoint only when istrue is set. As in getProfile,
                        // only ResponseCode "102" counts as saved; a failing status or an
                        // unreadable reply goes to the outer catch and shows the save error.
                        if (istrue)
                        {
                            HttpResponseMessage response = await client.PostAsync(Constants.baseUrl + Constants.addClientsShiftAlerts, new StringContent(parameter.ToString(), Encoding.UTF8, mContentType));
                            response.EnsureSuccessStatusCode();

                            var ResponseUserLogin = await response.Content.ReadAsStringAsync();

                            JsonResponselogin jsonResponselogin = JsonConvert.DeserializeObject<JsonResponselogin>(ResponseUserLogin);

                            if (jsonResponselogin.ResponseCode.Equals("102"))
                            {
                                await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_Alerts_saveSuccess, CareWorker.Resources.AppResources.alert_ok);
                            }
                            else
                            {
                                await DisplayAlert(CareWorker.Resources.AppResources.alert_error, CareWorker.Resources.AppResources.alert_Alerts_saveError, CareWorker.Resources.AppResources.alert_ok);
                            }
                        }
                        else
                        {
                            await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_Alerts_saveWarn, CareWorker.Resources.AppResources.alert_ok);
                        }

                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;
                    }
                }
                else
                {
                    // Offline path: builds a local row instead of JSON. There is no istrue check
                    // here, so a row is stored even when every switch is off and the notes box is
                    // empty.
                    CareWorker.LocalDB.Tables.Alerts_Table saveAlerts = new CareWorker.LocalDB.Tables.Alerts_Table();
                    string sNote = "";

                    try
                    {
                        // Blank or whitespace-only notes are stored as an empty string rather than
                        // as the typed blanks.
                        if (!string.IsNullOrWhiteSpace(entryBox.Text))
                        {
                            sNote = entryBox.Text.ToString();
                        }
                        else
                        {
                            sNote = "";
                        }
                    }
                    catch (Exception es)
                    {
                        sNote = "";
                    }




                    // Same switch-to-field mapping as the online branch, using PascalCase columns;
                    // fields of switches that are off keep the values a new Alerts_Table starts
                    // with.
                    if (switch1.IsToggled)
                    {
                        saveAlerts.ClientFellNoInjury = "yes";

                        if (!string.IsNullOrWhiteSpace(entryInjury.Text))
                        {
                            saveAlerts.ClientFellNoInjuryNotes = entryInjury.Text;
                        }

                    }
                    if (switch2.IsToggled)
                    {
                        saveAlerts.ClientFellTakenToHospital = "yes";

                        if (!string.IsNullOrWhiteSpace(entryHospital.Text))
                        {
                            saveAlerts.ClientFellTakenToHospitalNotes = entryHospital.Text;
                        }
                    }
                    if (switch3.IsToggled)
                    {
                        saveAlerts.ClientConditionHasChanged = "yes";

                        if (!string.IsNullOrWhiteSpace(entryCondition.Text))
                        {
                            saveAlerts.ClientConditionHasChangedNotes = entryCondition.Text;
                        }
                    }
                    if (switch4.IsToggled)
                    {
                        saveAlerts.CaregiverInjuredWhileAssesstigClient = "yes";

                        if (!string.IsNullOrWhiteSpace(entryAssist.Text))
                        {
                            saveAlerts.CaregiverInjuredWhileAssesstigClientNotes = entryAssist.Text;
                        }
                    }
                    if (switch5.IsToggled)
                    {
                        saveAlerts.CaregiverInjuredByCombativeClient = "yes";

                        if (!string.IsNullOrWhiteSpace(entryCombative.Text))
                        {
                            saveAlerts.CaregiverInjuredByCombativeClientNotes = entryCombative.Text;
                        }
                    }
                    if (switch6.IsToggled)
                    {
                        saveAlerts.WokenUpToProvaideCare = "yes";

                        if (!string.IsNullOrWhiteSpace(entryWoken.Text))
                        {
                            saveAlerts.WokenUpToProvaideCareNotes = entryWoken.Text;
                        }
                    }
                    if (switch7.IsToggled)
                    {
                        saveAlerts.ClientRequireScheduleChange = "yes";

                        if (!string.IsNullOrWhiteSpace(entryRequire.Text))
                        {
                            saveAlerts.ClientRequireScheduleChangeNotes = entryRequire.Text;
                        }
                    }
                    if (switch8.IsToggled)
                    {
                        saveAlerts.ClientIsHospitalized = "yes";

                        if (!string.IsNullOrWhiteSpace(entryIsHosp.Text))
                        {
                            saveAlerts.ClientIsHospitalizedNotes = entryIsHosp.Text;
                        }
                    }

                    // Keys and token come from the same shift entry that indexValue points to at
                    // the moment of saving.
                    saveAlerts.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    saveAlerts.CaregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID;
                    saveAlerts.JwtToken = Utils.Settings.SessionId;
                    saveAlerts.Notes = sNote;
                    // The success alert follows as soon as AddAlerts returns; its result is not
                    // inspected, so only an exception thrown by the call itself leads to the error
                    // alert.
                    dbOffline.AddAlerts(saveAlerts);

                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_Alerts_saveSuccess, CareWorker.Resources.AppResources.alert_ok);

                }
            }
            catch (Exception ex)
            {
                // Any failure on either path hides the indicator, logs the exception and shows the
                // save error alert.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception",new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alert_Wellness" } });
                await DisplayAlert(CareWorker.Resources.AppResources.alert_error, CareWorker.Resources.AppResources.alert_Alerts_saveError, CareWorker.Resources.AppResources.alert_ok);
            }
        }

        /// <summary>
        /// Reply shape for both server calls: ResponseCode is compared with "102", ResponseMessage
        /// is not read in this page, and dataList holds the alert records that getProfile applies.
        /// </summary>
        public class JsonResponselogin
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public GetAlerts[] dataList { get; set; }
        }
        /// <summary>
        /// One alert record from the server. Property names must stay in step with the JSON keys;
        /// they match the keys ReadyBtn_Clicked sends, so a saved record reads back into the same
        /// fields. Each flag is a string that counts only when it equals "yes", each Notes property
        /// holds the text for the question of the same stem, and notes holds the general box.
        /// </summary>
        public class GetAlerts
        {
            public string clientFellNoInjury { get; set; }
            public string clientFellTakenToHospital { get; set; }
            public string clientConditionHasChanged { get; set; }
            public string caregiverInjuredWhileAssesstigClient { get; set; }
            public string caregiverInjuredByCombativeClient { get; set; }
            public string wokenUpToProvaideCare { get; set; }
            public string clientRequireScheduleChange { get; set; }
            public string notes { get; set; }
            public string clientIsHospitalized { get; set; }
            public string caregiverInjuredByCombativeClientNotes { get; set; }
            public string caregiverInjuredWhileAssesstigClientNotes { get; set; }
            public string clientConditionHasChangedNotes { get; set; }
            public string clientFellNoInjuryNotes { get; set; }
            public string clientFellTakenToHospitalNotes { get; set; }
            public string wokenUpToProvaideCareNotes { get; set; }
            public string clientRequireScheduleChangeNotes { get; set; }
            public string clientIsHospitalizedNotes { get; set; }

        }


    }
}
