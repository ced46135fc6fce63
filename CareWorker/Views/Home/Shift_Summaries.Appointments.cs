/*
 * Fetches the signed-in worker's shifts for the selected date from the web service and renders
 * each shift as a card in the page's layout, then keeps the sorted shifts in shiftDetails_List.
 * GetAppointments posts the email, date and session token, records the call with Segment, and on a
 * "102" response walks the shifts in start-time order. For each shift it picks the card colour,
 * status text and buttons from its status, dates, check-in and task counts. Buttons carry the
 * shift id in ClassId and StyleId and are wired to handlers on the same page. A failed or
 * non-"102" response sends the user back, either to a fresh HomePage root or by popping the page,
 * and exceptions are logged rather than shown.
 */
using CareWorker.Data;
using CareWorker.Models;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using CareWorker.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CareWorker.Utils.Settings;
using Segment;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Essentials;

namespace CareWorker.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Shift_Summaries : ContentPage
    {
        /// <summary>
        /// Runs as async void, so a caller cannot await it or observe its exceptions; the
        /// surrounding try/catch is the only place failures land. The loading indicator shown at
        /// the start is hidden again on every response branch and in the catch.
        /// </summary>
        async void GetAppointments()
        {
            try
            {
                indicatorLayout.IsVisible = true;

                // The client is created and disposed within this call, so nothing from the request
                // outlives the method.
                using (HttpClient client = new HttpClient())
                {
                  // The request body is JSON such as {"emailId": Email, "fromDate":
                  // strSelectedDate, "jwtToken": SessionId}. strSelectedDate is sent as it stands,
                  // so its format is whatever the page stored.
                  JObject body = new JObject();
                  const string mediaType = "application/json";
                  body.Add("emailId", Email);
                  body.Add("fromDate", strSelectedDate);
                  body.Add("jwtToken", SessionId);

                  HttpResponseMessage response = await client.PostAsync(Constants.baseUrl + Constants.getShiftInformations, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, mediaType));

                  // The event is tracked before the status code is examined, so every response,
                  // including 404 and 500, is recorded with its code against EmployeUUID.
                  Segment.Analytics.Client.Track(EmployeUUID, "Web Service Call", new Segment.Model.Properties
                  {
                    { "Response WS ",Constants.getShiftInformations },
                    { "Status Code ",response.StatusCode },
                    { "Email ",Email }
                  });

                  if(response.IsSuccessStatusCode)
                  {
                    response.EnsureSuccessStatusCode();
                    var responseContent1 = await response.Content.ReadAsStringAsync();

                    // If the body does not deserialize to an object, the ResponseCode check on the
                    // next line throws and control goes to the catch.
                    JsonResponseGetShiftDetails jsonResponseGetShiftDetails = JsonConvert.DeserializeObject<JsonResponseGetShiftDetails>(responseContent1);

                    // Only a ResponseCode of exactly "102" renders shifts; any other code is
                    // treated like an empty day and takes the navigation branch below. A null
                    // ResponseCode throws here.
                    if (jsonResponseGetShiftDetails.ResponseCode.Equals("102"))
                    {
                      // The list is emptied before rendering and refilled only after the loop, so
                      // it reads as empty during the awaits inside the loop.
                      shiftDetails_List.Clear();

                      UnavailabilityResponseModel fest = new UnavailabilityResponseModel();

                      // The sorted copy is kept for shiftDetails_List, and the loop walks the
                      // array re-sorted the same way, so the cards and the stored list share the
                      // same order. startTime is compared as text, so "09:00" sorts before "13:30"
                      // only while every value uses the same zero-padded form.
                      List<ShiftDetailsModel> sortedShifts = jsonResponseGetShiftDetails.list.OrderBy(o => o.startTime).ToList();
                      jsonResponseGetShiftDetails.list = jsonResponseGetShiftDetails.list.OrderBy(o => o.startTime).ToArray();

                      StackLayout layout1 = new StackLayout
                      {
                        Orientation = StackOrientation.Vertical
                      };

                      // status1 lives outside the loop, but each of the four status branches
                      // assigns it before use, so no text carries from one shift into the next
                      // shift's label.
                      string status1 = "";
                      foreach (ShiftDetailsModel a in jsonResponseGetShiftDetails.list)
                      {
                        // Sets the number of minutes before the start during which clock-in is
                        // offered. A value such as "45" becomes 45 and a blank value falls back to
                        // 30. A non-numeric value makes Double.Parse throw, which ends the whole
                        // loop in the catch.
                        if (!String.IsNullOrWhiteSpace(a.clockInOutMinuteLimit))
                        {
                          a.strCheckInOutMinutes = Double.Parse(a.clockInOutMinuteLimit);
                        }
                        else
                        {
                          a.strCheckInOutMinutes = 30;
                        }

                        // Each shift gets its own white outer StackLayout holding the frame; this
                        // outer layout is what is later added to the page's layout.
                        StackLayout newlayout = new StackLayout
                        {
                          Orientation = StackOrientation.Vertical,
                          BackgroundColor = Color.White
                        };
                        layout1.Children.Add(newlayout);
                        // The frame is the card itself. Its ClassId starts as the appointment id
                        // and is replaced by the facility shift id for facility shifts.
                        Frame frame1 = new Frame
                        {
                          Margin = new Thickness(15, 10, 15, 5),
                          ClassId = a.appointmentId,
                          HasShadow = false,
                          BackgroundColor = Color.FromHex("#F5F5F5"),
                          BorderColor = Color.LightGray
                        };

                        // A non-null isFacility marks a facility shift. Reassigning
                        // a.appointmentId here means every later use in this iteration sees the
                        // facility shift id instead of the original appointment id, including the
                        // button ClassIds, the sync button and the offline lookup.
                        if (a.isFacility != null)
                        {
                          frame1.StyleId = a.facilityShiftId;
                          a.appointmentId = a.facilityShiftId;
                          frame1.ClassId = a.facilityShiftId;
                        }

                        newlayout.Children.Add(frame1);

                        StackLayout layoutContent = new StackLayout
                        {
                          Orientation = StackOrientation.Vertical
                        };

                        Grid grid1 = new Grid
                        {
                          Margin = new Thickness(15, 10, 15, 10),
                          HorizontalOptions = LayoutOptions.Center
                        };
                        // labelStatus carries clock-in guidance or the check-in time, and
                        // labelTaskStatus shows task progress for facility shifts.
                        // labelStatusChecking is the plain status line for completed, cancelled
                        // and pending cards. Each one is added to the card further down only if
                        // its Text was set.
                        Label labelStatus = new Label
                        {
                          FontSize = 12,
                          Margin = new Thickness(15, 5, 0, 0),
                          TextColor = Color.Black,
                          FontAttributes = FontAttributes.Bold,
                          HorizontalOptions = LayoutOptions.Center,
                          HorizontalTextAlignment = TextAlignment.Center
                        };

                        Label labelTaskStatus = new Label
                        {
                          IsVisible = false,
                          FontSize = 12,
                          TextColor = Color.Black,
                          FontAttributes = FontAttributes.Bold,
                          HorizontalOptions = LayoutOptions.Center,
                        };

                        Label labelStatusChecking = new Label
                        {
                          HorizontalOptions = LayoutOptions.Center,
                          FontSize = 12,
                          TextColor = Color.Black,
                          IsVisible = false
                        };

                        // The status decides the card. Exactly "Complete" gives a green card that
                        // is tappable through shiftCompSelected, exactly "Cancel" gives a red one,
                        // and any other value goes on to the date checks. A null status throws
                        // here.
                        if (a.status.Equals("Complete"))
                        {
                          frame1.BackgroundColor = Color.LightGreen;
                          status1 = AppResources.shiftsummaries_completed;
                          frame1.BorderColor = Color.LightGreen;
                          labelStatusChecking.IsVisible = true;
                          labelStatusChecking.Text = AppResources.shiftsummarries_shiftStatus + ": " + status1;
                          frame1.GestureRecognizers.Add(shiftCompSelected);
                        }
                        else if (a.status.Equals("Cancel"))
                        {
                          frame1.BackgroundColor = Color.FromHex("#ff8e7c");
                          status1 = AppResources.shiftsummaries_cancelled;
                          frame1.BorderColor = Color.FromHex("#ff8e7c");

                          // The cancelled text is refined only when cancelBy is non-blank. Exactly
                          // "Caregiver" selects shiftsummaries_cgcancelled, and any other value
                          // selects shiftsummaries_clcancelled.
                          if (!String.IsNullOrWhiteSpace(a.cancelBy))
                          {
                            if (a.cancelBy.Equals("Caregiver"))
                            {
                              status1 = AppResources.shiftsummaries_cgcancelled;
                            }
                            else
                            {
                              status1 = AppResources.shiftsummaries_clcancelled;
                            }
                          }

                          labelStatusChecking.Text = AppResources.shiftsummarries_shiftStatus + ": " + status1;
                          labelStatusChecking.IsVisible = true;
                        }
                        else
                        {
                          // toDate is parsed with the device culture, so a value that will not
                          // parse throws into the catch.
                          DateTime clientdate = DateTime.Parse(a.toDate);
                          DateTime localdate = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd"));

                          // Today is formatted as "yyyy/MM/dd" and parsed back, which drops the
                          // time of day and leaves midnight.
                          DateTime clientdate1 = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd"));

                          // A shift whose toDate is today or later counts as upcoming and gets the
                          // button grid. A shift whose toDate is yesterday or earlier falls to the
                          // pending branch below.
                          if (clientdate >= clientdate1)
                          {
                            // The guidance text uses the raw clockInOutMinuteLimit string, not the
                            // defaulted minute value.
                            labelStatus.Text = AppResources.shiftsummarries_earlyClockIn_1 + " " + a.clockInOutMinuteLimit + " " + AppResources.shiftsummarries_earlyClockIn_2;

                            // Time-only strings parse to today's date at that time, so dt1 is now
                            // to the minute and dt2 is the shift start today. earlyTime is start
                            // minus now: with a 09:00 start at 08:40 it is +20 minutes, and after
                            // the start it turns negative.
                            DateTime dt1 = DateTime.Parse(DateTime.Now.ToString("HH:mm"));
                            DateTime dt2 = DateTime.Parse(a.startTime);
                            // dt3 is the shift's fromDate, and the window test also needs now to
                            // be at or after it. A shift whose fromDate lies in the future
                            // therefore never opens the window here, even when today's times line
                            // up.
                            DateTime dt3 = DateTime.Parse(a.fromDate);
                            DateTime dt5 = DateTime.Parse("00:15");
                            TimeSpan earlyTime = dt2.Subtract(dt1);
                            TimeSpan time1 = TimeSpan.FromMinutes(a.strCheckInOutMinutes);

                            // The task button sits in row 0, column 0. Its caption starts as the
                            // care-plan title and changes once the worker has checked in.
                            Button btnTask = new Button
                            {
                              Text = AppResources.title_CarePlan,
                              Padding = 10,
                              TextColor = Color.Black,
                              ClassId = a.appointmentId,
                              BorderWidth = 2,
                              BorderColor = Color.Black,
                              BackgroundColor = Color.Transparent
                            };

                            if (a.isFacility != null)
                            {
                              btnTask.StyleId = a.facilityShiftId;
                              a.appointmentId = a.facilityShiftId;
                              btnTask.ClassId = a.facilityShiftId;
                            }

                            // After check-in, a shift with a non-blank isFacility shows the
                            // pastvisit_clients caption, and other shifts show the tasks text
                            // followed by progress such as 2/5. This test uses IsNullOrWhiteSpace,
                            // so an empty but non-null isFacility gets the id swaps yet shows the
                            // task-count caption.
                            if (!String.IsNullOrWhiteSpace(a.checkInTime))
                            {
                              if(!String.IsNullOrWhiteSpace(a.isFacility))
                              {
                                btnTask.Text = AppResources.pastvisit_clients;
                                btnTask.Padding = 10;
                                btnTask.TextColor = Color.Black;
                                btnTask.StyleId = a.facilityShiftId;
                                btnTask.BorderWidth = 2;
                                btnTask.BorderColor = Color.Black;
                              }
                              else
                              {
                                btnTask.Text = AppResources.shiftsummarries_tasks + " " + a.completeTask + "/" + a.totalTask;
                                btnTask.Padding = 10;
                                btnTask.TextColor = Color.Black;
                                btnTask.BorderWidth = 2;
                                btnTask.BorderColor = Color.Black; 
                              }
                            }

                            grid1.Children.Add(btnTask, 0, 0);
                            btnTask.Clicked += BtnTask_Clicked;

                            // The more-info button sits beside the task button, in row 0, column
                            // 1.
                            Button button = new Button
                            {
                              Text = AppResources.shiftsummarries_moreInfo,
                              Padding = 10,
                              TextColor = Color.Black,
                              ClassId = a.appointmentId,
                              BorderColor = Color.Black,
                              BorderWidth = 2,
                              BackgroundColor = Color.Transparent
                            };
                            grid1.Children.Add(button, 1, 0);
                            Button driveButton = new Button
                            {
                              Text = AppResources.optionscreen_startdrive,
                              Padding = 10,
                              TextColor = Color.Black,
                              ClassId = a.appointmentId,
                              BorderWidth = 2,
                              BorderColor = Color.Black,
                              BackgroundColor = Color.Transparent
                            };

                            // The drive caption follows the stored drive status. Any
                            // readyTodriveStatus containing "DriveIn" (case-sensitive) shows the
                            // stop text, and anything else, including blank, keeps the start text.
                            if (!String.IsNullOrWhiteSpace(a.readyTodriveStatus) && a.readyTodriveStatus.Contains("DriveIn"))
                            {
                              driveButton.Text = AppResources.optionscreen_stopdrive;
                            }

                            // The drive button spans both columns of row 1.
                            grid1.Children.Add(driveButton, 0, 1);
                            grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            Grid.SetColumnSpan(driveButton, 2);
                            driveButton.Clicked += OnDriveTappedAsync;

                            // StyleId is set only for facility shifts, so on other shifts the
                            // more-info and drive buttons have no StyleId.
                            if (a.isFacility != null)
                            {
                              button.StyleId = a.facilityShiftId;
                              a.appointmentId = a.facilityShiftId;
                              button.ClassId = a.facilityShiftId;
                              driveButton.ClassId = a.facilityShiftId;

                              driveButton.StyleId = a.facilityShiftId;
                            }

                            button.Clicked += BtnMoreInfo_Clicked;

                            // The clock button starts hidden and is shown only when a clock-in or
                            // clock-out is allowed. Whenever the window test passes it is added to
                            // row 2, whether it is visible or not.
                            Button clockInOutButton = new Button
                            {
                              Text = AppResources.title_ClockIn,
                              BackgroundColor = Color.FromHex("#393f4d"),
                              Padding = 10,
                              TextColor = Color.White,
                              IsVisible = false,
                              ClassId = a.appointmentId
                            };

                            // Clock window: now is no earlier than the limit before the start and
                            // not before fromDate. With a 30-minute limit and a 09:00 start on
                            // today's fromDate, earlyTime is 40 at 08:20 and the test fails. At
                            // 08:40 it is 20 and passes, and at 11:00 it is -120 and still passes,
                            // because there is no upper bound.
                            if (earlyTime <= time1 && dt1 >= dt3)
                            {
                              // When the worker has not checked in, the button shows Clock In and
                              // the guidance label is hidden. The button is tagged with the
                              // appointment id in ClassId and the facility shift id in StyleId.
                              if (String.IsNullOrWhiteSpace(a.checkInTime))
                              {
                                clockInOutButton.Text = AppResources.title_ClockIn;
                                clockInOutButton.IsVisible = true;
                                labelStatus.IsVisible = false;
                                clockInOutButton.ClassId = a.appointmentId;
                                clockInOutButton.StyleId = a.facilityShiftId;
                              }

                              if (!String.IsNullOrWhiteSpace(a.checkInTime))
                              {
                                // Clock-out needs every task done. With 3 of 5 tasks the button
                                // stays hidden and labelStatus asks for all tasks to be completed,
                                // and facility shifts also show the task count.
                                if (a.completeTask == a.totalTask)
                                {
                                  clockInOutButton.Text = AppResources.lbl_clockout;

                                  clockInOutButton.ClassId = a.appointmentId;
                                  clockInOutButton.IsVisible = true;

                                  // The check-in time is shown as "MM-dd-yyyy hh:mm tt", so a
                                  // 14:05 check-in shows its date followed by 02:05 PM after the
                                  // clock-in text.
                                  DateTime checkInDate = DateTime.Parse(a.checkInTime);
                                  String time = checkInDate.ToString("MM-dd-yyyy hh:mm tt");

                                  labelStatus.Text = AppResources.shiftsummaries_clockIn + time;
                                  labelStatus.IsVisible = true;

                                  if (a.isFacility != null)
                                  {
                                    frame1.StyleId = a.facilityShiftId;
                                    a.appointmentId = a.facilityShiftId;
                                    frame1.ClassId = a.facilityShiftId;

                                    clockInOutButton.StyleId = a.facilityShiftId;
                                  }
                                }
                                else
                                {
                                  labelStatus.IsVisible = true;
                                  if (a.isFacility != null)
                                  {
                                    labelTaskStatus.IsVisible = true;
                                    labelTaskStatus.Text = AppResources.shiftsummarries_tasks + " " + a.completeTask + "/" + a.totalTask;
                                  }
                                  else
                                  {
                                    labelTaskStatus.IsVisible = false;
                                  }

                                  labelStatus.Text = AppResources.shiftsummaries_completeAllTasks;
                                }
                              }
                              
                              // The clock button spans both columns of row 2. Clicked is
                              // subscribed only where the button enters the grid, so the button
                              // never gets two handlers.
                              grid1.Children.Add(clockInOutButton, 0, 2);
                              grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                              Grid.SetColumnSpan(clockInOutButton, 2);
                              clockInOutButton.Clicked += BtnClockInOut_Clicked;
                            }

                            // This block repeats the in-window handling for any clocked-in shift.
                            // Clock-out therefore stays available after the window has passed. The
                            // button is added and subscribed here only if the block above did not.
                            if (!String.IsNullOrWhiteSpace(a.checkInTime))
                            {
                              // Example: with a 30-minute limit, a 14:00 start, a check-in already
                              // recorded and 4 of 4 tasks done, at 12:00 earlyTime is 120 and the
                              // window test fails. In that case only this block puts the Clock Out
                              // button into the grid.
                              if (a.completeTask == a.totalTask)
                              {
                                clockInOutButton.Text = AppResources.lbl_clockout;

                                clockInOutButton.ClassId = a.appointmentId;
                                clockInOutButton.IsVisible = true;

                                DateTime checkInDate = DateTime.Parse(a.checkInTime);
                                String time = checkInDate.ToString("MM-dd-yyyy hh:mm tt");

                                labelStatus.Text = AppResources.shiftsummaries_clockIn + time;
                                labelStatus.IsVisible = true;

                                if (!(earlyTime <= time1 && dt1 >= dt3))
                                {
                                  grid1.Children.Add(clockInOutButton, 0, 2);
                                  grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                  Grid.SetColumnSpan(clockInOutButton, 2);
                                  clockInOutButton.Clicked += BtnClockInOut_Clicked;
                                }

                                if (a.isFacility != null)
                                {
                                  frame1.StyleId = a.facilityShiftId;
                                  a.appointmentId = a.facilityShiftId;
                                  frame1.ClassId = a.facilityShiftId;

                                  clockInOutButton.StyleId = a.facilityShiftId;
                                }
                              }
                              else
                              {
                                // With tasks still open and the window test failed, the clock
                                // button never enters the grid. The card then shows only the
                                // completion reminder and, for facility shifts, the task count.
                                labelStatus.IsVisible = true;

                                if (a.isFacility != null)
                                {
                                  labelTaskStatus.IsVisible = true;
                                  labelTaskStatus.Text = AppResources.shiftsummarries_tasks + " " + a.completeTask + "/" + a.totalTask;
                                }
                                else
                                {
                                  labelTaskStatus.IsVisible = false;
                                }

                                labelStatus.Text = AppResources.shiftsummaries_completeAllTasks;
                              }
                            }

                            // Tapping an upcoming card goes to the shared shiftSelected
                            // recognizer, while completed cards use shiftCompSelected. Pending and
                            // cancelled cards get no tap recognizer.
                            frame1.GestureRecognizers.Add(shiftSelected);

                            // status1 is set, but labelStatusChecking stays hidden and its Text
                            // stays unset, so upcoming cards show no status line.
                            status1 = AppResources.shiftsummaries_upcoming;
                            frame1.BackgroundColor = Color.FromHex("#F5F5F5");
                            labelStatusChecking.IsVisible = false;
                          }
                          else
                          {
                            // A shift that is neither complete nor cancelled and whose toDate has
                            // passed is drawn in the cancel red with the pending text.
                            frame1.BackgroundColor = Color.FromHex("#ff8e7c");
                            frame1.BorderColor = Color.FromHex("#ff8e7c");
                            status1 = AppResources.shiftsummaries_pending;
                            labelStatusChecking.Text = AppResources.shiftsummarries_shiftStatus + ": " + status1;
                            labelStatusChecking.IsVisible = true;
                          }
                        }


                        // Card body order: client name, date and times, optional address and
                        // notes, the status labels, and then the button grid.
                        frame1.Content = layoutContent;
                        StackLayout layout2 = new StackLayout
                        {
                          Orientation = StackOrientation.Vertical
                        };
                        layoutContent.Children.Add(layout2);

                        Label labelname = new Label { Text = a.careClientName, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center,
                          FontSize = 20, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
                        layout2.Children.Add(labelname);

                        // Times are reformatted to 12-hour form, so "13:30" becomes "01:30 PM".
                        // The label places the start and end after the date, separated by a space.
                        DateTime clientdate5 = DateTime.Parse(a.startTime);
                        String starttime = clientdate5.ToString("hh:mm tt");
                        DateTime clientdate6 = DateTime.Parse(a.endTime);
                        String endtime = clientdate6.ToString("hh:mm tt");

                        Label labelTime = new Label
                        {
                          Text = startDate.ToString("MM-dd-yyyy") + ", " + starttime + " " + endtime,
                          HorizontalOptions = LayoutOptions.Center,
                          HorizontalTextAlignment = TextAlignment.Center,
                          FontSize = 12,
                          TextColor = Color.Black
                        };

                        layout2.Children.Add(labelTime);
                        if (!String.IsNullOrWhiteSpace(a.address))
                        {
                          Label address = new Label
                          {
                            Text = a.address,
                            HorizontalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontSize = 12,
                            TextColor = Color.Black
                          };
                          layout2.Children.Add(address);
                        }

                        if (!String.IsNullOrWhiteSpace(a.notes))
                        {
                          // The notes appear in one label built from two spans: the bold notes
                          // heading, then the note text.
                          FormattedString stData = new FormattedString();
                          Label labelnotes2 = new Label
                          {
                            HorizontalOptions = LayoutOptions.Center,
                            Margin = new Thickness(15, 0, 15, 0),
                          };

                          stData.Spans.Add(new Span { Text = AppResources.lbl_Notes, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, FontSize = 12 });
                          stData.Spans.Add(new Span { Text = a.notes, TextColor = Color.Black, FontSize = 12 });

                          labelnotes2.FormattedText = stData;
                          labelnotes2.TextColor = Color.Black;
                          labelnotes2.ClassId = a.appointmentId;
                          labelnotes2.FontSize = 12;
                          layout2.Children.Add(labelnotes2);
                        }

                        // A label is added when its Text is non-blank, even if it was hidden. When
                        // the Clock In button is shown, labelStatus keeps its guidance text but is
                        // added invisible.
                        if (!String.IsNullOrWhiteSpace(labelStatusChecking.Text))
                        {
                          layout2.Children.Add(labelStatusChecking);
                        }

                        if (!String.IsNullOrWhiteSpace(labelStatus.Text))
                        {
                          layout2.Children.Add(labelStatus);
                        }

                        if (!String.IsNullOrWhiteSpace(labelTaskStatus.Text))
                        {
                          layout2.Children.Add(labelTaskStatus);
                        }

                        // These two star rows are added for every card, including completed,
                        // cancelled and pending ones whose grid has no children.
                        grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        layoutContent.Children.Add(grid1);

                        // This line attaches the card to the page's layout, before the offline
                        // lookup below is awaited.
                        layout.Children.Add(newlayout);

                        // A sync button is built for every shift, but it enters the card only for
                        // pending non-employee shifts that have an offline record. For facility
                        // shifts its StyleId is "Facility" and its ClassId is the facility shift
                        // id.
                        Button buttonSync = new Button();
                        buttonSync.Text = AppResources.shiftsummaries_syncBtn;
                        buttonSync.BackgroundColor = Color.FromHex("#393f4d");
                        buttonSync.TextColor = Color.White;
                        buttonSync.ClassId = a.appointmentId;
                        buttonSync.Margin = new Thickness(15, 0, 15, 0);
                        buttonSync.Clicked += ClickedOfflineSync;

                        if(a.isFacility != null)
                        {
                          buttonSync.StyleId = "Facility";
                          buttonSync.ClassId = a.facilityShiftId;
                        }

                        // Each iteration awaits the offline store, so cards are finished one after
                        // another. For facility shifts, the second lookup by facilityShiftId
                        // decides the result.
                        bool datavalue = await dbOffline.GetOfflineAppointmentID(a.appointmentId);

                        if(a.isFacility != null)
                        {
                          datavalue = await dbOffline.GetOfflineAppointmentID(a.facilityShiftId);
                        }

                        // Only shifts with a null isEmployee and status exactly "Pending" consult
                        // the offline record. When a record exists, the action grid is hidden and
                        // the sync button takes its place; otherwise the grid stays visible. All
                        // other shifts keep the grid's default visibility.
                        if (a.isEmployee == null && a.status.Equals("Pending"))
                        {
                          if (datavalue)
                          {   
                            grid1.IsVisible = false;
                            layoutContent.Children.Add(buttonSync);
                          }
                          else
                          {
                            grid1.IsVisible = true;
                          }
                        }
                      }
                      // The stored list is the sorted copy taken before the loop, and it is
                      // assigned only after every card has been built.
                      shiftDetails_List = sortedShifts;
                    }
                    else
                    {
                      // On a non-"102" code with the tab layout visible, the app's main page is
                      // replaced by a new navigation root on HomePage. Otherwise the page is
                      // popped and the no-shifts alert is shown after the pop.
                      if (tab_layout.IsVisible)
                      {
                        Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                      }
                      else
                      {
                        await Navigation.PopAsync();

                        await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_noShifts, AppResources.alert_ok);
                      }
                    }

                    indicatorLayout.IsVisible = false;

                  }
                  else if(response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                  {
                    // For 500 and 404, the no-shifts alert is awaited first and then the same
                    // navigation as above runs.
                    var responseContent = await response.Content.ReadAsStringAsync();

                    await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_noShifts, AppResources.alert_ok);

                    if (tab_layout.IsVisible)
                    {
                      Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                    }
                    else
                    {
                      await Navigation.PopAsync();
                    }

                    indicatorLayout.IsVisible = false;
                  }
                  else if(response.StatusCode == System.Net.HttpStatusCode.NotFound)
                  {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_noShifts, AppResources.alert_ok);


                    if (tab_layout.IsVisible)
                    {
                      Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                    }
                    else
                    {
                      await Navigation.PopAsync();
                    }

                    indicatorLayout.IsVisible = false;
                  }
                  else
                  {
                    // Any other failing status navigates first and alerts afterwards, the reverse
                    // of the 500 and 404 order.
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (tab_layout.IsVisible)
                    {
                      Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                    }
                    else
                    {
                      await Navigation.PopAsync();
                    }

                    await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_noShifts, AppResources.alert_ok);

                    indicatorLayout.IsVisible = false;
                  }

                }

            }
            catch (Exception e)
            {
              // An exception only hides the indicator and is tracked with its stack trace,
              // message, class and method name. No alert is shown and no navigation happens, so
              // cards built before the failure stay on the page while shiftDetails_List may remain
              // empty.
              indicatorLayout.IsVisible = false;
              Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties
              {
                    { "Exception ",e.StackTrace},
                    { "Exception Message ",e.Message},
                    {"Exception Class ","Shift_Summaries" },
                    {"Exception Method ","GetAppointments" }
              });
            }
        }
    }
}
