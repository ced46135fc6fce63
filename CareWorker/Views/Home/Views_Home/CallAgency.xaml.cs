/*
 * Loads the user's agencies from the server, shows one tappable card per agency, and on a card tap
 * fills an overlay with that agency's phone numbers; tapping a number opens the phone dialer. The
 * constructor builds shared controls and a header, then starts getAgencyList without awaiting it.
 * getAgencyList flattens every agency's contacts into listContacts, each tagged with its company
 * name, and stores the same name in each card's ClassId so frame_Tapped can filter by it.
 * Contact_Cell_Tapped reads the number back from the row layout that frame_Tapped builds, so the
 * two must agree on child and span order. Exceptions are sent to analytics, and load failures
 * return the user to HomePage.
 */
using CareWorker.Data;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallAgency : ContentPage
    {

        /// <summary>
        /// Flat list of contacts from all agencies, filled only by getAgencyList; two agencies
        /// sharing one companyName would show each other's contacts, because frame_Tapped matches
        /// on name alone.
        /// </summary>
        List<AgencyContactList> listContacts;
        /// <summary>
        /// Placed as the page body while the request runs and replaced by scrollView on success.
        /// </summary>
        ActivityIndicator indicator;
        /// <summary>
        /// Holds the header label first, then one card per agency in response order.
        /// </summary>
        StackLayout parentStack;
        ScrollView scrollView;
        /// <summary>
        /// One recognizer instance attached to every contact row; the sender argument tells
        /// Contact_Cell_Tapped which row was tapped.
        /// </summary>
        TapGestureRecognizer tappedNumber;


        /// <summary>
        /// These fields are created before the try block, so they exist even if InitializeComponent
        /// throws.
        /// </summary>
        public CallAgency()
        {
            listContacts = new List<AgencyContactList>();
            indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };

            parentStack = new StackLayout();
            scrollView = new ScrollView();
            tappedNumber = new TapGestureRecognizer();

            try
            {
                InitializeComponent();
                Analytics.Client.Screen(Settings.EmployeUUID, "Call Agency Screen Called", new Properties() { { "devicePlatform", Xamarin.Essentials.DeviceInfo.Platform }, { "deviceType", Xamarin.Essentials.DeviceInfo.DeviceType } });

                // Subscribed once here, so every row added later by frame_Tapped reaches
                // Contact_Cell_Tapped.
                tappedNumber.Tapped += Contact_Cell_Tapped;

                Label labelContact = new Label
                {
                    Text = AppResources.callagency_selectAgency,
                    FontSize = 22,
                    TextColor = Color.Black,
                    Margin = 5,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                };
                // getAgencyList runs next and is not awaited, so the constructor returns while the
                // request is in flight; failures after its first await are handled inside
                // getAgencyList, not by the catch below.
                parentStack.Children.Add(labelContact);

                //Request Api
                getAgencyList();


            }
            catch (Exception ex)
            {
                #region *** send exception log
                // Only tracked; no alert is shown and the user stays on this page.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "CallAgency" } });
                #endregion
            }
        }

        /// <summary>
        /// Posts the session token and email, treats ResponseCode "102" as success and builds the
        /// agency cards; any other code, or any exception, shows an alert and replaces MainPage
        /// with HomePage.
        /// </summary>
        public async Task getAgencyList()
        {
            try
            {
                // rootContent comes from the XAML, so this needs InitializeComponent to have run
                // first.
                rootContent.Content = indicator;
                indicator.IsVisible = true;
                indicator.IsRunning = true;
                // A new HttpClient is created for each call and disposed when the using block
                // ends.
                using (var httpClient = new HttpClient())
                {
                    var contentType = "application/json";
                    var jsonRequestObj = new JObject();
                    // The body is a two-key JSON object: jwtToken and email.
                    jsonRequestObj.Add("jwtToken", Settings.SessionId);
                    jsonRequestObj.Add("email", Settings.Email);

                    var response = await httpClient.PostAsync(Constants.baseUrl + Constants.getCallAgencyList, new StringContent(jsonRequestObj.ToString(), Encoding.UTF8, contentType));
                    // A non-success status throws here and is logged by the catch below, which
                    // then tells the user and sends them back home.
                    response.EnsureSuccessStatusCode();
                    String str = await response.Content.ReadAsStringAsync();
                    JsonResponseAgencyData reqData = JsonConvert.DeserializeObject<JsonResponseAgencyData>(str);
                    // Only "102" counts as success; any other value shows the no-agency alert
                    // instead.
                    if (reqData.ResponseCode == "102")
                    {
                        // A null list makes this loop throw, which ends in the catch below.
                        foreach (var agencyDetail in reqData.list)
                        {
                            // Agencies without a contactList still get a card, but tapping it
                            // shows an empty overlay.
                            if (agencyDetail.contactList != null)
                            {
                                foreach (var agencyContact in agencyDetail.contactList)
                                {
                                    // Each contact is copied with its agency's name, e.g. agency
                                    // "A" with two numbers adds two entries named "A".
                                    AgencyContactList agencyList = new AgencyContactList();
                                    agencyList.contactNo = agencyContact.contactNo;
                                    agencyList.extraString = agencyContact.extraString;
                                    agencyList.companyName = agencyDetail.companyName;
                                    listContacts.Add(agencyList);
                                }
                            }
                            // ClassId carries the company name as the lookup key used by
                            // frame_Tapped.
                            Frame frame = new Frame
                            {
                                OutlineColor = Color.FromHex("#393f4d"),
                                Padding = 5,
                                HasShadow = false,
                                Margin = 10,
                                ClassId = agencyDetail.companyName
                            };
                            var parentStackImage = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                            };
                            // A 60x60 frame with corner radius 30 and clipping crops the logo to a
                            // circle.
                            Frame imageFrame = new Frame
                            {
                                CornerRadius = 30,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                HorizontalOptions = LayoutOptions.Center,
                                Padding = 0,
                                IsClippedToBounds = true
                            };
                            Image image = new Image
                            {
                                Source = agencyDetail.imageUrl,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center
                            };
                            imageFrame.Content = image;
                            parentStackImage.Children.Add(imageFrame);
                            Label headerLabel = new Label
                            {
                                Text = agencyDetail.companyName,
                                VerticalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 20,
                                Margin = new Thickness(3, 0, 0, 0),
                            };
                            parentStackImage.Children.Add(headerLabel);
                            frame.Content = parentStackImage;
                            parentStack.Children.Add(frame);
                            // Set inside the loop, so with an empty list it is never set and the
                            // scroll view placed below stays empty, without the header.
                            scrollView.Content = parentStack;
                            // Each card gets its own recognizer, so frame_Tapped can cast the
                            // sender to the tapped Frame.
                            var tappedFrame = new TapGestureRecognizer();
                            tappedFrame.Tapped += frame_Tapped;
                            frame.GestureRecognizers.Add(tappedFrame);
                        }

                        // Swaps the spinner for the cards.
                        rootContent.Content = scrollView;
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_home_noAgencyConnect, AppResources.alert_ok);
                        //send to home
                        Application.Current.MainPage = new NavigationPage(new HomePage())
                        {
                            BarBackgroundColor = Color.FromHex("#393f4d"),
                            BarTextColor = Color.White
                        };
                    }
                    // Runs on both branches; it hides the overlay and the contacts panel.
                    this.overlay.IsVisible = false;
                    this.indicator.IsVisible = false;
                    this.stackContacts.IsVisible = false;
                    indicator.IsRunning = false;
                }

            }
            catch (Exception ex)
            {
                #region *** send exception log
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "CallAgency" } });
                #endregion
                // The spinner is stopped before the alert so it does not keep running behind it.
                indicator.IsRunning = false;
                indicator.IsVisible = false;
                await DisplayAlert(AppResources.alert_message, ex.Message, AppResources.alert_ok);
                //send to home
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
        }
        /// <summary>
        /// Rebuilds the overlay's rows for the tapped card, filtering listContacts by the card's
        /// ClassId.
        /// </summary>
        void frame_Tapped(object sender, EventArgs e)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Click on agency list to call", new Properties() { { "User Email", Settings.Email } });
                this.overlay.IsVisible = true;
                this.stackContacts.IsVisible = true;
                // Cleared so rows from a previously tapped agency do not stay in the list.
                this.stackContacts.Children.Clear();
                string selectedCompany = ((Frame)sender).ClassId;
                foreach (var data in listContacts)
                {
                    // string.Equals with two strings is an ordinal, case-sensitive match.
                    if (string.Equals(data.companyName, selectedCompany))
                    {
                        StackLayout childrenStack = new StackLayout();
                        childrenStack.Orientation = StackOrientation.Horizontal;
                        childrenStack.Padding = 5;
                        // Same object as childrenStack, not a copy.
                        StackLayout parent1Stack = childrenStack;
                        Image image = new Image
                        {
                            Source = "call.png",
                            HeightRequest = 30,
                            WidthRequest = 30
                        };
                        Label childLabel = new Label
                        {
                            Margin = new Thickness(5),
                        };
                        // Span order matters: the first span holds only the number, which
                        // Contact_Cell_Tapped dials; the second adds the extra text on a new line.
                        var FormartedString = new FormattedString();
                        FormartedString.Spans.Add(new Span
                        {
                            Text = data.contactNo,
                            ForegroundColor = Color.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 17
                        });
                        FormartedString.Spans.Add(new Span
                        {
                            Text = "\n" + data.extraString,
                            ForegroundColor = Color.Black,
                        });
                        childLabel.FormattedText = FormartedString;
                        // Image at index 0 and label at index 1; Contact_Cell_Tapped reads
                        // Children[1].
                        parent1Stack.Children.Add(image);
                        parent1Stack.Children.Add(childLabel);
                        // The shared recognizer is added to each row.
                        parent1Stack.GestureRecognizers.Add(tappedNumber);
                        this.stackContacts.Children.Add(parent1Stack);
                    }
                }

            }
            catch (Exception ex)
            {
                #region *** send exception log
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "CallAgency" } });
                #endregion
                // Like the other handlers, this one only logs, so a failure here does not reach
                // the caller of the tap event.
            }
        }
        /// <summary>
        /// Builds a tel: URI from the first span of the row's label, e.g. contactNo "123" opens
        /// "tel:123".
        /// </summary>
        void Contact_Cell_Tapped(object sender, EventArgs e)
        {
            try
            {
                // If the sender is not a StackLayout, stack is null and the next line throws into
                // the catch.
                var stack = sender as StackLayout;
                var label = (stack.Children[1] as Label);
                var span = label.FormattedText.Spans[0];
                Device.OpenUri(new Uri(string.Format("tel:{0}", span.Text)));
            }
            catch (Exception ex)
            {
                #region *** send exception log
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "CallAgency" } });
                #endregion
            }
        }
        /// <summary>
        /// Replaces the whole navigation root with a new HomePage instead of popping, so this page
        /// is dropped.
        /// </summary>
        void OnClick(System.Object sender, System.EventArgs e)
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
                #region *** send exception log
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "CallAgency" } });
                #endregion
            }
        }
        /// <summary>
        /// Pushes the notifications page onto this page's navigation stack.
        /// </summary>
        void ClickNotifications(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Not awaited, so only exceptions thrown before the push's first await reach this
                // catch.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                #region *** send exception log
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "CallAgency" } });
                #endregion
            }
        }
        /// <summary>
        /// Hides only the overlay; stackContacts keeps its visibility and its rows until the next
        /// card tap rebuilds them.
        /// </summary>
        async void remindLater(System.Object sender, System.EventArgs e)
        {
            this.overlay.IsVisible = false;
        }
    }
}
