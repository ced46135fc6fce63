/*
 * Shows the caregiver a scrollable list of open shifts fetched from the server, one framed card
 * per shift. Each time the page appears, the grid and three parallel lists are cleared and
 * CallServiceAsync posts the stored email and session token as form data. On response code "102"
 * it builds a card for each returned shift; any other code shows an alert and resets the main page
 * to HomePage. Each card's button carries the shift's appointment, caregiver and client
 * identifiers, and Handle_Clicked reads them back, looks up the matching address and shift type in
 * the parallel lists, and opens the description page. Exceptions are caught in every handler and
 * sent to Segment analytics with the stack trace and message.
 */
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Data;
using CareWorker.Interfaces;


namespace CareWorker.Views.Home.Views_Home.OpenShifts
{
    public partial class OpenShift_Form : ContentPage
    {
        /// <summary>
        /// Static, so shared by every instance of the page. During a load it first holds the raw
        /// start time and then its short-time form, and afterwards keeps the value of the last
        /// shift listed.
        /// </summary>
        public static string startTime = "";
        /// <summary>
        /// Static. Like startTime, it holds the raw fromDate and then its formatted form, and ends
        /// holding the last shift's date.
        /// </summary>
        public static string strDate = "";
        /// <summary>
        /// Set by Handle_Clicked from the pressed button's AutomationId before the description page
        /// is opened.
        /// </summary>
        string appointmentId = "";
        /// <summary>
        /// Static. Set by Handle_Clicked from the button's ClassId, which the load loop fills with
        /// the shift's clientIdentifier.
        /// </summary>
        public static string strClientIdentifier = "";
        /// <summary>
        /// Static. Set by Handle_Clicked from the button's StyleId, which the load loop fills with
        /// the shift's caregiverUUID.
        /// </summary>
        public static string strCaregiverUUID = "";
        /// <summary>
        /// Static. The load loop overwrites it for each shift, so after a load it holds the
        /// careClientName of the last shift in the response.
        /// </summary>
        public static string strCaregivername = "";

        /// <summary>
        /// Becomes the page's entire Content while a request is in flight.
        /// </summary>
        ActivityIndicator activity_indicator;
        /// <summary>
        /// Root container holding grid1. Each time loading ends it is wrapped in a new ScrollView
        /// and set back as the page content.
        /// </summary>
        StackLayout stack1;
        Grid grid1;
        Grid grid2;

        /// <summary>
        /// Parallel to apptID and shiftType. Entry i of each list belongs to the same shift.
        /// </summary>
        public List<string> specifiedAddress;
        public List<string> apptID;
        public List<string> shiftType;

        /// <summary>
        /// Filled by the constructor with the text of a bool, so it is either "True" or "False".
        /// CallServiceAsync declares its own local str, which hides this field inside that method.
        /// </summary>
        string str;
        List<string> dataList;

        public OpenShift_Form()
        {
            activity_indicator = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            stack1 = new StackLayout()
            {
                Margin = 10
            };
            grid1 = new Grid()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            grid2 = new Grid()
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            specifiedAddress = new List<string>();
            apptID = new List<string>();
            shiftType = new List<string>();
            str = "";
            dataList = new List<string>();

            // The scroll view is assigned after InitializeComponent, so it replaces whatever
            // content the XAML set.
            InitializeComponent();
            try
            {
                Content = new ScrollView()
                {
                    Content = stack1
                };

                stack1.Children.Add(grid1);

                // ContainsKey returns a bool, and ToString turns it into "True" or "False".
                str = Application.Current.Properties.ContainsKey("sessionId").ToString();

                Analytics.Client.Screen(Settings.EmployeUUID, "Open Shift Screen Called", new Properties
                {
                    {"type","Caregiver App" }
                });

                //Toolbar badge counter
                if (this.ToolbarItems.Count > 0)
                {
                    // The badge is drawn on the toolbar item at index 1, the second item.
                    ToolbarItem tbi1 = this.ToolbarItems[1];
                    // The null-conditional call means nothing happens when no
                    // IToolbarItemBadgeService is registered on the platform.
                    DependencyService.Get<IToolbarItemBadgeService>()?.
                    SetBadge(this, tbi1, Settings.badgeCount.ToString() ?? "",
                    Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",ex.StackTrace },
                    {"Exception Message ",ex.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
            }
        }

        /// <summary>
        /// Replaces the application's main page with a new NavigationPage rooted at HomePage. This
        /// drops the whole current navigation stack rather than popping back through it.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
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
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",ex.StackTrace },
                    {"Exception Message ",ex.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
            }
        }

        private void Handle_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The cast assumes the sender is one of the Apply buttons built in
                // CallServiceAsync, which carry the shift identifiers in their AutomationId,
                // StyleId and ClassId.
                var btnsender = (Button)sender;
                appointmentId = btnsender.AutomationId;
                strCaregiverUUID = btnsender.StyleId;
                strClientIdentifier = btnsender.ClassId;

                // The three lists are filled together at each shift, so one index lines up an
                // appointment with its address and shift type. The lists are cleared on each
                // reload, so IndexOf finds the current entry. A missing id gives -1, and the
                // indexer then throws ArgumentOutOfRangeException, which the catch below logs.
                int index = apptID.IndexOf(appointmentId);
                // PushAsync is not awaited, so the analytics call below runs as soon as the push
                // has been started.
                Navigation.PushAsync(new OpenShift_Description(appointmentId, specifiedAddress[index],shiftType[index]));

                Analytics.Client.Track(Settings.EmployeUUID, "Accept button clicked.", new Properties
                {
                    {"User Email",Settings.Email }
                });

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",ex.StackTrace },
                    {"Exception Message ",ex.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
            }
        }

        /// <summary>
        /// Runs on every appearance, including when the user comes back from a pushed page, so the
        /// list is fetched again each time. It is async void, so callers cannot await it.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The rows, the cells and the three lists are cleared together. That keeps row
                // numbers and list indexes counting from zero for the new response.
                grid1.Children.Clear();
                grid1.RowDefinitions.Clear();
                apptID.Clear();
                specifiedAddress.Clear();
                shiftType.Clear();

                await CallServiceAsync();

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",ex.StackTrace },
                    {"Exception Message ",ex.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
            }
        }

        /// <summary>
        /// Fetches the open shifts and rebuilds grid1 from them. OnAppearing calls it after
        /// clearing the grid and lists, so the rows and list indexes it adds start at zero.
        /// </summary>
        public async Task CallServiceAsync()
        {
            try
            {
                activity_indicator.IsRunning = true;
                activity_indicator.IsVisible = true;
                // The indicator replaces the whole page while loading. The scroll view is put back
                // once a response has been read or the load has failed.
                this.Content = activity_indicator;

                // A new HttpClient is created for this one request and disposed when the using
                // block ends.
                using (HttpClient client = new HttpClient())
                {
                    // The body is sent form-urlencoded with two fields: emailId and jwtToken.
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("emailId", Settings.Email),
                        new KeyValuePair<string, string>("jwtToken", Settings.SessionId)
                    });

                    HttpResponseMessage response = await client.PostAsync(Constants.baseUrl + Constants.getOpenShiftByEmail, formContent);
                    // A non-success HTTP status throws here. The catch block then restores the
                    // scroll view and shows the failure alert.
                    response.EnsureSuccessStatusCode();

                    var responseContent = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<JsonResponseOpenShift>(responseContent);
                    // This local str hides the field of the same name. It holds the response code
                    // that picks between building the list and the not-found path.
                    string str = data.ResponseCode;

                    activity_indicator.IsRunning = false;
                    activity_indicator.IsVisible = false;

                    Content = new ScrollView()
                    {
                        Content = stack1
                    };

                    Analytics.Client.Track(Settings.EmployeUUID, "Response of WS "+Constants.getOpenShiftByEmail, new Properties
                    {
                        { "User Email",Settings.Email},
                        { "Response Code",data.ResponseCode},
                        { "Response Message",data.ResponseMessage}
                    });

                    // Only the exact code "102" builds cards. Any other code shows the not-found
                    // alert and returns to HomePage.
                    if (str.Equals("102"))
                    {
                        // Row counter for grid1. It goes up once per shift, so it always equals i.
                        int c = 0;
                        for (int i = 0; i < data.list.Length; i++)
                        {
                            var label = new Label
                            {
                                Margin = new Thickness(0, 10, 0, 0),
                            };

                            var label1 = new Label()
                            {
                                FontSize = 18,
                                FontAttributes = FontAttributes.Bold,
                            };
                            label1.TextColor = Color.FromHex("#393f4d");

                            var btn_Apply = new Button
                            {
                                HeightRequest = 30,
                                WidthRequest = 30,
                                Margin = 5,
                                FontSize = 20
                            };
                            btn_Apply.Text = AppResources.btn_Apply;

                            var btn_Decline = new Button
                            {
                                HeightRequest = 30,
                                WidthRequest = 30,
                                Margin = 5
                            };
                            btn_Decline.Text = AppResources.btn_Decline;

                            label.FontFamily = "Roboto#500";
                            btn_Apply.FontFamily = "Roboto#500";
                            btn_Apply.FontAttributes = FontAttributes.Bold;
                            btn_Apply.BorderColor = Color.Silver;
                            btn_Apply.BorderWidth = 1;

                            var label2 = new Label();

                            // startTime is reused: it first gets the raw value and is then
                            // overwritten with the formatted one two lines below.
                            startTime = data.list[i].startTime.ToString();
                            strDate = data.list[i].fromDate;
                            string endTime = data.list[i].endTime;
                            string address = data.list[i].address;

                            // DateTime.Parse uses the current culture and throws FormatException
                            // on text it cannot read. That ends the whole load in the catch block,
                            // while cards already added stay in grid1.
                            DateTime dt = DateTime.Parse(startTime);
                            // The "t" format is the culture's short time pattern. For example, a
                            // 14:30 start shows as "2:30 PM" under en-US.
                            startTime = String.Format("{0:t}", dt);

                            DateTime dtend = DateTime.Parse(endTime);
                            endTime = String.Format("{0:t}", dtend);

                            DateTime sd = DateTime.Parse(strDate);
                            // The format gives an abbreviated weekday, an abbreviated month, the
                            // day without a leading zero and a four-digit year, separated by
                            // commas and spaces.
                            strDate = String.Format("{0:ddd, MMM d, yyyy}", sd);

                            btn_Apply.WidthRequest = 200;
                            btn_Apply.HeightRequest = 50;
                            btn_Apply.BackgroundColor = Color.FromHex("#393f4d");
                            btn_Apply.TextColor = Color.White;
                            btn_Apply.Clicked += Handle_Clicked;
                            // The identifiers are kept on the button itself, so Handle_Clicked can
                            // find out which shift was pressed without any other lookup.
                            btn_Apply.AutomationId = data.list[i].appointmentId;
                            btn_Apply.ClassId = data.list[i].clientIdentifier;
                            btn_Decline.WidthRequest = 30;
                            btn_Decline.HeightRequest = 30;
                            // All three lists are added to in the same iteration. Index i in each
                            // list therefore refers to shift i, and Handle_Clicked depends on
                            // that.
                            apptID.Add(data.list[i].appointmentId);
                            specifiedAddress.Add(data.list[i].address);
                            shiftType.Add(data.list[i].shiftType);
                            btn_Decline.BackgroundColor = Color.FromHex("#ffe7f4");
                            btn_Decline.TextColor = Color.OrangeRed;
                            // The button starts disabled. It is enabled only in the isActive
                            // branch below.
                            btn_Apply.IsEnabled = false;
                            btn_Apply.StyleId = data.list[i].caregiverUUID;
                            label2.StyleId = data.list[i].careClientName;
                            // Overwritten on every iteration, so it ends with the last shift's
                            // client name.
                            strCaregivername = label2.StyleId;
                            btn_Apply.BorderRadius = 2;

                            // This is an exact, case-sensitive string compare. Only "false" gives
                            // an enabled Details button; any other value, "False" included, shows
                            // a disabled Applied button.
                            if (data.list[i].isActive.Equals("false"))
                            {
                                btn_Apply.IsEnabled = true;
                                btn_Apply.Text = AppResources.btn_Details;
                                btn_Apply.TextColor = Color.White;
                                btn_Apply.BackgroundColor = Color.FromHex("#393f4d");
                            }
                            else
                            {
                                btn_Apply.IsEnabled = false;
                                btn_Apply.Text = AppResources.btn_Applied;
                                btn_Apply.FontSize = 20;
                                btn_Apply.BackgroundColor = Color.White;
                            }

                            // The card text is built in order: an optional bonus line, the from/to
                            // line, the address, and an optional message.
                            FormattedString formattedString = new FormattedString();

                            // The bonus appears only when it is not blank. Its value is shown with
                            // a "$" in front of it.
                            if (!string.IsNullOrWhiteSpace(data.list[i].bonus))
                            {
                                formattedString.Spans.Add(new Span
                                {
                                    Text = AppResources.openshift_bonus + " - ",
                                    ForegroundColor = Color.Black,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 18
                                });
                                formattedString.Spans.Add(new Span
                                {
                                    Text = "$" + data.list[i].bonus,
                                    ForegroundColor = Color.Black,
                                    FontSize = 18
                                });
                            }

                            // The leading newline starts the from/to line below the bonus. When
                            // there is no bonus, the label therefore begins with an empty line.
                            formattedString.Spans.Add(new Span
                            {
                                Text = "\n"+AppResources.inboxdetails_from + " - ",
                                FontSize=16,
                                ForegroundColor = Color.Black,
                                FontAttributes = FontAttributes.Bold
                            });
                            Span s1 = new Span
                            {
                                Text = strDate + " " + startTime + " " + AppResources.outboxdetails_to + " " + endTime,
                                FontSize = 16,
                                ForegroundColor = Color.Black
                            };
                            Span s2 = new Span
                            {
                                Text = "\n" + address,
                                FontSize = 16,
                                ForegroundColor = Color.Black,
                                FontAttributes = FontAttributes.Bold
                            };
                            // fromDate and toDate are compared as raw strings. When they differ,
                            // s1 is rebuilt to include the end date, for example "Mon, Jan 3, 9:00
                            // AM to Tue, Jan 4, 5:00 PM" under en-US.
                            if (!data.list[i].fromDate.Equals(data.list[i].toDate))
                            {
                                DateTime sd1 = DateTime.Parse(data.list[i].toDate);
                                string strDate1 = String.Format("{0:ddd, MMM d, yyyy}", sd1);
                                s1 = new Span
                                {
                                    Text = strDate + " " + startTime + " " + AppResources.outboxdetails_to + " " + strDate1 + ", " + endTime,
                                    FontSize = 16,
                                    ForegroundColor = Color.Black
                                };
                            }
                            formattedString.Spans.Add(s1);
                            formattedString.Spans.Add(s2);
                            

                            if (!string.IsNullOrWhiteSpace(data.list[i].message))
                            {
                                Span s3 = new Span
                                {
                                    Text = "\n"+AppResources.inboxdetails_message+" - ",
                                    FontSize = 16,
                                    ForegroundColor = Color.Black,
                                    FontAttributes = FontAttributes.Bold
                                };
                                Span s4 = new Span
                                {
                                    Text = data.list[i].message,
                                    FontSize = 16,
                                    ForegroundColor = Color.Black
                                };
                                formattedString.Spans.Add(s3);
                                formattedString.Spans.Add(s4);
                            }
                            label.FormattedText = formattedString;

                            var frame = new Frame
                            {
                                Margin = 10,
                                BackgroundColor = Color.White,
                                BorderColor = Color.FromHex("#393f4d"),
                                HasShadow = false,
                                CornerRadius = 5
                            };
                            // This local StackLayout hides the grid2 field. It stacks the title,
                            // the details label and the Apply button inside the frame.
                            var grid2 = new StackLayout
                            {
                                Spacing = 0
                            };
                            frame.Content = grid2;

                            // A non-blank title is shown in upper case. Otherwise the default
                            // open-shift title resource is used.
                            if (!string.IsNullOrWhiteSpace(data.list[i].title))
                            {
                                label1.Text = data.list[i].title.ToUpper();
                            }
                            else
                            {
                                label1.Text = AppResources.openshift_title;
                            }
                            grid2.Children.Add(label1);
                            grid2.Children.Add(label);
                            grid2.Children.Add(btn_Apply);

                            // The frame goes into column 0 and row c, so each card takes its own
                            // row.
                            grid1.Children.Add(frame, 0, c);
                            c++;

                            // Each card gets one auto-height row, so the row fits the card's
                            // content.
                            grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        }
                    }
                    else
                    {
                        // The alert is awaited, so the user closes it before the main page is
                        // replaced with HomePage.
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_openshift_notFound, AppResources.alert_ok);
                        Application.Current.MainPage = new NavigationPage(new HomePage())
                        {
                            BarBackgroundColor = Color.FromHex("#393f4d"),
                            BarTextColor = Color.White
                        };
                    }
                }
            }
            catch (Exception e)
            {
                // This also catches a failed request, a failed JSON read, a null list or a missing
                // field. The indicator is hidden and the scroll view put back so the page does not
                // stay on the spinner.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",e.StackTrace },
                    {"Exception Message ",e.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
                activity_indicator.IsRunning = false;
                activity_indicator.IsVisible = false;
                Content = new ScrollView()
                {
                    Content = stack1
                };
                // This alert is shown for any exception raised while loading, whatever its cause.
                await DisplayAlert(AppResources.alert_alert, AppResources.alert_openshift_applyFailed, AppResources.alert_ok);
            }
        }

        /// <summary>
        /// Pushes the notifications page onto the current navigation stack. PushAsync is not
        /// awaited.
        /// </summary>
        private void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",ex.StackTrace },
                    {"Exception Message ",ex.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // The result of the base call is discarded.
                base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    {"Exception ",ex.StackTrace },
                    {"Exception Message ",ex.Message },
                    {"Exception Class ","OpenShift_Form" }
                });
            }
            // Returning false leaves the back press to the platform's default handling instead of
            // cancelling it.
            return false;
        }
    }
}
