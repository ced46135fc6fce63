/*
 * Shows and edits the number of meals recorded for one shift's appointment, picked by an index
 * into Shift_Summaries.shiftDetails_List. Each time the page appears, GetDoneData loads the stored
 * count into both valueMeal and LblMeal. It reads from the server when there is internet access,
 * or from the local wellness table otherwise. The plus and minus buttons change valueMeal, write
 * it to the label, then call UpdateMealBowl. That method posts the label text to the server or,
 * offline, saves a wellness row that keeps the earlier drink values. Failures are caught and sent
 * to Segment analytics with the employee UUID rather than shown to the user.
 */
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
    public partial class Nutritions_Home : ContentPage
    {

        DBConnection dbOffline;
        /// <summary>
        /// Shape of the server's JSON reply; GetDoneData reads the list only when ResponseCode
        /// equals "102".
        /// </summary>
        public class JsonResponse
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public GetData[] list { get; set; }
           
        }
        public class GetData
        {
            public string waterValue { get; set; }
            public string meal { get; set; }

        }
        /// <summary>
        /// Working copy of the meal count that LblMeal displays; both are set together by the
        /// buttons and by GetDoneData.
        /// </summary>
        int valueMeal;
        AddElements addElements = new AddElements();
        int indexValue;
        
        public Nutritions_Home()
        {
            InitializeComponent();
        }
        /// <summary>
        /// indexValue selects the shift in Shift_Summaries.shiftDetails_List. It must be a valid
        /// index, because every network and database call reads the appointmentId from it. The
        /// parameterless constructor leaves dbOffline null.
        /// </summary>
        public Nutritions_Home(int indexValue)
        {
            this.indexValue = indexValue;
            InitializeComponent();
            dbOffline = DBConnection.DefaultManager;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading starts each time the page appears, so a count stored by Record_Meal shows on
            // return. It is not awaited; the page may show the old value until the new one arrives.
            GetDoneData();
        }
        void Meal_Clicked(object sender, EventArgs ex)
        {
            // Record_Meal gets the same index, so it works on the same appointment, and
            // OnAppearing reloads the count when the user comes back.
            Navigation.PushAsync(new Record_Meal(indexValue));
        }
        void Feeding_Clicked(object sender, EventArgs ex)
        {
            try
            {
                // The click is tracked before navigating, so it is recorded even if the push
                // throws and is reported by the catch below.
                Analytics.Client.Track(Settings.EmployeUUID, "Clicked on Feeding", new Properties());
                Navigation.PushAsync(new Feeding_Records(indexValue));
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Nutritions_Home" } });
            }

        }
        void OnClickRecord2(object sender, EventArgs args)
        {
            try 
            { 
            // The label is updated before UpdateMealBowl because that method sends LblMeal.Text,
            // not valueMeal.
            valueMeal++;
            LblMeal.Text = valueMeal.ToString();
            UpdateMealBowl();
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "Record_Meal" } });
            }
        }
        void OnMinus_MealClicked(object sender, EventArgs e)
        {
            try
            {
                // The count never goes below zero; pressing minus at 0 still writes "0" and calls
                // UpdateMealBowl.
                if (valueMeal > 0)
                {
                    valueMeal--;
                }
                LblMeal.Text = valueMeal.ToString();
                UpdateMealBowl();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Wellness_Main" } });
            }
        }
        /// <summary>
        /// Declared async void, so callers do not wait for it and cannot see its errors; every
        /// failure ends in the catch at the bottom.
        /// </summary>
        public async void UpdateMealBowl()
        {
            try
            {


                // Any state other than full internet access, including constrained or local-only
                // access, takes the offline branch.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using (var cl = new HttpClient())
                    {
                        var contentType = "application/json";
                        var jsonObj = new JObject();
                        jsonObj.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        jsonObj.Add("jwtToken", Settings.SessionId);
                        jsonObj.Add("meal", LblMeal.Text);
                        var response = await cl.PostAsync(Data.Constants.baseUrl + Data.Constants.addClockOutMeal, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));
                        // A non-success HTTP status throws here and is handled by the outer catch,
                        // so nothing is stored locally in that case.
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();
                        var _jsonResult = JsonConvert.DeserializeObject<JsonResponse>(content);
                        var code = _jsonResult.ResponseCode;
                        _jsonResult.ResponseCode.Equals("102");

                    }
                }
                else
                {
                    // The offline row starts empty, so the drink values are copied from the stored
                    // rows for this appointment. Otherwise saving a meal count would blank them. If
                    // several rows exist, the last one's values are kept.
                    Wellness_Table wellness = new Wellness_Table();
                    wellness.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    wellness.JwtToken = Settings.SessionId;
                    var listdata = await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                // Each pass overwrites the same fields, which is why the last stored row's drink
                // values are the ones kept.
                foreach(var item in listdata)
                {
                      wellness.WaterValue = item.WaterValue;
                      wellness.Tea = item.Tea;
                      wellness.Juice = item.Juice;
                      wellness.Coffee = item.Coffee;


                }
                    try
                    {
                        // If LblMeal.Text is null, calling ToString throws and the catch stores an
                        // empty meal value instead.
                        wellness.Meal = LblMeal.Text.ToString();
                    }
                    catch (Exception)
                    {
                        wellness.Meal = "";
                    }
                    dbOffline.AddWellness(wellness);


                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Wellness_Main" } });
            }
        }
        public async void GetDoneData()
        {
            try
            {


                // The loading overlay is shown only for the network request; the offline path
                // hides it at once.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    indicatorLayout.IsVisible = true;
                    lblLoad.IsVisible = true;
                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;
                    using (var cl = new HttpClient())
                    {
                        var contentType = "application/json";
                        var jsonObj = new JObject();
                        jsonObj.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        jsonObj.Add("jwtToken", Settings.SessionId);
                        var response = await cl.PostAsync(Data.Constants.baseUrl + Data.Constants.getClockOutWater, new StringContent(jsonObj.ToString(), Encoding.UTF8, contentType));
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();
                        var _jsonResult = JsonConvert.DeserializeObject<JsonResponse>(content);
                        var code = _jsonResult.ResponseCode;
                        // Only code "102" updates the page; any other code leaves the current
                        // count as it is.
                        if (_jsonResult.ResponseCode.Equals("102"))
                        {
                            // Only the first list entry is read. For a stored count of "3", the
                            // label becomes "3" and valueMeal 3, so the next plus press sends "4".
                            // An empty or missing list throws and goes to the outer catch.
                            if (_jsonResult.list[0].meal != null)
                            {
                                LblMeal.Text = _jsonResult.list[0].meal;
                                // The label is set before the conversion, so a meal value that is
                                // not a whole number leaves the label changed while valueMeal
                                // keeps its old value.
                                valueMeal = Convert.ToInt32(_jsonResult.list[0].meal);

                            }
    

                        }

                    }
                    // The indicator is hidden here on the success path. If the request or parsing
                    // throws, the outer catch hides the loading overlay.
                    indicatorLayout.IsVisible = false;
                    lblLoad.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                }
                else
                {
                    indicatorLayout.IsVisible = false;
                    lblLoad.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    try
                    {
                        var list1 = await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                        List<Wellness_Table> custList = list1.ToList();
                        var getCount = custList.Count;
                        // Offline, the first stored row gives the count, while UpdateMealBowl
                        // copies drink values from the last row.
                        if (custList[0].Meal != null)
                        {
                            LblMeal.Text = custList[0].Meal;
                            valueMeal = Convert.ToInt32(custList[0].Meal);
                        }
                     

                    }
                    catch (Exception ex)
                    {

                        // An empty result makes custList[0] throw, and this catch ends the load
                        // quietly, without tracking. The label and counter keep their values.
                        var baseException = ex.GetBaseException();
                    }

                }
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                // The overlay is hidden here too, so a failed request does not leave the page
                // showing the loading indicator.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Wellness_Main" } });
            }
        }
    }
}
