/*
 * Handles the taps on a shift's options page and runs drive tracking for the shift at indexValue
 * in Shift_Summaries.shiftDetails_List. Confirming a drive start or stop posts the device position
 * to the drive service. An accepted start sets the shift's readyTodriveStatus to "DriveIn" and, if
 * the worker is not clocked in, starts ReadyToDrive on a background task. ReadyToDrive calls
 * UploadFCM every 30 seconds until the worker is within 30 metres, clocks in, or the status leaves
 * "DriveIn"; each call signs in for a token, asks for an ETA and posts a live-location record. The
 * other handlers open directions, dial the agency and push the care plan, notifications and
 * clock-out pages, logging failures to Segment analytics.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using CareWorker.Models;
using CareWorker.Data;
using System.Net.Http;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using Xamarin.Essentials;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Syncfusion.SfSchedule.XForms;
using CareWorker.Views.Home.Views_Shifts.ShiftOptions;
using CareWorker.Utils;

namespace CareWorker.Views.Home.Views_Shifts
{
    public partial class Options_Screen : ContentPage
    {
        /// <summary>
        /// As an async void method it returns to its caller at the first await, and every failure
        /// ends in the outer catch as an analytics event. The caller never learns whether the
        /// upload worked.
        /// </summary>
        async void UploadFCM(double latitude, double longitude)
        {

            try
            {
                // One HttpClient serves three requests in order: token, ETA, then the
                // live-location post, which uses the results of the first two.
                using (var cl = new HttpClient())
                {
                    var sContentType = "application/json";
                    JObject jObject = new JObject();

                    // oJsonObject is the body of the final live-location post. The ETA step later
                    // adds ETA and ShiftDelay to it, so those keys are missing whenever that step
                    // fails.
                    var oJsonObject = new JObject();
                    oJsonObject.Add("Title", "CaregiverApp");

                    oJsonObject.Add("latitude", latitude);
                    oJsonObject.Add("longitude", longitude);
                    oJsonObject.Add("caregiverName", Shift_Summaries.shiftDetails_List[indexValue].caregiverName);
                    oJsonObject.Add("clientName", Shift_Summaries.shiftDetails_List[indexValue].careClientName);
                    oJsonObject.Add("caregiverImage", Shift_Summaries.shiftDetails_List[indexValue].caregiverImageUrl);
                    oJsonObject.Add("clientLat", Shift_Summaries.shiftDetails_List[indexValue].latitude);
                    oJsonObject.Add("clientLong", Shift_Summaries.shiftDetails_List[indexValue].longitude);
                    oJsonObject.Add("AppointmentID", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    oJsonObject.Add("ClientLocationID", Shift_Summaries.shiftDetails_List[indexValue].clientLocation);
                    oJsonObject.Add("ShiftStartTime", Shift_Summaries.shiftDetails_List[indexValue].startTime);

                    // Gives year, day, then month with no padding on day or month, then the
                    // 24-hour time. For example, day 3 of month 7 at 09:05:07 becomes <year>-3-7
                    // 09:05:07.
                    oJsonObject.Add("DateTime", DateTime.Now.ToString("yyyy-d-M HH:mm:ss"));
                    oJsonObject.Add("patientDeviceToken", Shift_Summaries.shiftDetails_List[indexValue].patientDeviceToken);
                    oJsonObject.Add("patientDeviceType", Shift_Summaries.shiftDetails_List[indexValue].patientDeviceType);
                    // Stays empty if the sign-in below fails or returns no idToken. The
                    // live-location post still goes out, with an empty auth value.
                    string authToken = "";

                    try
                    {
                        // Credentials body for the identity endpoint. Only the idToken of its JSON
                        // reply is used.
                        jObject = new JObject();
                        jObject.Add("email", "support@caregiver-app.example");
                        jObject.Add("returnSecureToken", true);
                        jObject.Add("password", "YOUR_PASSWORD");
                        // authToken is still empty at this point, so this branch runs and the
                        // sign-in request is made on every call.
                        if (string.IsNullOrWhiteSpace(authToken))
                        {
                            HttpResponseMessage response = await cl.PostAsync(Constants.identityHost + "/identitytoolkit/v3/relyingparty/verifyPassword?key=YOUR_GOOGLE_API_KEY", new StringContent(jObject.ToString(), System.Text.Encoding.UTF8, sContentType));
                            // A non-success status throws here into the catch below. That catch
                            // only tracks the error, and the method carries on to the ETA request
                            // without a token.
                            response.EnsureSuccessStatusCode();
                            GetAuthenticatedToken responseModel = JsonConvert.DeserializeObject<GetAuthenticatedToken>(await response.Content.ReadAsStringAsync());
                            if (!string.IsNullOrWhiteSpace(responseModel.idToken))
                            {
                                authToken = responseModel.idToken;
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Analytics.Client.Track(Settings.EmployeUUID, "Exception in Fetch Token line 1748",new Segment.Model.Properties() {
                            { "User Email", Settings.Email },
                            { "Exception Message", ex.Message },
                            { "Exception ", ex.StackTrace }
                        });
                    }
                    try
                    {

                        // Asks for travel time from the current position (origins) to the client's
                        // stored coordinates (destinations). One origin and one destination are
                        // sent, so one row with one element is expected back.
                        var responsemaps = await cl.GetAsync(Constants.distanceMatrixHost + "/maps/api/distancematrix/json?units=imperial&origins=" + latitude.ToString() + "," + longitude.ToString() + "&destinations=" + Shift_Summaries.shiftDetails_List[indexValue].latitude + "," + Shift_Summaries.shiftDetails_List[indexValue].longitude + "&key=YOUR_GOOGLE_API_KEY");
                        responsemaps.EnsureSuccessStatusCode();
                        GoogleETA_Custom value = JsonConvert.DeserializeObject<GoogleETA_Custom>(await responsemaps.Content.ReadAsStringAsync());
                        // ETA and ShiftDelay are added only when status is exactly "OK". Any other
                        // status, or an exception in this block, leaves both out of the payload.
                        if (!string.IsNullOrWhiteSpace(value.status) && value.status.Equals("OK"))
                        {
                            foreach (GoogleDirectionsRows_Custom row in value.rows)
                            {
                                foreach (GoogleDirectionsElements_Custom element in row.elements)
                                {
                                    // duration.value is the travel time in seconds; duration.text
                                    // is the readable form sent as ETA.
                                    var dur = element.duration.value;
                                    oJsonObject.Add("ETA", element.duration.text);
                                    // startTime must parse as a time of day such as "09:00:00". A
                                    // value TimeSpan.Parse rejects throws into the empty catch
                                    // below, after ETA has already been added.
                                    TimeSpan dt1 = TimeSpan.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime);
                                    TimeSpan dt2 = TimeSpan.Parse(DateTime.Now.ToString("HH:mm:ss"));

                                    // diff is the seconds left until the shift starts, using time
                                    // of day only, and is negative once the start has passed.
                                    // Example: start 09:00:00 and now 08:40:00 give diff 1200.
                                    var diff = (dt1 - dt2).TotalSeconds;
                                    // delay is how far arrival would run past the start. With diff
                                    // 1200, a 2400 s drive gives delay 1200, which is above 900
                                    // but not 1800, so "15 minutes". A 3100 s drive gives 1900 and
                                    // "30 minutes". A 2000 s drive gives 800 and "No Delay".
                                    if (dur > diff)
                                    {
                                        var delay = dur - diff;
                                        if (delay > 1800)
                                        {
                                            oJsonObject.Add("ShiftDelay", "30 minutes");
                                        }
                                        else if (delay > 900)
                                        {
                                            oJsonObject.Add("ShiftDelay", "15 minutes");
                                        }
                                        else
                                        {
                                            oJsonObject.Add("ShiftDelay", "No Delay");
                                        }


                                    }
                                    else
                                    {
                                        // The drive fits within, or exactly matches, the time left
                                        // before the start.
                                        oJsonObject.Add("ShiftDelay", "No Delay");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception MapsEx)
                    {

                    }
                    // Posts the payload under a path built from the caregiver's UUID, with the
                    // sign-in token as the auth query value. A non-success status throws into the
                    // outer catch.
                    var response1 = await cl.PostAsync(Constants.liveLocationURI + Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID + ".json?auth=" + authToken, new StringContent(oJsonObject.ToString(), System.Text.Encoding.UTF8, sContentType));
                    response1.EnsureSuccessStatusCode();
                    await response1.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
            }
        }

        /// <summary>
        /// showing progress bar overlay
        /// </summary>
        void ShowProgessBar()
        {
            try
            {
                // Create layout
                Grid grid = new Grid();
                // Rows split the height 3:1. The percentage sits at the bottom of the top row and
                // the status text at the top of the lower row, so both meet at the three-quarter
                // line.
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                // Create progress label, append percentage symbol
                Label valueLabel = new Label();
                valueLabel.BindingContext = circularProgressBar;
                // Shows the Progress property of circularProgressBar with a percent sign; for
                // example, a Progress of 42 shows "42%".
                valueLabel.SetBinding(Label.TextProperty, new Binding { Path = "Progress", StringFormat = "{0}%" });
                valueLabel.HorizontalTextAlignment = TextAlignment.Center;
                valueLabel.VerticalOptions = LayoutOptions.End;
                valueLabel.FontSize = 15;
                valueLabel.TextColor = Color.FromHex("#393f4d");
                Grid.SetRow(valueLabel, 0);
                grid.Children.Add(valueLabel);

                // Create status label
                Label label = new Label();
                label.Text = "Please wait";
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.VerticalOptions = LayoutOptions.Start;
                label.FontSize = 15;
                label.TextColor = Color.FromHex("#393f4d");
                Grid.SetRow(label, 1);
                grid.Children.Add(label);

                // The grid becomes the progress bar's content and the progress bar becomes the
                // overlay's content, so nothing appears unless the overlay is visible.
                circularProgressBar.Content = grid;
                overlay.IsVisible = true;
                overlay.Content = circularProgressBar;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
            }
        }

        void ClickNotifications(Object sender, EventArgs e)
        {
            try
            {
                // PushAsync is not awaited, so only exceptions raised before it returns its task
                // reach the catch below.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"},
                    {"Function","ClickNotifications"}
                });
            }
        }

        /// <summary>
        /// when event hadles to start drive or stop drive
        /// </summary>
        async void OnDriveTappedAsync(object sender, EventArgs args)
        {
            try
            {
                // A true result is treated as location being unavailable: the worker is alerted,
                // the event is tracked and nothing is posted.
                if (DependencyService.Get<Interfaces.ICheck_LocationAccess>().GetLocationStatus())
                {
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_location, AppResources.alert_ok);
                    Analytics.Client.Track(Settings.EmployeUUID, "Geolocation is disabled! When Click on Ready-To-Drive Button", new Segment.Model.Properties()
                    {
                        {"User Email",Settings.Email },
                        {"Permission Status ","Denied" }
                    });
                    return;
                }
                // The overlay goes up before the confirmation prompt. Each later path, including a
                // No answer and any exception, hides it again.
                overlay.IsVisible = true;
                //Get Current Location to post drive location
                Location location = new Location(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));

                //Show Alerts
                String answer1 = AppResources.alert_optionscreen_startDrive;
                // The current label text decides the direction. If it already shows the stop-drive
                // text this tap is a stop, otherwise a start; answer1 keeps that choice for the
                // tracking check further down.
                if (drive_Label.Text.Contains(AppResources.optionscreen_stopdrive))
                {
                    answer1 = AppResources.alert_optionscreen_stopDrive;
                }

                var answer = await DisplayAlert(AppResources.alert_message, answer1, AppResources.alert_yes, AppResources.alert_no);

                if (answer)
                {
                    using (var client = new HttpClient())
                    {
                        JObject jObject = new JObject();
                        jObject.Add("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID);
                        // Facility shifts send fac_shiftId to the facility drive endpoint, and
                        // other shifts send the appointment ID to the regular one. Both choices
                        // use the same isFacilityShift flag, so the ID and endpoint always match.
                        if (isFacilityShift)
                        {
                            jObject.Add("facilityShiftId", fac_shiftId);
                        }
                        else
                        {
                            jObject.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        }
                        jObject.Add("latitude", location.Latitude);
                        jObject.Add("longitude", location.Longitude);
                        // The session token travels in the JSON body as jwtToken rather than as a
                        // header.
                        jObject.Add("jwtToken", Settings.SessionId);
                        string postData1 = Constants.drive_update_service;
                        if (isFacilityShift)
                        {
                            postData1 = Constants.drive_fac_update_service;
                        }

                        // A network failure here is outside the inner try, so it reaches the outer
                        // catch, which hides the overlay and tracks the error.
                        var response = await client.PostAsync(Constants.baseUrl + postData1, new StringContent(jObject.ToString(), System.Text.Encoding.UTF8, "application/json"));
                        try
                        {
                            // A non-success status or an unreadable body only hides the overlay;
                            // the label and shift status stay unchanged.
                            response.EnsureSuccessStatusCode();
                            JsonResponse_DriveMileage response_status = JsonConvert.DeserializeObject<JsonResponse_DriveMileage>(await response.Content.ReadAsStringAsync());
                            overlay.IsVisible = false;
                            //If stop drive services
                            if (drive_Label.Text.Contains(AppResources.optionscreen_stopdrive))
                            {
                                // Only ResponseCode "102" changes state. Any other code leaves the
                                // label and status as they were and shows no message.
                                if (response_status.ResponseCode.Equals("102"))
                                {
                                    // Setting DriveOut ends a running ReadyToDrive loop at its
                                    // next check, which comes after its current 30-second wait.
                                    Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus = "DriveOut";
                                    drive_Label.Text = AppResources.optionscreen_startdrive;
                                    await DisplayAlert(AppResources.alert_message, AppResources.alert_optionscreen_drive_1 + response_status.timeDiff + AppResources.alert_optionscreen_drive_2 + response_status.distance + AppResources.alert_optionscreen_drive_3, AppResources.alert_ok);
                                    // The distance is added after the label, status and message
                                    // are updated. A distance Double.Parse rejects throws into the
                                    // catch below with the stop already shown, and
                                    // readyToDriveDistance is not increased.
                                    Shift_Summaries.shiftDetails_List[indexValue].readyToDriveDistance += Double.Parse(response_status.distance);
                                }

                            }
                            else
                            { //If start drive services
                                if (response_status.ResponseCode.Equals("102"))
                                {
                                    // ReadyToDrive's loop keeps running only while the status is
                                    // DriveIn, and the check after this block needs it to start
                                    // the loop at all.
                                    Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus = "DriveIn";
                                    drive_Label.Text = AppResources.optionscreen_stopdrive;
                                    await DisplayAlert(AppResources.alert_message, AppResources.alert_optionscreen_drive, AppResources.alert_ok);
                                }


                            }
                        }
                        catch (Exception observableException)
                        {
                            overlay.IsVisible = false;
                        }
                    }
                    // This runs only after a start that the server accepted, and only while the
                    // worker is not clocked in. It keeps the tracking loop off the UI thread.
                    await Task.Run(() =>
                    {
                        // ConfigureAwait(false) lets the rest of this handler, including the
                        // analytics call that reads drive_Label.Text, resume off the UI thread.
                        if (!Shift_Summaries.shiftDetails_List[indexValue].isClockedIn && answer1 == AppResources.alert_optionscreen_startDrive && Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus == "DriveIn")
                        {
                            // ReadyToDrive is async void, so the lambda returns at its first
                            // await. This Task.Run then completes without waiting for the tracking
                            // loop, whose later passes resume on thread-pool threads.
                            ReadyToDrive();
                        }
                    }).ConfigureAwait(false);
                }
                else
                {
                    overlay.IsVisible = false;
                }
                // Tracked after either answer, with Option true or false and the label as it
                // stands after the server reply.
                Analytics.Client.Track(Settings.EmployeUUID, "Click on Ready to Drive",new Segment.Model.Properties()
                {
                    {"User Email",Settings.Email },
                    {"Option",answer },
                    {"DriveLabel", drive_Label.Text }
                });
            }
            catch (Exception ex)
            {
                // Covers failures in the prompt and in the request before the inner try, so the
                // overlay does not stay up.
                overlay.IsVisible = false;
                ex.GetBaseException();
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"},
                    {"Function","OnDriveTappedAsync"}
                });
            }
        }

        /// <summary>
        /// opens the platform's map app with directions to the client
        /// </summary>
        async void OnDirectionsTapped(object sender, EventArgs args)
        {
            //For analytics
            try
            {
                // The tap is tracked before the location check, so it is recorded even when no map
                // opens.
                Analytics.Client.Track(Settings.EmployeUUID, "Click on Directions",new Segment.Model.Properties()
                {
                    {"User Email", Settings.Email }
                });
                if (DependencyService.Get<Interfaces.ICheck_LocationAccess>().GetLocationStatus())
                {
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_location, AppResources.alert_ok);
                    Analytics.Client.Track(Settings.EmployeUUID, "Geolocation is disabled! When Click on Directions Button", new Segment.Model.Properties()
                    {
                        {"User Email",Settings.Email },
                        {"Permission Status ","Denied" }
                    });
                    return;
                }
                // Platforms other than iOS, Android and UWP match no case and open nothing.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // Coordinates are used when both are non-blank; otherwise the stored
                        // address is the destination. dirflg=d asks Apple Maps for driving
                        // directions.
                        if (!String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].latitude) && !String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].longitude))
                        {
                            Device.OpenUri(new Uri(string.Format("http://maps.apple.com/?daddr=" + Shift_Summaries.shiftDetails_List[indexValue].latitude + "," + Shift_Summaries.shiftDetails_List[indexValue].longitude + "&dirflg=d")));
                        }
                        else
                        {
                            Device.OpenUri(new Uri(string.Format("http://maps.apple.com/?daddr=" + Shift_Summaries.shiftDetails_List[indexValue].address + "&dirflg=d")));

                        }
                        break;
                    case Device.Android:
                        if (!String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].latitude) && !String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].longitude))
                        {
                            Device.OpenUri(new Uri(string.Format("http://maps.google.com/?daddr=" + Shift_Summaries.shiftDetails_List[indexValue].latitude + "," + Shift_Summaries.shiftDetails_List[indexValue].longitude)));
                        }
                        else
                        {
                            Device.OpenUri(new Uri(string.Format("http://maps.google.com/?daddr=" + Shift_Summaries.shiftDetails_List[indexValue].address)));
                        }
                        break;
                    case Device.UWP:
                        // UWP always uses the address, never the coordinates, through the bingmaps
                        // URI scheme.
                        Device.OpenUri(new Uri(string.Format("bingmaps:?where=" + Shift_Summaries.shiftDetails_List[indexValue].address)));
                        break;
                }

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
            }
        }

        /// <summary>
        /// when event hadles to read to drive with background services
        /// </summary>
        async void ReadyToDrive()
        {
            try
            {
                //Target distance with x meters of location using haversine distance formula
                double latitude = double.Parse(Shift_Summaries.shiftDetails_List[indexValue].latitude, System.Globalization.CultureInfo.InvariantCulture);
                double longitude = double.Parse(Shift_Summaries.shiftDetails_List[indexValue].longitude, System.Globalization.CultureInfo.InvariantCulture);
                Xamarin.Forms.Maps.Position targetLocation = new Xamarin.Forms.Maps.Position(latitude, longitude);
                Xamarin.Forms.Maps.Position sourceLocation = new Xamarin.Forms.Maps.Position(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));
                Location location1 = new Location(latitude, longitude);
                Location location2 = new Location(sourceLocation.Latitude, sourceLocation.Longitude);
                // Converts miles to metres: times 1.609344 gives kilometres, then times 1000 gives
                // metres. For example, 0.5 miles becomes 0.804672 km, then 804.672 m, well above
                // the 30 m threshold.
                double distanceBetweenLocations = Xamarin.Essentials.Location.CalculateDistance(location1, location2, DistanceUnits.Miles);
                distanceBetweenLocations = distanceBetweenLocations * 1.609344;
                distanceBetweenLocations = distanceBetweenLocations * 1000;
                // Repeats while the worker is 30 m or more from the client and still driving. Each
                // pass uploads the position and then waits 30 s before measuring again.
                while (distanceBetweenLocations >= 30 && Shift_Summaries.shiftDetails_List[indexValue].readyTodriveStatus == "DriveIn")
                {
                    using (var client = new HttpClient())
                    {

                        flagReadyToDrive = true;
                        // UploadFCM is async void and not awaited, so the wait starts at once, and
                        // an upload slower than 30 s can overlap the next one. The first pass
                        // sends the position read before the loop.
                        UploadFCM(sourceLocation.Latitude, sourceLocation.Longitude);
                        await Task.Delay(30000);
                        // Re-reads the stored position after each wait and recomputes the metre
                        // distance the same way as above.
                        sourceLocation = new Xamarin.Forms.Maps.Position(double.Parse(Settings.Latitute), double.Parse(Settings.Longitute));
                        Location location2_modified = new Location(sourceLocation.Latitude, sourceLocation.Longitude);
                        distanceBetweenLocations = Xamarin.Essentials.Location.CalculateDistance(location1, location2_modified, DistanceUnits.Miles);
                        distanceBetweenLocations = distanceBetweenLocations * 1.609344;
                        distanceBetweenLocations = distanceBetweenLocations * 1000;

                        // Clocking in forces the distance to 29, just under the 30 m threshold, so
                        // the loop ends at its next check even if the worker is still far away.
                        if (Shift_Summaries.shiftDetails_List[indexValue].isClockedIn)
                        {
                            distanceBetweenLocations = 29;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.GetBaseException();
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", e.StackTrace },
                    {"Exception Message ", e.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
            }
        }

        /// <summary>
        /// calls client on clicking phone icon on home screen
        /// </summary>
        void OnCallTapped(object sender, EventArgs args)
        {
            // The stored number follows the tel: scheme; for example, 0123 gives tel:0123.
            try
            {

                // Dials the agency contact number stored for this shift. An error is only tracked.
                Device.OpenUri(new Uri(string.Format("tel:{0}", Shift_Summaries.shiftDetails_List[indexValue].agencyContactNo)));

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
            }

        }

        /// <summary>
        /// calls carplan page on clicking carplan  tab on home page
        /// </summary>
        void CarePlan_Tapped1(object sender, EventArgs e)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Click on Care Plan on Options Screen",new Segment.Model.Properties()
                {
                    {"User Email",Settings.Email }
                });
                // Facility shifts open the care plan by fac_shiftId, other shifts by their list
                // index. PushAsync is not awaited, so a navigation error after it starts does not
                // reach the catch.
                if (isFacilityShift)
                {
                    Navigation.PushAsync(new Options_CarePlan(fac_shiftId));
                }
                else
                {
                    Navigation.PushAsync(new Options_CarePlan(indexValue));
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
            }

        }

        async void OnCheckOutTapped(object sender, EventArgs args)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Click on ClockOut",new Segment.Model.Properties()
                {
                    {"User Email",Settings.Email }
                });
                // Clock-out is blocked the same way as driving when location is unavailable: an
                // alert, a tracking event and no navigation.
                if (DependencyService.Get<Interfaces.ICheck_LocationAccess>().GetLocationStatus())
                {
                    await DisplayAlert(AppResources.alert_alert, AppResources.alert_location, AppResources.alert_ok);
                    Analytics.Client.Track(Settings.EmployeUUID, "Geolocation is disabled! When Click on Clock-out Button", new Segment.Model.Properties()
                    {
                        {"User Email",Settings.Email },
                        {"Permission Status ","Denied" }
                    });
                    return;
                }
                // Clock-out continues on the OtherComments page. Facility shifts pass both
                // fac_shiftId and the list index, other shifts only the index.
                if (isFacilityShift)
                {
                    await Navigation.PushAsync(new OtherComments(fac_shiftId, indexValue));
                }
                else
                {
                    await Navigation.PushAsync(new OtherComments(indexValue));
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",new Segment.Model.Properties()
                {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "HomeCare_Form"}
                });
                // Rethrowing from an async void handler raises the exception on the UI
                // synchronization context, where no caller can catch it, after it has been
                // tracked.
                throw ex;
            }
        }
    }
}
