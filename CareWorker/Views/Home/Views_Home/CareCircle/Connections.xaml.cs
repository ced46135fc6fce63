/*
 * Loads the caregiver's connections from the web service each time the page appears and shows them
 * as a scrolling list of tappable cards sorted by first name. GetCg_Connections posts the stored
 * caregiver UUID and session token, rebuilds the card grid from the response, and refills the
 * static agencyData list in the same order as the grid rows. A loading overlay covers the page
 * while the request runs. All cards share one tap recognizer, and the invite button opens the
 * invite form.
 */
using CareWorker.Data;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using CareWorker.Views.Home.Views_Home;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Home.CareCircle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Connections : ContentPage
    {
        /// <summary>
        /// Static, so every Connections instance shares one list. It is cleared and refilled on
        /// each successful load, and cleared when the service returns a non-success status.
        /// </summary>
        public static List<GetConnections> agencyData = new List<GetConnections>();
        /// <summary>
        /// One recognizer instance is attached to every card, so the single handler subscription in
        /// the constructor serves all rows across reloads.
        /// </summary>
        TapGestureRecognizer selectAgency = new TapGestureRecognizer();
        public Connections()
        {
            InitializeComponent();
            selectAgency.Tapped += SelectAgency_Tapped;          
        }

        protected override void OnAppearing()
        {
            Segment_Analytics.Segment_Screen("Connections");
            // The returned task is not awaited, so OnAppearing finishes before the request
            // completes; the overlay switched on at the start of the load covers the wait.
            GetCg_Connections();
            base.OnAppearing();
        }

        public void SelectAgency_Tapped(Object sender, EventArgs e)
        {
            try
            {
                Segment_Analytics.Segment_Track("Clicked on an agency to select it");
                // The sender is the tapped card Frame, whose parent is the grid built in
                // GetCg_Connections. A failed cast lands in the catch and is reported to
                // analytics.
                Grid grid = (Grid)((Frame)sender).Parent;
            }
            catch (Exception error)
            {
                Segment_Analytics.Segment_Exception(error.Message, error.StackTrace, "SelectAgency_Tapped(object sender, EventArgs e)", "Connections");
            }
        }

        public async Task GetCg_Connections()
        {
            // The overlay stays on and the list stays hidden until the closing lines of the
            // method, which run after both the try and the catch.
            overlay.IsVisible = true;
            stack_Agency.IsVisible = false;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    var _type = "application/json";
                    JObject _dataSnap = new JObject();
                    _dataSnap.Add("caregiverUUID", Settings.EmployeUUID);
                    _dataSnap.Add("jwtToken", Settings.SessionId);
                    var content = new StringContent(_dataSnap.ToString(), Encoding.UTF8, _type);
                    var response = await httpClient.PostAsync(Constants.baseUrl + Constants.getCgConnections, content);
                    // The status code is reported to analytics before success is checked, so
                    // failed calls are recorded too.
                    Segment_Analytics.Segment_Webservice(Constants.getCgConnections, response.StatusCode.ToString(), "");
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        var dataContract = JsonConvert.DeserializeObject<JsonResponse_GetConnections>(result);
                        stack_Agency.Children.Clear();
                        // Sorted by first name with the default string comparer before rendering.
                        // If the response carries no list, the resulting exception goes to the
                        // catch below.
                        dataContract.dataList = dataContract.dataList.OrderBy(o => o.FirstName).ToArray();
                        Grid grid = new Grid();
                        stack_Agency.Children.Add(new ScrollView()
                        {
                            Content = grid
                        });
                        int i = 0;
                        agencyData.Clear();
                        foreach (var item in dataContract.dataList)
                        {
                            var frame = new Frame()
                            {
                                HasShadow = false
                            };
                            frame.BorderColor = Color.FromHex("#393f4d");
                            frame.GestureRecognizers.Add(selectAgency);
                            var stack = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal
                            };
                            frame.Content = stack;
                            var frameimg = new Frame()
                            {
                                CornerRadius = 30,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                HorizontalOptions = LayoutOptions.Center,
                                Padding = 0,
                                IsClippedToBounds = true,
                            };
                            var image = new CustomViews.Custom_ImageCircle()
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                HeightRequest = 60,
                                WidthRequest = 60
                            };
                            frameimg.Content = image;
                            // A non-blank URL is parsed as an absolute Uri. A malformed one throws
                            // inside the inner try, is written to the console and leaves the image
                            // without a source. A blank or missing URL falls back to the bundled
                            // placeholder image.
                            if (!string.IsNullOrWhiteSpace(item.clientImageUrl))
                            {
                                try
                                {
                                    if (!string.IsNullOrWhiteSpace(item.clientImageUrl))
                                    {
                                        image.Source = ImageSource.FromUri(new Uri(item.clientImageUrl));
                                    }
                                }
                                catch (Exception e0)
                                {
                                    System.Console.WriteLine("Image Url not in proper format Line: 295 (Home Details)" + e0.StackTrace);
                                }
                            }
                            else
                            {
                                image.Source = "sample_User.png";
                            }
                            var label0 = new Label()
                            {
                                Text = item.FirstName + " " + item.LastName,
                                FontSize = 16,
                                FontAttributes = FontAttributes.Bold
                            };
                            var label1 = new Label()
                            {
                                Text = item.MobileNo,
                                FontSize = 14,

                            };
                            var label2 = new Label()
                            {
                                Text = item.EmailId,
                                FontSize = 14,

                            };
                            stack.Children.Add(image);
                            var stack_label = new StackLayout() { };
                            stack_label.Children.Add(label0);
                            stack_label.Children.Add(label1);
                            stack_label.Children.Add(label2);
                            stack.Children.Add(stack_label);
                            // Items are appended in the same sorted order in which rows are
                            // created, so agencyData[i] describes the card at grid row i.
                            agencyData.Add(item);

                            // Each card goes in column 0 of row i and gets its own star-height
                            // row. For three connections, rows 0, 1 and 2 are created and share
                            // the grid height equally.
                            grid.Children.Add(frame, 0, i);
                            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            i = i + 1;
                        }
                    }
                    else
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // Any non-success status is treated as having no connections. The alert is
                        // awaited before the list is cleared and the overlay hidden.
                        await DisplayAlert("Messages", "You don't have any connections.", "Ok");
                        agencyData.Clear();
                        overlay.IsVisible = false;
                        stack_Agency.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Segment_Analytics.Segment_Exception(ex.Message, ex.StackTrace, "CallGetClients_ConnectedAgencies()", "Connections");
                overlay.IsVisible = false;
                stack_Agency.IsVisible = true;
                Console.WriteLine(ex);
            }
            // Runs after both the success branch and the catch, so the overlay is hidden and the
            // list shown on every path that returns normally.
            overlay.IsVisible = false;
            stack_Agency.IsVisible = true;
        }

        private async void Invite_Clicked(object sender, EventArgs e)
        {
            Data.Segment_Analytics.Segment_Track("Click on invite button");
            // Pushes the invite form onto the navigation stack above this page.
            await Navigation.PushAsync(new CareCircle.Invite_Form());
        }
    }
}
