/*
 * Loads the appointments saved offline for the date in startDate, sorts them by start time, and
 * for each one builds a ShiftDetailsModel copied from the stored row plus a framed card of labels
 * appended to layout. A card's colour and tap handler depend on the appointment's status and end
 * date: completed shifts get shiftCompSelected, current or future ones get shiftSelected, and
 * cancelled or overdue ones get no handler. shiftDetails_List is cleared first and then gets one
 * entry per card, in card order. startDate is shared page state that the loop overwrites.
 * Exceptions in the build loop are caught locally, while others go to Segment analytics.
 */
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Segment;
using Syncfusion.SfSchedule.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CareWorker.Utils.Settings;

namespace CareWorker.Views.Home
{
    public partial class Shift_Summaries : ContentPage
    {
        /// <summary>
        /// Must run on the UI thread, because it changes indicatorLayout, layout and the frames'
        /// gesture recognizers directly.
        /// </summary>
        public async Task GetShiftList_Webservice()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                // The query key is startDate written as a four-digit year, two-digit month and
                // two-digit day joined by hyphens, so stored rows must use that same text form to
                // match.
                var alist = await dbOffline.GetOfflineDateAppointment(startDate.ToString("yyyy-MM-dd"));
                List<AppointmentInfo> ListAppointmentInfos = alist.ToList();

                var count = ListAppointmentInfos.Count;
                var temp = "102";
             
                // Clearing here keeps the list in step with the cards this call builds, so the
                // model at each index belongs to the card added at the same position.
                shiftDetails_List.Clear(); 

                try
                {
                    if (temp.Equals("102"))
                    {
                        var unavailabilityResponse_list = new UnavailabilityResponseModel();
                        // StartTime is a string, so this sorts as text: "09:00" comes before
                        // "10:00", but "9:00" would sort after "10:00".
                        var data = ListAppointmentInfos.OrderBy(o => o.StartTime).ToList();
                        foreach (var item in data)
                        {
                            ShiftDetailsModel shiftDetailsModel = new ShiftDetailsModel();
                            shiftDetailsModel.clientLocation = item.ClientLocation;
                            shiftDetailsModel.loginUUID = item.LoginUUID;
                            shiftDetailsModel.isFacility = item.IsFacility;
                            shiftDetailsModel.facilityUUID = item.FacilityUUID;
                            shiftDetailsModel.facilityShiftId = item.FacilityShiftId;
                            shiftDetailsModel.geoFenceRadiusForClockIn = item.GeoFenceRadius;
                            shiftDetailsModel.clockInOutMinuteLimit = item.ClockInOutMinuteLimit;
                            shiftDetailsModel.readyToDriveDistance = item.DitanceInMiles;
                            shiftDetailsModel.status = item.Status;
                            shiftDetailsModel.careClientName = item.CareClientName;
                            shiftDetailsModel.caregiverUUID = item.CaregiverUUID;
                            shiftDetailsModel.agencyContactNo = item.AgencyContactNo;

                            shiftDetailsModel.caregiverImageUrl = item.CaregiverImageUrl;
                            shiftDetailsModel.caregiverName = item.CaregiverName;
                            shiftDetailsModel.fromDate = item.FromDate;
                            shiftDetailsModel.toDate = item.ToDate;
                            shiftDetailsModel.startTime = item.StartTime;
                            shiftDetailsModel.endTime = item.EndTime;
                            shiftDetailsModel.clientName = item.ClientName;
                            shiftDetailsModel.address = item.Address;
                            shiftDetailsModel.latitude = item.Latitude;
                            shiftDetailsModel.longitude = item.Longitude;
                            shiftDetailsModel.isVitalReceive = item.IsVitalReceive;

                            shiftDetailsModel.checkInTime = item.CheckInTime;
                            shiftDetailsModel.checkOutTime = item.CheckOutTime;
                            // The model keeps the stored appointment id even when the facility
                            // branch below rewrites item.AppointmentId, because the value is
                            // copied here first.
                            shiftDetailsModel.appointmentId = item.AppointmentId;

                            var sTime = DateTime.Parse(item.StartTime);
                            sTime.ToString("t").Split(' ')[0].Split(':');

                            var eTime = DateTime.Parse(item.EndTime);
                            eTime.ToString("t");

                            var stack_lay = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                            };
                            // startDate takes each appointment's FromDate so that the date label
                            // below shows that shift's own day; after the loop it holds the last
                            // appointment's FromDate.
                            startDate = DateTime.Parse(item.FromDate);

                            startDate.ToString("yyyy-MM-dd");

                            // A blank limit falls back to 30 minutes. A non-numeric value makes
                            // double.Parse throw, which ends the loop at the inner catch and keeps
                            // the cards already added.
                            if (!string.IsNullOrWhiteSpace(item.ClockInOutMinuteLimit))
                            {
                                shiftDetailsModel.strCheckInOutMinutes = double.Parse(item.ClockInOutMinuteLimit);
                            }
                            else
                            {
                                shiftDetailsModel.strCheckInOutMinutes = 30;
                            }

                            StackLayout stacklayOut1 = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                                BackgroundColor = Color.White
                            };

                            stack_lay.Children.Add(stacklayOut1);

                            var frame = new Frame
                            {
                                Margin = new Thickness(15, 10, 15, 5),
                                HasShadow = false,
                                BackgroundColor = Color.FromHex("#F5F5F5"),
                                BorderColor = Color.LightGray
                            };

                            // ClassId marks the card with the appointment id so a tap handler can
                            // tell which shift was chosen.
                            frame.ClassId = item.AppointmentId;
                            // Any non-null IsFacility, false included, takes this branch. The
                            // facility shift id then replaces the id on the frame's StyleId and
                            // ClassId and on item itself, so the notes label later gets the
                            // facility shift id too.
                            if (item.IsFacility != null)
                            { 

                                frame.StyleId = item.FacilityShiftId;
                                item.AppointmentId= item.FacilityShiftId;

                                frame.ClassId = item.FacilityShiftId;
 
                            }



                            stacklayOut1.Children.Add(frame);

                            StackLayout stackLayout = new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                            };

                            Grid grid = new Grid
                            {
                              
                                Margin = new Thickness(15, 10, 15, 10),
                                HorizontalOptions = LayoutOptions.Center,
                            };

                            // The status checks are exact and case-sensitive, so "complete" falls
                            // through to the date test. A null Status throws and ends the loop at
                            // the inner catch.
                            if (item.Status.Equals("Complete"))
                            {
                                    frame.BackgroundColor = Color.LightGreen;
                                var shift_status = AppResources.shiftsummaries_completed;
                                frame.BorderColor=Color.LightGreen;
                                // Only completed cards get shiftCompSelected, which is separate
                                // from the handler used for upcoming shifts.
                                frame.GestureRecognizers.Add(shiftCompSelected);
                            }
                            else if (item.Status.Equals("Cancel"))
                            {
                                frame.BackgroundColor = Color.FromHex("#ff8e7c");
                                var shift_status = AppResources.shiftsummaries_cancelled;
                                frame.BorderColor = Color.FromHex("#ff8e7c");
                                // Any CancelBy value other than "Caregiver" selects the
                                // client-cancelled wording, while a blank one selects neither.
                                if (!string.IsNullOrWhiteSpace(item.CancelBy))
                                {
                                    if (item.CancelBy.Equals("Caregiver"))
                                    {
                                        var shift_status_desc = AppResources.shiftsummaries_cgcancelled;
                                    }
                                    else
                                    {
                                        var shift_status_desc = AppResources.shiftsummaries_clcancelled;
                                    }
                                }
                            }
                            else
                            {
                                // Writing the current time as a date string and parsing it back
                                // removes the time of day. Today is therefore compared at
                                // midnight, and a shift whose ToDate is today still counts as
                                // current.
                                var endDate = DateTime.Parse(item.ToDate);
                                var CurDate = DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd"));


                                // A ToDate of today or later makes the card tappable as upcoming;
                                // a ToDate of yesterday or earlier gives a red card with no tap
                                // handler.
                                if (endDate >= DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd")))
                                {

                                    var sDateTime = DateTime.Parse(DateTime.Now.ToString("HH:mm"));
                                    var tt = DateTime.Parse(item.StartTime);
                                    var startdate= DateTime.Parse(item.FromDate);
                                    var clk_before_mins = DateTime.Parse("00:15");


                                    var diff = tt.Subtract(sDateTime);


                                    // Only this branch attaches shiftSelected, so cancelled and
                                    // overdue cards cannot be opened.
                                    frame.GestureRecognizers.Add(shiftSelected);
                                    var shift_status = AppResources.shiftsummaries_upcoming;
                                    frame.BackgroundColor = Color.FromHex("#F5F5F5");

                                }
                                else
                                {
                                    frame.BackgroundColor = Color.FromHex("#ff8e7c");
                                    frame.BorderColor = Color.FromHex("#ff8e7c");
                                    var shift_status = AppResources.shiftsummaries_pending;

                                }
                            }

                            // The frame shows stackLayout, which holds the label stack first and
                            // then the empty grid added after the labels.
                            frame.Content = stackLayout;

                            StackLayout verticalStack = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                            };

                            stackLayout.Children.Add(verticalStack);

                            var pClientName = new Label
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                Text = item.CareClientName,
                                HorizontalTextAlignment = TextAlignment.Center,
                                FontSize = 20,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Color.Black
                            };

                            verticalStack.Children.Add(pClientName);

                            var sTime1 = DateTime.Parse(item.StartTime);
                            // "hh:mm tt" gives 12-hour time with a designator, so a start of 14:30
                            // appears as "02:30 PM"; the designator text depends on the current
                            // culture.
                            var tt1 = sTime1.ToString("hh:mm tt");

                            var eTime1 = DateTime.Parse(item.EndTime);
                            var tt2 = eTime1.ToString("hh:mm tt");

                           

                            // The date part uses month-day-year order. The two times are separated
                            // only by a space, for example "…, 09:00 AM 05:00 PM".
                            var pDate = new Label
                            {
                                Text = $"{startDate.ToString("MM-dd-yyyy")}, {tt1} {tt2}",
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                FontSize = 12,
                                TextColor = Color.Black
                            };

                            verticalStack.Children.Add(pDate);

                            var pAddress = new Label
                            {
                                Text = item.Address,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                FontSize = 12,
                                TextColor = Color.Black
                            };

                            verticalStack.Children.Add(pAddress);


                            // A notes line is added only when Notes has visible text. What it
                            // shows comes from the two spans: a bold localized prefix followed by
                            // the note.
                            if (!string.IsNullOrWhiteSpace(item.Notes))
                            {
                                var pNote = new Label
                                {
                                    Text = item.Notes,
                                    Margin=new Thickness(15, 0, 15, 0),
                                };
                                FormattedString pNoteBind = new FormattedString();
                                pNoteBind.Spans.Add(new Span
                                {
                                    Text = AppResources.lbl_Notes,
                                    FontAttributes = FontAttributes.Bold,
                                    TextColor = Color.Black,
                                    FontSize = 12
                                });

                                pNoteBind.Spans.Add(new Span
                                {
                                    Text = item.Notes,
                                    TextColor = Color.Black,
                                    FontSize = 12
                                });
                                pNote.FormattedText = pNoteBind;
                                pNote.TextColor = Color.Black;
                                // For facility rows this is the facility shift id, because
                                // item.AppointmentId was overwritten above.
                                pNote.ClassId = item.AppointmentId;
                                pNote.FontSize = 12;

                                verticalStack.Children.Add(pNote);
                            }
                            stackLayout.Children.Add(grid);

                            // Appending the outer stack to layout is what makes the card visible;
                            // cards from earlier appointments stay above it in sort order.
                            layout.Children.Add(stacklayOut1);

                            // The model is added after its card is on screen, so a failure partway
                            // through a card leaves that card shown without a matching model.
                            shiftDetails_List.Add(shiftDetailsModel);
                        }
                    }
                    else if (tab_layout.IsVisible)
                    {
                        // Replacing MainPage with a new NavigationPage around HomePage drops the
                        // whole current navigation stack instead of popping back.
                        await DisplayAlert(AppResources.alert_message, "", AppResources.alert_ok);
                        Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };

                    }
                    else
                    {
                        // The page is popped before the no-shifts alert is awaited.
                        await Navigation.PopAsync();
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_calendarpage_noShifts, AppResources.alert_ok);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from building cards stop here without being reported, so the
                    // indicator below is still hidden and the cards added before the failure stay
                    // on screen.
                    var a = e.GetBaseException();
                }

                // Reached only when the query and list setup above succeed; an exception thrown
                // before the inner try skips this line.
                indicatorLayout.IsVisible = false;


            }
            catch (Exception e)
            {
                // Sends an "Exception" event to Segment under the employee id, with the stack
                // trace, message and a fixed class label as properties; nothing is shown to the
                // user.
                Analytics.Client.Track(Utils.Settings.EmployeUUID,"Exception",new Segment.Model.Properties() {{ "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Shift_Summarries" } });
            }
        }
    }
}
