/*
 * Handles taps and clicks on the shift summary page and runs the per-appointment server sync. Most
 * handlers take the appointment id from the control's ClassId and, for facility shifts, a facility
 * shift id from StyleId. They then find that shift's index in shiftDetails_List, set the static
 * Options_Screen.isFacilityShift flag and push a page built from those values. ClickedOfflineSync
 * awaits a fixed chain of sync calls for one appointment and hides its button afterwards.
 * Call_CheckInID posts to a check-in endpoint and leaves its result in the shared saveClockOut_Id
 * field. Clicks are tracked through Segment, and caught exceptions are sent as "Exception" events
 * with the stack trace and message.
 */
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Views.Home.Views_Shifts;
using CareWorker.Views.Home.Views_Shifts.ShiftOptions;
using Newtonsoft.Json;
using Segment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CareWorker.Views.Home
{
	public partial class Shift_Summaries : ContentPage
	{
		/// <summary>
		/// Chooses the next page by comparing the button text with localized resource strings: the
		/// clock-out text opens OtherComments and the clock-in text opens ClockIn. Any other text
		/// only gets tracked. The facility form of each page also receives StyleId.
		/// </summary>
		private void BtnClockInOut_Clicked(object sender, EventArgs e)
		{
			try
			{
				Button btn = (Button)sender;
				string button_Title = btn.Text;
				string selected_Id = btn.ClassId;
				int position = 0;
				// Tracking has its own empty catch, so an analytics failure cannot stop the
				// navigation below.
				try
				{
					Analytics.Client.Track(Settings.EmployeUUID, "Click on button " + button_Title, new Segment.Model.Properties()
																	.Add("Appointment id ", selected_Id)
																  .Add("Facility Shift id ", btn.StyleId)
																  .Add("Email", Settings.Email));

				}
				catch (Exception ex)
				{
				}
				// The comparison uses the current AppResources value, so the button text must come
				// from the same resource in the same culture for a branch to match.
				if (button_Title.Equals(AppResources.lbl_clockout))
				{

					if (btn.StyleId != null)
					{
						// The static flag is set before the new page is constructed, so it already
						// holds the shift type when that page is created.
						Options_Screen.isFacilityShift = true;
						// Looks up the shift by appointment id and takes its index. For example,
						// ClassId "A2" in a list ordered A1, A2, A3 gives position 1. If nothing
						// matches, data[0] throws, the outer catch reports it and no page is
						// pushed.
						var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
						position = shiftDetails_List.IndexOf(data[0]);
						Navigation.PushAsync(new Views_Shifts.ShiftOptions.OtherComments(btn.StyleId, position));
					}
					else
					{
						Options_Screen.isFacilityShift = false;
						var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
						position = shiftDetails_List.IndexOf(data[0]);
						Navigation.PushAsync(new Views_Shifts.ShiftOptions.OtherComments(position));
					}
				}
				else if (button_Title.Equals(AppResources.title_ClockIn))
				{
					if (btn.StyleId != null)
					{
						Options_Screen.isFacilityShift = true;
						var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
						position = shiftDetails_List.IndexOf(data[0]);
						Navigation.PushAsync(new Views_Shifts.ShiftOptions.ClockIn(btn.StyleId, position));
					}
					else
					{
						Options_Screen.isFacilityShift = false;
						var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
						position = shiftDetails_List.IndexOf(data[0]);
						Navigation.PushAsync(new Views_Shifts.ShiftOptions.ClockIn(position));
					}
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
																.Add("Exception ", ex.StackTrace)
															  .Add("Exception Message ", ex.Message)
															  .Add("Exception Class ", "Shift_Summaries")
															  .Add("Exception Function ", "BtnClockInOut_Clicked"));
			}
		}

		/// <summary>
		/// Uses the same lookup as clock in/out but always opens Options_Screen; whether StyleId is
		/// null picks the facility or the regular constructor.
		/// </summary>
		private void BtnMoreInfo_Clicked(object sender, EventArgs e)
		{
			try
			{
				Button btn = (Button)sender;
				string selected_Id = btn.ClassId;
				int position = 0;
				try
				{
					Analytics.Client.Track(Settings.EmployeUUID, "Click on button More Info", new Segment.Model.Properties()
																  .Add("Appointment id ", selected_Id)
																  .Add("Facility Shift id ", btn.StyleId)
																  .Add("Email", Settings.Email));

				}
				catch (Exception ex)
				{
				}
				// A null StyleId marks a regular shift; any non-null value, even an empty string,
				// takes the facility branch.
				if (btn.StyleId != null)
				{
					Options_Screen.isFacilityShift = true;
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Navigation.PushAsync(new Options_Screen(btn.StyleId, position));
				}
				else
				{
					Options_Screen.isFacilityShift = false;
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Navigation.PushAsync(new Options_Screen(position));
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
																.Add("Exception ", ex.StackTrace)
															  .Add("Exception Message ", ex.Message)
															  .Add("Exception Class ", "Shift_Summaries")
															  .Add("Exception Function ", "BtnTask_Clicked"));
			}
		}
		/// <summary>
		/// Unlike the other button handlers, this one awaits each push. It routes on the button
		/// text to the care plan, the task list or the facility client list.
		/// </summary>
		private async void BtnTask_Clicked(object sender, EventArgs e)
		{
			try
			{
				Button btn = (Button)sender;
				string button_Title = btn.Text;
				string selected_Id = btn.ClassId;

				try
				{
					Analytics.Client.Track(Settings.EmployeUUID, "Click on button " + button_Title, new Segment.Model.Properties()
																	.Add("Appointment id ", selected_Id)
																  .Add("Facility Shift id ", btn.StyleId)
																  .Add("Email", Settings.Email));

				}
				catch (Exception ex)
				{
				}
				int position = 0;
				if (button_Title.Equals(AppResources.title_CarePlan))
				{
					// The facility care plan receives only StyleId. The position computed here is
					// not passed on, but the lookup still throws if the id is missing.
					if (btn.StyleId != null)
					{
						var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
						position = shiftDetails_List.IndexOf(data[0]);
						Options_Screen.isFacilityShift = true;
						await Navigation.PushAsync(new Options_CarePlan(btn.StyleId));
					}
					else
					{
						var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
						position = shiftDetails_List.IndexOf(data[0]);
						Options_Screen.isFacilityShift = false;
						await Navigation.PushAsync(new Options_CarePlan(position));
					}


				}
				else if (button_Title.Contains(AppResources.shiftsummarries_tasks))
				{

					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Options_Screen.isFacilityShift = false;
					await Navigation.PushAsync(new Views_Shifts.ShiftOptions.Shift_Details.ToDo_Well(position));
				}
				else if (button_Title.Equals(AppResources.pastvisit_clients) && btn.StyleId != null)
				{
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Options_Screen.isFacilityShift = true;
					await Navigation.PushAsync(new Views_Shifts.ShiftOptions.Facility_Clients(btn.StyleId, position));
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
																.Add("Exception ", ex.StackTrace)
															  .Add("Exception Message ", ex.Message)
															  .Add("Exception Class ", "Shift_Summaries")
															  .Add("Exception Function ", "BtnTask_Clicked"));
			}
		}
		/// <summary>
		/// Pushes the notifications page. It does no lookup and does not change isFacilityShift.
		/// </summary>
		private void ClickNotifications(object sender, EventArgs e)
		{
			try
			{
				Navigation.PushAsync(new Notification_Form());
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
														  .Add("Exception ", ex.StackTrace)
														.Add("Exception Message ", ex.Message)
														.Add("Exception Class ", "Shift_Summarries"));
			}
		}
		/// <summary>
		/// Opens past-visit details for a tapped completed-shift frame. A regular shift passes an
		/// empty facility id plus its appointment id. This handler does not set isFacilityShift, so
		/// the flag keeps whatever value an earlier handler left.
		/// </summary>
		private void ShiftCompSelected_Tapped(object sender, EventArgs e)
		{
			try
			{
				Frame clicked_frame = (Frame)sender;
				string selected_Id = clicked_frame.ClassId;
				int position = 0;
				if (clicked_frame.StyleId != null)
				{
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Navigation.PushAsync(new PastVisit_Details(clicked_frame.StyleId, position));
				}
				else
				{
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Navigation.PushAsync(new PastVisit_Details("", (data[0]).appointmentId, position));
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
														.Add("Exception ", ex.StackTrace)
													  .Add("Exception Message ", ex.Message)
													  .Add("Exception Class ", "Shift_Summaries"));
			}

		}
		private void ShiftSelected_Tapped(object sender, EventArgs e)
		{

			try
			{
				Frame clicked_frame = (Frame)sender;
				string selected_Id = clicked_frame.ClassId;
				int position = 0;
				// Tracking shares the outer try here, so if tracking throws, the navigation below
				// is skipped.
				Analytics.Client.Track(Settings.EmployeUUID, "Click on shift", new Segment.Model.Properties().Add("User Email", Settings.Email));
				// Follows the same facility-or-regular choice as BtnMoreInfo_Clicked, but the
				// trigger is a tap on a shift frame instead of a button.
				if (clicked_frame.StyleId != null)
				{
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Navigation.PushAsync(new Views_Shifts.Options_Screen(clicked_frame.StyleId, position));
				}
				else
				{
					var data = shiftDetails_List.Where(arg => arg.appointmentId.Equals(selected_Id)).ToList();
					position = shiftDetails_List.IndexOf(data[0]);
					Navigation.PushAsync(new Views_Shifts.Options_Screen(position));
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
														.Add("Exception ", ex.StackTrace)
													  .Add("Exception Message ", ex.Message)
													  .Add("Exception Class ", "Date_Shifts"));
			}
		}
		/// <summary>
		/// Uploads one appointment's data step by step. Each call is awaited before the next
		/// starts, so clock-in is sent first and clock-out last. If any call throws, the remaining
		/// calls are skipped and the button stays visible.
		/// </summary>
		private async void ClickedOfflineSync(object sender, System.EventArgs e)
		{
			try
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Click on Sync Data on Server", new Segment.Model.Properties().Add("User Email", Settings.Email));
				Button btn = (Button)sender;
				string aptId = btn.ClassId;
				ShowProgessBar();

				// A blank StyleId means a regular shift. A non-blank StyleId other than "Facility"
				// runs neither sequence, yet the button is still hidden at the end.
				if (!string.IsNullOrWhiteSpace(btn.StyleId))
				{
					if (btn.StyleId.Equals("Facility"))
					{
						// The facility chain is shorter. It replaces the task, health and activity
						// calls of the regular chain with syncFacilityShifts, and every call
						// receives true.
						circularProgressBar.Progress = 1;
						await CallServiceClockInDone(aptId, true);
						await syncFacilityShifts(aptId, true);
				await Call_SaveMilesExpenses(aptId, true);
						await Call_SaveSignatures(aptId, true);
						await Call_ClockOut_CheckIn(aptId, true);
					}
				}
				else
				{
					// The regular chain passes false to every call. Tasks, vitals, medication,
					// wellness, pain, feeding, activities, notes and alerts are sent between
					// clock-in and the expense, signature and clock-out calls.
					circularProgressBar.Progress = 1;
					await CallServiceClockInDone(aptId, false);
					await selectedTask(aptId, false);
					await syncVitals(aptId, false);
					await syncMedication(aptId, false);
					await syncWellness(aptId, false);
					await syncPain(aptId, false);
					await Sync_FeedingData(aptId, false);
					await syncWellnessActivity(aptId, false);
					await Sync_Fac_Clients_Notes(aptId, false);
					await Save_Fac_Activities(aptId, false);
					await SaveAlerts(aptId, false);
					await Call_SaveMilesExpenses(aptId, false);
					await Call_SaveSignatures(aptId, false);
					await Call_ClockOut_CheckIn(aptId, false);

				}
				// This line is reached only after every awaited call has returned without
				// throwing.
				btn.IsVisible = false;
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
																.Add("Exception ", ex.StackTrace)
															  .Add("Exception Message ", ex.Message)
															  .Add("Exception Class ", "Date_Shifts"));
			}
		}

		/// <summary>
		/// Asks the server for the check-in id of the appointment held in a ClockOut_Table row and
		/// stores it in saveClockOut_Id for later calls to read.
		/// </summary>
		public async Task Call_CheckInID(ClockOut_Table aptId, bool flagFacility)
		{
			try
			{
				// Cleared first, so a failed request or any response code other than "102" leaves
				// the field empty instead of holding a previous appointment's id.
				saveClockOut_Id = "";
				using (HttpClient cl = new HttpClient())
				{
					FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
					{
				new KeyValuePair<string, string>("employeeId", aptId.CaregiverUUID),
				new KeyValuePair<string, string>("sessionId", Settings.SessionId),
				new KeyValuePair<string, string>("clientLocationId", aptId.ClientLocationId),
				new KeyValuePair<string, string>("appointmentId", aptId.AppointmentId),
			});
					string subUrl = Constants.checkCheckedIn;

					// The facility endpoint takes the same fields, except that the row's
					// AppointmentId is sent under the key facilityId.
					if (flagFacility)
					{
						subUrl = Constants.checkFacilityCheckedIn;
						content = new FormUrlEncodedContent(new[]
					   {
						new KeyValuePair<string, string>("employeeId", aptId.CaregiverUUID),
						new KeyValuePair<string, string>("sessionId", Settings.SessionId),
						new KeyValuePair<string, string>("clientLocationId", aptId.ClientLocationId),
						new KeyValuePair<string, string>("facilityId", aptId.AppointmentId),
					});
					}
					HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + subUrl, content);
					// A non-success HTTP status throws here, skipping deserialization and landing
					// in the catch with saveClockOut_Id still empty.
					response.EnsureSuccessStatusCode();
					string responseJson = await response.Content.ReadAsStringAsync();
					var jsonResponse = JsonConvert.DeserializeObject<Models.ResponseJSON.JsonResponseGetClockStatus>(responseJson);
					// Only the "102" response code stores checkInId; every other code leaves the
					// field empty.
					if (jsonResponse.ResponseCode.Equals("102"))
					{
						saveClockOut_Id = jsonResponse.checkInId;
					}
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
														.Add("Exception ", ex.StackTrace)
													  .Add("Exception Message ", ex.Message)
													  .Add("Exception Class ", "Date_Shifts"));
			}
		}
	}
}
