using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using CareWorker.Interfaces;
using System.Linq;

namespace CareWorker.Views.Home
{
#if FOREIGN_PIECE
    [XamlCompilation(XamlCompilationOptions.Skip)]
#endif
    public partial class Shift_Summaries : ContentPage
    {
        /// <summary>
        /// Shared across all instances of this page. GetAppointments (Shift_Summaries.Appointments) replaces it with the last successfully
        /// parsed response.
        /// </summary>
        public static List<ShiftDetailsModel> shiftDetails_List = new List<ShiftDetailsModel>();



#if FOREIGN_PIECE // another app's GetAppointments/GetData: Shift_Summaries.Appointments holds the native GetAppointments
        /// <summary>
        /// Starts clock-in location tracking, clears the shown cards, then loads visits. Visits
        /// come from the server when there is internet access, and from local storage otherwise.
        /// The heading shows today's weekday and date.
        /// </summary>
        private async void GetAppointments()
        {
            Xamarin.Forms.DependencyService.Get<IMyLocation>().Start_ClockInLocation();
            this.layout.Children.Clear();


            try
            {
                this.tab_layout.IsVisible = false;

                try
                {
                    // The badge needs a toolbar item to attach to. Any failure while setting it is
                    // ignored so that loading the shifts still goes ahead.
                    if(ToolbarItems.Count > 0)
                    {
                        Xamarin.Forms.DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[0], Settings.badgeCount.ToString() ?? "", Xamarin.Forms.Color.Red, Xamarin.Forms.Color.White);
                    }
                }
                catch(Exception e1)
                {}
                // Expired appointments are removed from local storage before choosing online or
                // offline data. That way the offline path never shows old visits. Running it on a
                // worker thread keeps the UI responsive.
                await Task.Run(() =>CareWorker.LocalDB.Tables.AppointmentInfo.DeleteOldRecords());
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    this.GetAppointments();
                }
                else
                {
                    this.CallServiceOfflineData();
                }


                // Invariant culture keeps the weekday name in English whatever the device language
                // is.
                var dayOfWeek = DateTime.Now.Date.ToString("dddd", CultureInfo.InvariantCulture);
                // The "d/M/yyy" pattern prints day and month without leading zeros, in day-first
                // order.
                var output = dayOfWeek + "\n(" + DateTime.Now.Date.ToString("d/M/yyy") + ")";
                this.lbl_today.Text = "Today's Shifts\n" + output;
                this.indicatorLayout.IsVisible = false;
            }


            catch (Exception ex)
            {
                // Any failure while loading only hides the loading indicator. No message is shown
                // to the user.
                Utils.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Fetches the shifts for the given service path and builds one card per shift into layout.
        /// Each card shows start and end times, visit type, client name and address.
        /// AppointmentCount is not read here. The loading indicator is shown on entry and hidden on
        /// every exit path: success, non-OK status or exception.
        /// </summary>
        private async Task GetData(int AppointmentCount, string service)
        {
            Utils.UserDialogs.Instance.ShowLoading();
            string url = Settings.ShiftsDetailsLink;
            HttpClient client = new HttpClient();

            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/Json");
            client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", Settings.APIManageKey);
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.APIToken);

            HttpResponseMessage response;
            try { response = await client.GetAsync(url + service); }
            catch (Exception) { Utils.UserDialogs.Instance.HideLoading(); return; }
            // Only a 200 response is rendered. Any other status leaves the current cards untouched
            // and just hides the loading indicator.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string responseFromServer = await response.Content.ReadAsStringAsync();
                // The old cards are removed before the body is parsed. If deserialising throws,
                // the page is left empty and only the loading indicator is hidden.
                this.layout.Children.Clear();
                try
                {
                    var json = await response.Content.ReadAsStringAsync();
                    List<ShiftDetailsModel> shifts = JsonConvert.DeserializeObject<List<ShiftDetailsModel>>(json);                    

                    var sorted_shifts_withUTCTime = (from o in shifts
                                                    orderby o.startTime
                                                    select o).ToArray();
                    // This loop rewrites each startTime in place as a local-time string.
                    // Everything below, and shiftDetails_List, sees the local value, not the one
                    // the server sent.
                    foreach(var item in sorted_shifts_withUTCTime)
                    { item.startTime = DateTime.Parse(item.startTime).ToLocalTime().ToString(); }
                    var sorted_shiftsWith_localZone = from o in shifts
                                                      orderby o.startTime
                                                      select o;
                    // The first query was sorted before the loop above rewrote startTime, so the
                    // cards keep the order of the values the server sent.
                    var sortedShifts = sorted_shifts_withUTCTime.ToArray();

                    foreach (ShiftDetailsModel model in sortedShifts)
                    {
                        // A shift whose start time does not parse gets no card. It still stays in
                        // shifts and so ends up in shiftDetails_List.
                        if (DateTime.TryParse(model.startTime, out var value))
                        {
                            var layoutStack = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.White,
                                Padding = new Thickness(5, 0, 0, 0),
                                Margin = new Thickness(0, 20, 0, 0)
                            };
                            var card = new Frame
                            {
                                CornerRadius = 10,
                                Padding = new Thickness(10, 10, 10, 10),
                                BackgroundColor = Color.White,
                                Margin = new Thickness(0, 0, 0, 0),
                                BorderColor = Color.FromHex("#DCDCDC"),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Fill,
                                Content = new StackLayout
                                {
                                    Children =
                                    {
                                        new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Fill,
                                            Orientation = StackOrientation.Horizontal,
                                            Children =
                                            {
                                            // Get start time of shift
                                            new Label
                                            {
                                                VerticalOptions = LayoutOptions.Start,
                                                HorizontalOptions = LayoutOptions.Start,
                                                FontSize = 13,
                                                TextColor = Color.FromHex("#323643"),
                                                FontAttributes = FontAttributes.Bold,
                                                Text = CareWorker.LocalDB.Tables.AppointmentInfo.ConvertTimeTo12_or_time_Hours_MinsFormat(model.startTime)
                                            },
                                            new Label
                                            {
                                                Margin = new Thickness(30, 0, 0, 0),
                                                VerticalOptions = LayoutOptions.Start,
                                                HorizontalOptions = LayoutOptions.Start,
                                                FontSize = 13,
                                                TextColor = Color.FromHex("#94999E"),
                                                FontAttributes = FontAttributes.Bold,
                                                Text = "--------"
                                            },
                                            // Get end time of shift
                                           new Label
                                            {
                                                Margin = new Thickness(30, 0, 0, 0),
                                                VerticalOptions = LayoutOptions.Start,
                                                FontSize = 13,
                                                TextColor = Color.FromHex("#323643"),
                                                FontAttributes = FontAttributes.Bold,
                                                Text = CareWorker.LocalDB.Tables.AppointmentInfo.ConvertTimeTo12_or_time_Hours_MinsFormat(model.endTime)
                                            }
                                            }
                                        },
                                        new Label
                                        {
                                            Margin = new Thickness(0, -2, 0, 0),
                                            VerticalOptions = LayoutOptions.Center,
                                            HorizontalOptions = LayoutOptions.Start,
                                            FontSize = 17,
                                            TextColor = Color.FromHex("#101921"),
                                            FontAttributes = FontAttributes.Bold,
                                            Text = model.visitType,
                                        },
                                         new Label
                                        {
                                            Margin = new Thickness(0, -2, 0, 0),
                                            VerticalOptions = LayoutOptions.Center,
                                            HorizontalOptions = LayoutOptions.Start,
                                            FontSize = 19,
                                            TextColor = Color.FromHex("#101921"),
                                            FontAttributes = FontAttributes.Bold,
                                            Text = model.clientName
                                        },
                                         new Label
                                         {
                                             Margin = new Thickness(0, 10, 0, 0),
                                             VerticalOptions = LayoutOptions.Center,
                                             HorizontalOptions = LayoutOptions.Start,
                                             FontSize = 13,
                                             TextColor = Color.FromHex("#101921"),
                                             FontAttributes = FontAttributes.None,
                                             Text = model.clientAddress
                                        },
                                    }
                                }
                            };

                            card.Padding = new Thickness(10, 10, 10, 10);
                            card.Margin = new Thickness(10, 12, 10, 0);

                            var grid = new Grid
                            {
                                ColumnSpacing = 6,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };

                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });


                            grid.VerticalOptions = LayoutOptions.FillAndExpand;
                            grid.Padding = new Thickness(9, 5, 15, 10);
                            // The card sits in the middle star column, so it takes whatever width
                            // the two auto columns leave. Column 2 stays empty unless the
                            // current-shift icon is added there below.
                            grid.Children.Add(card, 1, 0);

                           
                            Grid.SetRow(card, 1);
                            Grid.SetColumn(card, 1);

                            layoutStack.Children.Add(grid);

                            var view = new StackLayout
                            {
                                Margin = new Thickness(0, 0, 0, 30),
                                Spacing = 0,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Fill,
                                Children =
                                {new Grid
                                 {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Padding = new Thickness(10,10,10,10),
                                     Children =
                                    {  layoutStack }
                                }
                                }
                            };

                            // The swipe and tap recognisers are attached to this card's view, so
                            // they go when the cards are cleared.
                            var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
                            swipe.Swiped += swipe_Swiped;
                            var upswipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
                            upswipe.Swiped += upswipe_Swiped;
                            var downswipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
                            downswipe.Swiped += downswipe_Swiped;

                            var tap = new TapGestureRecognizer { Command = new Command(() => this.FetchShiftData(model)) };
                            view.GestureRecognizers.Add(swipe);
                            view.GestureRecognizers.Add(upswipe);
                            view.GestureRecognizers.Add(downswipe);
                            // The tap recogniser captures this card's model, so a tap opens that
                            // shift's details.
                            view.GestureRecognizers.Add(tap);

                           
                            if ((Convert.ToDateTime(model.endTime).ToUniversalTime() >= DateTime.UtcNow))
                            {
                                // Starts as the raw end time and is adjusted only when the end is
                                // given before the start.
                                var new_time_add_day = model.endTime;

                                // A shift that crosses midnight and whose end is given on the start
                                // day has its end moved on one day. For example, start 22:00 and end
                                // 06:00 gives 06:00 on the next day as the upper bound.
                                if (Convert.ToDateTime(model.endTime) < Convert.ToDateTime(model.startTime))
                                {                                     
                                    new_time_add_day = Convert.ToDateTime(model.endTime).AddDays(1).ToString();
                                }

                                // Only a shift running at this moment gets the highlight colour
                                // border and the icon in the right-hand column.
                                if ((DateTime.UtcNow >= Convert.ToDateTime(model.startTime).ToUniversalTime()) && (DateTime.UtcNow <= Convert.ToDateTime(new_time_add_day).ToUniversalTime()))
                                {
                                    card.HasShadow = true;
                                    card.HasShadow = false;
                                    card.BorderColor = Color.FromHex("#28C2B0");
                                    card.Padding = new Thickness(10, 10, 10, 10);

                                    grid.Children.Add(new Image
                                    {
                                        Scale = 0.5,
                                        Margin = new Thickness(0, 0, 35, 0),
                                        HorizontalOptions = LayoutOptions.End,
                                        WidthRequest = 43,
                                        HeightRequest = 44,
                                        Source = ImageSource.FromResource("CareWorker.Assets.current_shift_icon.png")
                                    }, 2, 0);
                                }
                            }
                            layout.Children.Add(view);
                        }
                    }
                    // The shared list is replaced only after every card is built. A failed request
                    // or a parse error leaves the previous list in place.
                    shiftDetails_List = shifts;
                    Utils.UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    Utils.UserDialogs.Instance.HideLoading();
                }
            }
            else
            {
                Utils.UserDialogs.Instance.HideLoading();
            }
        }
#endif
    }
}
