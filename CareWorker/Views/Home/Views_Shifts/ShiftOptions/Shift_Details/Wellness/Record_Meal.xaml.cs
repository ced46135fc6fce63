/*
 * A page for recording a caregiver's meal count for one appointment, which it takes from
 * Shift_Summaries.shiftDetails_List by index. The index constructor loads any saved count through
 * GetDoneData. It reads from the server when the device has internet and from the local wellness
 * table otherwise. The plus and minus handlers change valueMeal, copy it into LblMeal and call
 * UpdateMealBowl, which sends the label text to the server or saves it locally. The parameterless
 * constructor leaves indexValue at 0 and loads nothing.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.OtherModels;
using CareWorker.Resources;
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

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Record_Meal : ContentPage
    {
        /// <summary>
        /// Local store, used only on the paths taken when Connectivity reports no internet access.
        /// </summary>
        DBConnection dbOffline;
        AddElements addElements = new AddElements();
        /// <summary>
        /// Position in Shift_Summaries.shiftDetails_List that picks the appointment; every request
        /// and local lookup reads this index, so it must be valid for that list.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Running meal count shown in LblMeal; the handlers and the load step each keep the two in
        /// step.
        /// </summary>
        int valueMeal;
        public Record_Meal()
        {
            InitializeComponent();

            // Logs a screen view keyed by the employee identifier, tagged as coming from the
            // caregiver app.
            Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Record Meal Screen", new Properties
            {
                { "type", "Caregiver App" }
                    });
            dbOffline = DBConnection.DefaultManager;
        }
        /// <summary>
        /// indexValue is stored before GetDoneData runs because the load reads it; GetDoneData is
        /// async void, so the constructor returns before the load finishes.
        /// </summary>
        public Record_Meal(int indexValue)
        {
            addElements = new AddElements();
            this.indexValue = indexValue;
            InitializeComponent();

            Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Record Meal Screen", new Properties
            {
				{ "type", "Caregiver App" }
    		});
            dbOffline = DBConnection.DefaultManager;
            GetDoneData();
            if (this.ToolbarItems.Count > 0)
            {

                // Puts a badge with Settings.badgeCount as its text, red on white, on the page's
                // second toolbar item.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[1],
                                                                         Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
            }
        }

        /// <summary>
        /// No upper bound: at 2, a tap makes it 3, shows "3" and sends one update with "3".
        /// </summary>
        void OnClickRecord2(object sender, EventArgs args)
        {
            try
            {
                valueMeal++;
                // The label must be set before UpdateMealBowl, since that method sends
                // LblMeal.Text, not valueMeal.
                LblMeal.Text = valueMeal.ToString();

                UpdateMealBowl();
            }
            catch(Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties
        {
			{ "Exception ", ex.StackTrace},
            { "Exception Message ", ex.Message },
            { "Exception Class ", "Record_Meal"}
		});

            }
        }

        void OnMinus_MealClicked(object sender, EventArgs e)
        {
            try
            {
                // Keeps the count at 0 or above; at 0 a tap leaves it at 0 but still sends an
                // update with "0".
                if (valueMeal > 0)
                {
                    valueMeal--;
                }

                LblMeal.Text = valueMeal.ToString();

                UpdateMealBowl();
            }
            catch (Exception ex)
            {
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties
	    {
			{ "Exception ", ex.StackTrace},
            { "Exception Message ", ex.Message },
            { "Exception Class ", "Wellness_Main"}
		});
            }
        }

        /// <summary>
        /// Callers do not wait on this async void method, and any exception is tracked here rather
        /// than thrown. Online, it posts the appointment id, session token and meal text as JSON to
        /// the addClockOutMeal endpoint. Offline, it builds a Wellness_Table row instead.
        /// </summary>
        public async void UpdateMealBowl()
        {
            try
            {
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    using (var cl = new HttpClient())
                    {

                        var content = "application/json";
                        var param = new JObject();
                        param.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        param.Add("jwtToken", Utils.Settings.SessionId);
                        param.Add("meal", LblMeal.Text);
                        HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + Constants.addClockOutMeal,
                                                                             new StringContent(param.ToString(), Encoding.UTF8, content));
                        // A non-success status throws here and goes to the outer catch, so nothing
                        // is saved locally for that update.
                        response.EnsureSuccessStatusCode();


                        var reply = JsonConvert.DeserializeObject<JsonResponse>
                                                    (await response.Content.ReadAsStringAsync());


                        reply.ResponseCode.Equals("102");

                    }
                }
                else
                {
                    Wellness_Table wellness = new Wellness_Table();
                    wellness.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    wellness.JwtToken = Utils.Settings.SessionId;


                    // Carries the stored drink values into the new row; with several rows the last
                    // one's values win, and with none these fields are left unset.
                    var dataWellness = await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    foreach (var item in dataWellness)
                    {

                        wellness.WaterValue = item.WaterValue;
                        wellness.Tea = item.Tea;
                        wellness.Juice = item.Juice;
                        wellness.Coffee = item.Coffee;

                    }
                    try
                    {
                        // If reading the label throws, the meal is stored as an empty string.
                        wellness.Meal = LblMeal.Text.ToString();

                    }
                    catch (Exception)
                    {
                        wellness.Meal = "";
                    }
                    // Saves the row holding the new meal value and the carried-over drink values.
                    dbOffline.AddWellness(wellness);
                }
            }
            catch (Exception ex)
            {
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties
	    {
			{ "Exception ", ex.StackTrace},
            { "Exception Message ", ex.Message },
            { "Exception Class ", "Wellness_Main"}
		});
            }
        }

        /// <summary>
        /// Loads the saved meal count. Online, it posts to the getClockOutWater endpoint and, on
        /// response code "102", takes meal from the first list entry. Offline, it reads the first
        /// stored row for the appointment.
        /// </summary>
        public async void GetDoneData()
        {
            try
            {
                // The loading indicator is shown only on this path; if the request throws, the
                // outer catch hides it.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    indicatorLayout.IsVisible = true;
                    lblLoad.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;
                    using (var cl = new HttpClient())
                    {

                        var content = "application/json";
                        var param = new JObject();
                        param.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        param.Add("jwtToken", Utils.Settings.SessionId);
                        HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + Constants.getClockOutWater,
                                                                             new StringContent(param.ToString(), Encoding.UTF8, content));
                        response.EnsureSuccessStatusCode();


                        var reply = JsonConvert.DeserializeObject<JsonResponse>
                                                    (await response.Content.ReadAsStringAsync());


                        var responseCode = reply.ResponseCode;
                        if (responseCode.Equals("102"))
                        {
                            if (reply.list[0].meal != null)
                            {

								LblMeal.Text = reply.list[0].meal;
                                // Text such as "4" gives 4; non-numeric text throws after the
                                // label has already been set, and the outer catch handles it.
                                valueMeal = Convert.ToInt32(reply.list[0].meal);
                            }
                        }
                    }

                    indicatorLayout.IsVisible = false;
                    lblLoad.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                }
                else
                {

                    // No request runs on this path, so the loading views are hidden straight away.
                    indicatorLayout.IsVisible = false;
                    lblLoad.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    try
                    {
                        List<Wellness_Table> dataWellness = (await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();

                        if (dataWellness.Count > 0)
                        {
                            if (dataWellness[0].Meal != null)
                            {
								LblMeal.Text = dataWellness[0].Meal;
                                // A conversion failure here is caught by the inner catch, so no
                                // analytics event is sent for it.
                                valueMeal = Convert.ToInt32(dataWellness[0].Meal);
                            }

                        }
                    }
                    catch (Exception connectionError)
                    {
                        connectionError.GetBaseException();
                    }


                }


            }
            catch (Exception ex)
            {
                // Hides every loading view on any failure so the indicator does not stay on
                // screen.
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties
	    {
			{ "Exception ", ex.StackTrace},
            { "Exception Message ", ex.Message },
            { "Exception Class ", "Wellness_Main"}
		});
            }
        }
        /// <summary>
        /// Shape of the server's JSON reply; code "102" is the value GetDoneData checks before
        /// reading list.
        /// </summary>
        public class JsonResponse
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public GetData[] list { get; set; }
        }
        /// <summary>
        /// One reply entry; both values arrive as strings and are converted to numbers by the
        /// caller.
        /// </summary>
        public class GetData
        {
            public string waterValue { get; set; }
            public string meal { get; set; }
        }
        /// <summary>
        /// Opens the notification page on top of the current navigation stack.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties
	    {
			{ "Exception ", ex.StackTrace},
            { "Exception Message ", ex.Message },
            { "Exception Class ", "Wellness_Main"}
		});
            }
        }
    }
}
