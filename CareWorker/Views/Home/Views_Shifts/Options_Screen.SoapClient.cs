/*
 * Runs the shift options page, where each tap handler starts one action for the current shift:
 * fetching the next care visit and opening its care plan, clocking in and navigating to the
 * client, checking out, calling or locating the client, or opening notifications. The handlers
 * share state held in static members: EventIndForm.shiftInfo and its check-in flag,
 * CareShiftDetails.shiftinDetails and AppSettings values such as the user IDs and the From and To
 * coordinates. Work that runs off the UI thread goes back to it through
 * Device.BeginInvokeOnMainThread before it touches the page. Clocking in follows a set order:
 * import the client postcode, clock in, measure the trip, then either save an overnight shift or
 * show the clock-in dialog and launch navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using CareWorker.Services;
using System.Threading.Tasks;
using System.Net.Http;
using CareWorker.Models;
using CareWorker.View;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;
using CareWorker.Resources;

namespace CareWorker.Views.Home.Views_Shifts
{
    public partial class Options_Screen : ContentPage
    {
        public Options_Screen()
        {
            InitializeComponent();

            Title = AppResources.OptionsTitle;
        }

        /// <summary>
        /// Shows the busy view, then works on a thread-pool task. It posts a SOAP request carrying
        /// AppSettings.sUserID, saves the returned tasks and opens CarePlan_Screen for the first
        /// one.
        /// </summary>
        private void CarePlan_Tapped1(object s, EventArgs args)
        {

                ShowNotReadyView();

                            Task.Run(async () =>
                            {
                                try
                                {

                            var clientHandler = new System.Net.Http.HttpClientHandler();

                            var client = new HttpClient(clientHandler);
                            // After 30 seconds PostAsync throws, and the catch below restores the
                            // ready view.
                            client.Timeout = new TimeSpan(0, 0, 30);

                            var ep = new Uri("https://uat.carevisits.example/MxService.svc?wsdl");

                                    // The envelope is built by concatenating strings, and the user
                                    // ID is placed as raw text inside the Id element.
                                    var contentstr =
                                        $"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
                                        $"<s:Body>" +
                                        $"<GetNextCareVisit xmlns=\"http://carevisits.example/services\">" +
                                        $"<Id>" + AppSettings.sUserID + "</Id>" +
                                        $"</GetNextCareVisit>" +
                                        $"</s:Body>" +
                                        $"</s:Envelope>";

                                    var resTask = await client.PostAsync(ep, new StringContent(contentstr, Encoding.UTF8, "text/xml"));

                                    var reXml = resTask.Content.ReadAsStringAsync().Result;

                                // Deserialization happens only when the raw response text contains
                                // the result element name. Otherwise the freshly constructed
                                // BodyObject is used as it is.
                                BodyObject returObj = new BodyObject();

                                if (reXml.Contains("GetNextCareVisitResult"))
                                {
                                   returObj  = (BodyObject) XmlHelper.DeserializeXml<BodyObject>(reXml).Body;
                                }

                                    // Each task is stamped with AppSettings.UserId before
                                    // CareTask.Save, so the saved rows carry the current carer's
                                    // ID.
                                    foreach (CareTask t in returObj
                                    .GetNextCareVisitResult.Tasks_COLIST)
                                    {
                                        t.Carer_ID = AppSettings.UserId;
                                        CareTask.Save(t);
                                    }

                                    // With no tasks, the page restores the ready view and calls
                                    // ClearShift_1 on the main thread, then returns without
                                    // navigating.
                                    if (returObj
                                    .GetNextCareVisitResult.Tasks_COLIST.Count == 0)
                                    {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ShowReadyView();
                                    ClearShift_1();
                                });
                                return;

                            }
                                // Only the first task is passed on, as a JSON string for the
                                // CarePlan_Screen constructor.
                                String valueToPass = JsonHelper.Serialize(returObj
                                .GetNextCareVisitResult.Tasks_COLIST[0]);

                                    // The push is awaited before ShowReadyView, so the busy view
                                    // stays up until the care plan page has been pushed.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Navigation.PushAsync(new CarePlan_Screen(valueToPass));

                                        ShowReadyView();
                                    });
                                          
                                }
                                catch (Exception ex)
                                {
                                    // A failure in the request, the parsing or the saving ends
                                    // here, and only the ready view is restored, with no message.
                                    ShowReadyView();
                                }

                            });

        }

        private async void OnDriveTappedAsync(object s, EventArgs args)
        {

                await Clockinmethod();

        }

        private async void OnCheckInTapped(object s, EventArgs args)
        {

                await CheckInAsync();

        }

        /// <summary>
        /// Requires EventIndForm.isCarecheckinStatus. When the user is checked in, arrival is
        /// recorded only if the shift belongs to the current user, and SignatureOption opens either
        /// way. When not checked in, a warning is shown and the method returns.
        /// </summary>
        private async void OnCheckOutTapped(object s, EventArgs args)
        {
                try
                {

                if(EventIndForm.isCarecheckinStatus==true)
                {
                    // Compares strings: a Carer_Sys_No of 42 becomes "42" and matches a UserId of
                    // "42".
                    if (AppSettings.UserId.Equals(EventIndForm.shiftInfo.Carer_Sys_No.ToString()))
                    {
                        Time_Arrived(EventIndForm.shiftInfo);
                    }

                }
                else
                {
                            await DisplayAlert("Warning", "Please check in before the shift", "Ok");
                            return;


                        }

                    await Navigation.PushAsync(new SignatureOption());
                }
                catch(Exception ex)
                {
                    await DisplayAlert("warning", ex.Message, "Ok");
                }

        }

        /// <summary>
        /// Dials the first number that is non-null and at most 11 characters long, checked in the
        /// order Mobile_Phone_Number1, Mobile_Phone_Number2, Phone_Home. For example, a
        /// 12-character first mobile is skipped and an 11-character second mobile is dialled. If no
        /// number qualifies, nothing happens.
        /// </summary>
        private async void OnCallTapped(object s, EventArgs args)
        {
                try
                {
                    if (CareShiftDetails.shiftinDetails == null)
                    {
                        NotFound();

                    }
                    else
                    {
                        if(CareShiftDetails.shiftinDetails.Mobile_Phone_Number1!=null && CareShiftDetails.shiftinDetails.Mobile_Phone_Number1.Length<=11)
                        {
                            PhoneDialer.Open(CareShiftDetails.shiftinDetails.Mobile_Phone_Number1);
                        }else if(CareShiftDetails.shiftinDetails.Mobile_Phone_Number2 != null && CareShiftDetails.shiftinDetails.Mobile_Phone_Number2.Length <= 11)
                        {
                            PhoneDialer.Open(CareShiftDetails.shiftinDetails.Mobile_Phone_Number2);
                        }else if (CareShiftDetails.shiftinDetails.Phone_Home != null && CareShiftDetails.shiftinDetails.Phone_Home.Length <= 11)
                        {
                            PhoneDialer.Open(CareShiftDetails.shiftinDetails.Phone_Home);
                            
                            }
					}
                }catch(Exception ex)
                {
                    await DisplayAlert("Warning", ex.Message, "Ok");
                }
        }

        /// <summary>
        /// Geocodes the client's FullAddress, takes the first match and opens the device map app
        /// with the label "Client location". With no match it returns silently.
        /// </summary>
        private async void OnDirectionsTapped(object s, EventArgs args)
        {
                try
                {
                IEnumerable<Location> locations =
                    await Geocoding.GetLocationsAsync(CareShiftDetails.shiftinDetails.FullAddress);

                Location location = locations?.FirstOrDefault();

                if (location == null)
                    return;

                                // These four properties are cleared so that only the coordinates
                                // are set on the location passed to the map launcher.
                                location.CourseInDegrees = null;
                                location.Altitude = null;
                                location.Speed = null;
                                location.Accuracy = null;

                
                var options = new MapLaunchOptions { Name = "Client location" };


                await Xamarin.Essentials.Map.OpenAsync(location,options);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Warning", ex.Message, "Ok");
                }
        }

        /// <summary>
        /// The push is not awaited, so the handler returns before navigation finishes.
        /// </summary>
        private void ClickNotifications(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notifications());
        }


        /// <summary>
        /// Needs EventIndForm.shiftInfo, and calls NotFound when it is null. MapRoute is checked
        /// only after the postcode import and a fixed 2-second pause. The method proceeds only when
        /// MapRoute is set.
        /// </summary>
        private async Task Clockinmethod()
        {
            try
            {
                if (EventIndForm.shiftInfo == null)
				{
                    NotFound();

                }
                else
				{
                    ShowNotReadyView(AppResources.OptionsScreen_GettingDirections);
                   
                    await Import_Postcode(EventIndForm.shiftInfo.Client_Post_Code);
                    await Task.Delay(2000);
                    ShowReadyView();


                    if (MapRoute != null)
                    {
                        // Clocking in happens before the location and distance lookups, so the
                        // early returns below leave the clock-in already done.
                        await EventIndForm.Clock_in();
                        var request = new Xamarin.Essentials.LocationRequest(Xamarin.Essentials.GeolocationAccuracy.Medium);
                        var location = await Xamarin.Essentials.Geolocation.GetLocationAsync(request);

                        var postcodeService = new PostcodeService();

                        double currentlatitude = location.Latitude;
                        double currentlongitude = location.Longitude;

                        double destinationlatitude = Convert.ToDouble(EventIndForm.shiftInfo.LATITUDE);
                        double destinationlongitude = Convert.ToDouble(EventIndForm.shiftInfo.LONGITUDE);

                        DistanceResponse distanceResponse = await postcodeService.GetDistance(currentlatitude, currentlongitude, destinationlatitude, destinationlongitude);
                        // Uses the first row's first element and formats it with one decimal
                        // place. For example, a Value of 100 multiplied by the factor gives
                        // 0.0621, which formats as "0.1". A Value below about 80.5 formats as
                        // "0.0" and stops the method at the check below.
                        String Traveldistance = string.Format("{0:0.0}", (distanceResponse.Rows[0].Elements[0].Distance.Value * 0.000621371192237334));

                        String TravelTime = "";
                        if (distanceResponse.Rows[0].Elements[0].Duration != null)
                        {
                            // From and To are written as "longitude,latitude" strings, and only
                            // when a duration came back.
                            TravelTime = GetTimeString((int)distanceResponse.Rows[0].Elements[0].Duration.Value);
                            AppSettings.From = currentlongitude.ToString() + "," + currentlatitude.ToString();
                            AppSettings.To = destinationlongitude.ToString() + "," + destinationlatitude.ToString();
                        }

                        // Stops when the formatted distance is "0.0" or when no duration was
                        // returned, which leaves TravelTime empty.
                        if (string.Compare("0.0", Traveldistance) == 0 || string.Compare("", TravelTime) == 0)
                        {
                            ShowReadyView();
                            return;
                        }
                        // Stops when the route's from and to postcodes are equal.
                        if (string.Compare(MapRoute.FromPostcode, MapRoute.ToPostcode) == 0)
                        {
                            ShowReadyView();
                            return;
                        }
                     

                       
                        // Compares only the day of the month. A shift from the 5th into the 6th
                        // saves and sets sSaveData without the dialog or navigation. A shift from
                        // the 31st into the 1st compares 1 > 31 and takes the other branch.
                        if(CareShiftDetails.shiftinDetails.Expected_End.Day > CareShiftDetails.shiftinDetails.Expected_Start.Day)
                        {
                            SaveChanges();
                            AppSettings.sSaveData = true;
                        }
                        else
                        {
                            
                            clockin_Frame = new Frame()
                            {
                                Padding = 10,
                                Margin = 0,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                BackgroundColor = Color.White,
                            };
                            AddTheClockInClockOut();

                            String starttime;
                            String endtime;

                            // Builds the date as a two-digit day and an abbreviated month,
                            // followed by a comma and the year.
                            strdate = EventIndForm.startdate.Date.ToString("dd MMM");

                            strdate += ", " + EventIndForm.startdate.Date.Year;

                            // TimeOfDay gives text such as "09:30:00". IndexOf(":") returns 2, so
                            // Substring(0, 5) keeps "09:30".
                            starttime = "" + EventIndForm.startdate.TimeOfDay;
                            endtime = "" + EventIndForm.enddate.TimeOfDay;

                            int s_index = starttime.IndexOf(":");
                            int e_index = endtime.IndexOf(":");

                            starttime = starttime.Substring(0, s_index + 3);
                            endtime = endtime.Substring(0, e_index + 3);


                            startdate = starttime;
                            enddate = endtime;

                


                                AppSettings.sHaveClockedIn = true;
                                AppSettings.sHaveClockedIn = true;

                                // These values replace the trimmed times with the full expected
                                // start and end from the shift details. They feed
                                // clocked_in_time_1, the expected times and Calculate.
                                starttime = CareShiftDetails.shiftinDetails.Expected_Start.ToString("dd MMM, yyyy HH:mm");
                                endtime = CareShiftDetails.shiftinDetails.Expected_End.ToString("dd MMM, yyyy HH:mm");
                            clocked_in_time_1 = starttime;

                            Expectd_start_time = starttime;
                            Expectd_end_time = endtime;

                                Calculate(starttime, endtime);

                                AppSettings.sHaveClockedIn = true;

                                // After the user dismisses the alert, navigation launches only if
                                // both From and To are set, and SaveChanges then runs on the main
                                // thread.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayAlert("Clocked In", "You have clocked in, we will now navigate to your client.", "Ok");

                                if (AppSettings.From != null && AppSettings.To != null)
                                    MapLauncher_Cltnav(AppSettings.From, AppSettings.To);
                                    SaveChanges();

                                });

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowReadyLabel();
                            });

                            // The session flag and RidSelf are set before Next_Visit is called.
                            sessionStarted = true;


                            RidSelf = true;
                            Next_Visit();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowReadyView();
                            });
                        }
                       
                    }
                }
            }
            catch(Exception ex)
            {
                // A failure in clocking in, getting the location or looking up the distance is
                // shown to the user as a warning.
                await DisplayAlert("Warning", ex.Message, "Ok");
            }
        }

    }
}
