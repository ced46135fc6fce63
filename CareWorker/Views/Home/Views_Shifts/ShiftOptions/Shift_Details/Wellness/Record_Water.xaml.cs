/*
 * Tracks how many servings of water, coffee, tea and juice were recorded for one shift
 * appointment, shown as four counters on the page. When the page opens, GetDoneData loads the
 * saved counts. It reads from the server when the device has internet, and otherwise from the
 * first matching local Wellness_Table row, and it fills both the labels and the int fields. Each
 * plus or minus tap changes an int field, writes it to its label, then calls the matching
 * Update*Glass method. That method sends the label's text to the server or, when offline, stores a
 * new local row that carries over the other drink values. Every request and local row takes its
 * appointment from Shift_Summaries.shiftDetails_List at indexValue and includes the session token.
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
using Plugin.Settings;
using Segment;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Record_Water : ContentPage
    {
        AddElements addElements = new AddElements();

        /// <summary>
        /// Position of this page's shift in Shift_Summaries.shiftDetails_List; every request and
        /// local row uses the appointmentId found at this index.
        /// </summary>
        int indexValue;

        /// <summary>
        /// Local database used by the offline paths; only the indexed constructor sets it.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// Builds the layout only: indexValue stays 0 and dbOffline stays null, and no counts are
        /// loaded, no screen view is tracked and no badge is set.
        /// </summary>
        public Record_Water()
        {
            InitializeComponent();
        }
        /// <summary>
        /// indexValue must be set before GetDoneData runs, because the fetch reads the shift list
        /// with it.
        /// </summary>
        public Record_Water(int indexValue)
        {
            addElements = new AddElements();

            this.indexValue = indexValue;

            InitializeComponent();

            // Records a screen view for the current employee, with a fixed type property.
            Analytics.Client.Screen(Settings.EmployeUUID, "Record Water Screen", new Segment.Model.Properties()
            {
                 { "type", "Caregiver App"}
            });
            
            dbOffline = DBConnection.DefaultManager;

            // Started but not awaited, so the constructor goes on once the fetch reaches its first
            // await and the counts arrive later; a tap made before then may be overwritten when
            // non-blank loaded values come in.
            GetDoneData();

            

            // Puts Settings.badgeCount as a badge on the second toolbar item, with Color.Red and
            // Color.White, through the platform IToolbarItemBadgeService.
            if (ToolbarItems.Count > 0)
            {
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
            }
        }
        /// <summary>
        /// Plus handler for water. The label is written before UpdateWaterGlass runs because that
        /// method saves LblWater.Text, not valueWater. For example, valueWater 2 becomes 3, and "3"
        /// is what gets sent or stored. The returned Task is not awaited, so save errors are
        /// handled inside UpdateWaterGlass.
        /// </summary>
        public void OnClickRecord1(object sender, EventArgs args)
        {
            try
            {
                // There is no upper bound; each tap adds one.
                valueWater = valueWater + 1;
                LblWater.Text = valueWater.ToString();

                UpdateWaterGlass();
            }
            catch (Exception e)
            {
                // Failures are reported to analytics with the stack trace and message, not shown
                // to the user.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", e.StackTrace },
                { "Exception Message ", e.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// Minus handler for water. The count floors at 0, so at 0 it stays 0, but the label is
        /// still rewritten and UpdateWaterGlass still saves "0".
        /// </summary>
        void OnMinusClicked(object sender, System.EventArgs e)
        {
            try
            {
                if (valueWater > 0)
                {
                    valueWater = valueWater - 1;
                }
                LblWater.Text = valueWater.ToString();
                UpdateWaterGlass();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// One handler serves both the plus and minus images for coffee. If the tapped Image's
        /// source contains add_blue.png, the count goes up by one; any other source makes it go
        /// down by one, never below 0.
        /// </summary>
        void OnCoffeeUpdate(object sender, System.EventArgs e)
        {
            // The cast sits outside the try, so a sender that is not an Image throws out of the
            // handler instead of reaching the analytics catch.
            Xamarin.Forms.Image img = (Xamarin.Forms.Image)sender;
            try
            {
                // The direction rests only on the file name appearing in the source's string form,
                // so renaming the plus image changes which way a tap counts.
                if (img.Source.ToString().Contains("add_blue.png"))
                {
                    valueCoffee = valueCoffee + 1;
                }
                else
                {
                    if (valueCoffee > 0)
                    {
                        valueCoffee = valueCoffee - 1;
                    }
                }
                LblCoffee.Text = valueCoffee.ToString();
                UpdateCoffeeGlass();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }
        /// <summary>
        /// Same scheme as OnCoffeeUpdate, applied to valueTea, LblTea and UpdateTeaGlass.
        /// </summary>
        void OnTeaUpdate(object sender, System.EventArgs e)
        {
            Xamarin.Forms.Image img = (Xamarin.Forms.Image)sender;
            try
            {
                if (img.Source.ToString().Contains("add_blue.png"))
                {
                    valueTea = valueTea + 1;
                }
                else
                {
                    if (valueTea > 0)
                    {
                        valueTea = valueTea - 1;
                    }
                }
                LblTea.Text = valueTea.ToString();
                UpdateTeaGlass();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }
        /// <summary>
        /// Same scheme as OnCoffeeUpdate, applied to valueJuice, LblJuice and UpdateJuiceGlass.
        /// </summary>
        void OnJuiceUpdate(object sender, System.EventArgs e)
        {
            Xamarin.Forms.Image img = (Xamarin.Forms.Image)sender;
            try
            {
                if (img.Source.ToString().Contains("add_blue.png"))
                {
                    valueJuice = valueJuice + 1;
                }
                else
                {
                    if (valueJuice > 0)
                    {
                        valueJuice = valueJuice - 1;
                    }
                }
                LblJuice.Text = valueJuice.ToString();
                UpdateJuiceGlass();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }



        /// <summary>
        /// Running counts behind the labels. They start at 0, are replaced only by loaded values
        /// that are non-blank, and the tap handlers keep them at 0 or above.
        /// </summary>
        int valueWater;
        int valueMeal;
        int valueCoffee;
        int valueTea;
        int valueJuice;
        /// <summary>
        /// Saves the water count for this appointment. Online, it POSTs a JSON body of
        /// appointmentId, jwtToken and waterValue to the add-water endpoint; offline, it writes a
        /// Wellness_Table row locally. The value comes from LblWater.Text, so callers must update
        /// the label first.
        /// </summary>
        public async Task UpdateWaterGlass()
        {
            try
            {

                // The branch follows the connectivity state at call time. This method does not
                // resend rows that were stored while offline.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using (var cl = new HttpClient())
                {
                    string serviceUrl = Constants.baseUrl + Constants.addClockOutWater;
                    var con = "application/json";
                    var objbody = new JObject();
                    // An indexValue outside the shift list throws into the catch below, and
                    // nothing is sent.
                    objbody.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    objbody.Add("jwtToken", Settings.SessionId);
                    objbody.Add("waterValue", LblWater.Text);
                    // A new HttpClient is created and disposed on each call. Each tap sends a
                    // separate request carrying the full current count, not a change.
                    var message = await cl.PostAsync(serviceUrl, new StringContent(objbody.ToString(), Encoding.UTF8, con));
                    // A non-success HTTP status throws here, skipping the parse and landing in the
                    // analytics catch; no local copy is written in that case.
                    message.EnsureSuccessStatusCode();
                    string isResponseStr = await message.Content.ReadAsStringAsync(); //use this string variable to deserialize to know if there are any errors


                    // The reply is checked for code "102", but no branch acts on it, so the saved
                    // count is never read back from the server here.
                    JsonResponse isSuccess = JsonConvert.DeserializeObject<JsonResponse>(isResponseStr);
                    if (isSuccess.ResponseCode.Equals("102"))
                    {
                        
                    }
                }
                }
                else
                {
                    // A fresh row is built rather than the stored one being edited, so meal,
                    // coffee, tea and juice must be copied over before the water value is set.
                    Wellness_Table wellness = new Wellness_Table();
                    wellness.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    wellness.JwtToken = Settings.SessionId;
                    // Copies the other values from the stored rows so the new row keeps them. If
                    // several rows match, the last one's values win.
                    foreach (Wellness_Table values in await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                    {
                        wellness.Meal = values.Meal;
                        wellness.Coffee = values.Coffee;
                        wellness.Tea = values.Tea;
                        wellness.Juice = values.Juice;
                    }
                    // A null label text makes ToString throw, and the row is then stored with an
                    // empty water value instead of the save failing.
                    try
                    {
                        wellness.WaterValue = LblWater.Text.ToString();
                    }
                    catch (Exception)
                    {
                        wellness.WaterValue = "";
                    }

                    dbOffline.AddWellness(wellness);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }
        /// <summary>
        /// Same online and offline save as UpdateWaterGlass, for the coffee count. It posts
        /// coffeeValue to the add-coffee endpoint, or stores a new row that copies meal, water, tea
        /// and juice from the stored rows.
        /// </summary>
        public async Task UpdateCoffeeGlass()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using (var cl = new HttpClient())
                {
                    string serviceUrl = Constants.baseUrl + Constants.addClockOutCoffee;
                    var con = "application/json";
                    var objbody = new JObject();
                    objbody.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    objbody.Add("jwtToken", Settings.SessionId);
                    objbody.Add("coffeeValue", LblCoffee.Text);
                    var message = await cl.PostAsync(serviceUrl, new StringContent(objbody.ToString(), Encoding.UTF8, con));
                    message.EnsureSuccessStatusCode();
                    string isResponseStr = await message.Content.ReadAsStringAsync(); //use this string variable to deserialize to know if there are any errors


                    JsonResponse isSuccess = JsonConvert.DeserializeObject<JsonResponse>(isResponseStr);
                    if (isSuccess.ResponseCode.Equals("102"))
                    {
                        
                    }
                }
                }
                else
                {
                    Wellness_Table wellness = new Wellness_Table();
                    wellness.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    wellness.JwtToken = Settings.SessionId;
                    // Copies from each matching row in turn, so with no stored row those four
                    // fields keep whatever a new Wellness_Table holds, and with several rows the
                    // last one wins.
                    foreach (Wellness_Table values in await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                    {
                        wellness.Meal = values.Meal;
                        wellness.WaterValue = values.WaterValue;
                        wellness.Tea = values.Tea;
                        wellness.Juice = values.Juice;
                    }
                    wellness.Coffee = LblCoffee.Text;
                    dbOffline.AddWellness(wellness);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// Same save as UpdateWaterGlass for the tea count. It posts teaValue to the add-tea
        /// endpoint, or stores a new row that copies the other drink values.
        /// </summary>
        public async Task UpdateTeaGlass()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using (var cl = new HttpClient())
                {
                    string serviceUrl = Constants.baseUrl + Constants.addClockOutTea;
                    var con = "application/json";
                    var objbody = new JObject();
                    objbody.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    objbody.Add("jwtToken", Settings.SessionId);
                    objbody.Add("teaValue", LblTea.Text);
                    var message = await cl.PostAsync(serviceUrl, new StringContent(objbody.ToString(), Encoding.UTF8, con));
                    message.EnsureSuccessStatusCode();
                    string isResponseStr = await message.Content.ReadAsStringAsync(); //use this string variable to deserialize to know if there are any errors


                    JsonResponse isSuccess = JsonConvert.DeserializeObject<JsonResponse>(isResponseStr);
                    if (isSuccess.ResponseCode.Equals("102"))
                    {
                        
                    }
                }
                }
                else
                {
                    Wellness_Table wellness = new Wellness_Table();
                    wellness.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    wellness.JwtToken = Settings.SessionId;
                    // With no stored row, meal, water, juice and coffee keep a new
                    // Wellness_Table's values; with several rows, the last one's values win.
                    foreach (Wellness_Table values in await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                    {
                        wellness.Meal = values.Meal;
                        wellness.WaterValue = values.WaterValue;
                        wellness.Juice = values.Juice;
                        wellness.Coffee = values.Coffee;
                    }
                    wellness.Tea = LblTea.Text;
                    dbOffline.AddWellness(wellness);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// Same save as UpdateWaterGlass for the juice count. It posts juiceValue to the add-juice
        /// endpoint, or stores a new row that copies the other drink values.
        /// </summary>
        public async Task UpdateJuiceGlass()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    using (var cl = new HttpClient())
                {
                    string serviceUrl = Constants.baseUrl + Constants.addClockOutJuice;
                    var con = "application/json";
                    var objbody = new JObject();
                    objbody.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    objbody.Add("jwtToken", Settings.SessionId);
                    objbody.Add("juiceValue", LblJuice.Text);
                    var message = await cl.PostAsync(serviceUrl, new StringContent(objbody.ToString(), Encoding.UTF8, con));
                    message.EnsureSuccessStatusCode();
                    string isResponseStr = await message.Content.ReadAsStringAsync(); //use this string variable to deserialize to know if there are any errors


                    JsonResponse isSuccess = JsonConvert.DeserializeObject<JsonResponse>(isResponseStr);
                    if (isSuccess.ResponseCode.Equals("102"))
                    {
                        
                    }
                }
                }
                else
                {
                    Wellness_Table wellness = new Wellness_Table();
                    wellness.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    wellness.JwtToken = Settings.SessionId;
                    // With no stored row, meal, water, tea and coffee keep a new Wellness_Table's
                    // values; with several rows, the last one's values win.
                    foreach (Wellness_Table values in await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                    {
                        wellness.Meal = values.Meal;
                        wellness.WaterValue = values.WaterValue;
                        wellness.Tea = values.Tea;
                        wellness.Coffee = values.Coffee;
                    }
                    wellness.Juice = LblJuice.Text;
                    dbOffline.AddWellness(wellness);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// Loads the saved counts when the page opens. Online, it POSTs appointmentId and jwtToken
        /// and reads the first entry of the reply's list; offline, it reads the first local row for
        /// the appointment. A blank value leaves that counter at 0 and its label unchanged, while a
        /// non-blank value sets both the label and the counter.
        /// </summary>
        public async Task GetDoneData()
        {
            try
            {
                
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                                // The loading indicator is shown only for the online fetch, and it
                                // is hidden when the fetch completes or fails.
                                indicatorLayout.IsVisible = true;
                                lblLoad.IsVisible = true;
                                actIndicator2.IsRunning = true;
                                actIndicator2.IsVisible = true;
                                
                                        using (var cl = new HttpClient())
                                        {
                                            // One request returns the values for all four drinks,
                                            // which are read from list[0] below.
                                            string serviceUrl = Constants.baseUrl + Constants.getClockOutWater;
                                            var con = "application/json";

                                            var objbody = new JObject();
                                            objbody.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                                            objbody.Add("jwtToken", Settings.SessionId);
                                            
                                            var message = await cl.PostAsync(serviceUrl, new StringContent(objbody.ToString(), Encoding.UTF8, con));
                                            // A failed status throws to the outer catch, which
                                            // hides the indicator and tracks the error; the
                                            // counters then stay at 0.
                                            message.EnsureSuccessStatusCode();
                                            string isResponseStr = await message.Content.ReadAsStringAsync(); //use this string variable to deserialize to know if there are any errors


                                            JsonResponse isSuccess = JsonConvert.DeserializeObject<JsonResponse>(isResponseStr);
                                            // Only a "102" reply is read. An empty or null list
                                            // makes list[0] throw into the outer catch, so no
                                            // counter is loaded.
                                            if (isSuccess.ResponseCode.Equals("102"))
                                            {
                                                if (!string.IsNullOrWhiteSpace(isSuccess.list[0].waterValue))
                                                {
                                                    LblWater.Text = isSuccess.list[0].waterValue;
                                                    // Convert.ToInt32 throws on non-numeric text. The
                                                    // label is already set by then, and the catch
                                                    // hides the loading
                                                    // indicator.
                                                    valueWater = Convert.ToInt32(isSuccess.list[0].waterValue);
                                                }
                                                // Each drink is checked on its own. For example, a
                                                // reply with waterValue "3" and a blank coffeeValue
                                                // sets water to 3 and leaves coffee at 0.
                                                if (!string.IsNullOrWhiteSpace(isSuccess.list[0].coffeeValue))
                                                {
                                                    LblCoffee.Text = isSuccess.list[0].coffeeValue;
                                                    valueCoffee = Convert.ToInt32(isSuccess.list[0].coffeeValue);
                                                }
                                                if (!string.IsNullOrWhiteSpace(isSuccess.list[0].teaValue))
                                                {
                                                    LblTea.Text = isSuccess.list[0].teaValue;
                                                    valueTea = Convert.ToInt32(isSuccess.list[0].teaValue);
                                                }
                                                if (!string.IsNullOrWhiteSpace(isSuccess.list[0].juiceValue))
                                                {
                                                    LblJuice.Text = isSuccess.list[0].juiceValue;
                                                    valueJuice = Convert.ToInt32(isSuccess.list[0].juiceValue);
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
                    
                        
                        // Offline there is no network wait, so the indicator is hidden straight
                        // away before the local read.
                        indicatorLayout.IsVisible = false;
                        lblLoad.IsVisible = false;
                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;

                    try
                    {
                        // Only dbList[0], the first row GetWellness returns, is read; any later
                        // rows for the appointment are ignored here.
                        List<Wellness_Table> dbList = (await dbOffline.GetWellness(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                        if (dbList.Count > 0)
                        {
                            if (!string.IsNullOrWhiteSpace(dbList[0].WaterValue))
                            {
                                LblWater.Text = dbList[0].WaterValue;
                                // A non-numeric stored value throws FormatException into the inner
                                // catch. The drinks after it are skipped, but counters already set
                                // keep their values.
                                valueWater = Convert.ToInt32(dbList[0].WaterValue);
                            }
                            if (!string.IsNullOrWhiteSpace(dbList[0].Coffee))
                            {
                                LblCoffee.Text = dbList[0].Coffee;
                                valueCoffee = Convert.ToInt32(dbList[0].Coffee);
                            }
                            if (!string.IsNullOrWhiteSpace(dbList[0].Tea))
                            {
                                LblTea.Text = dbList[0].Tea;
                                valueTea = Convert.ToInt32(dbList[0].Tea);
                            }
                            if (!string.IsNullOrWhiteSpace(dbList[0].Juice))
                            {
                                LblJuice.Text = dbList[0].Juice;
                                valueJuice = Convert.ToInt32(dbList[0].Juice);
                            }
                        }
                        }
                    catch (Exception ex3)
                    {
                        // The inner catch swallows the error. GetBaseException's result is not
                        // used and nothing is sent to analytics, so local read failures do not
                        // show.
                        ex3.GetBaseException();
                    }
                    }
            }
            catch (Exception ex)
            {
                // Hides the indicator on any failure in either path, so the page is not left in
                // its loading state.
                indicatorLayout.IsVisible = false;
                lblLoad.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Wellness_Main" },
                });
            }
        }

        /// <summary>
        /// Shape of the server reply, used by both the add and get calls; ResponseCode is a string,
        /// and "102" is the only value the page checks for.
        /// </summary>
        public class JsonResponse
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public GetData[] list { get; set; }
        }
        /// <summary>
        /// One entry of the get reply. The counts arrive as strings and are turned into the int
        /// fields with Convert.ToInt32 when loaded.
        /// </summary>
        public class GetData
        {
            public string waterValue { get; set; }
            public string meal { get; set; }
            public string teaValue { get; set; }
            public string coffeeValue { get; set; }
            public string juiceValue { get; set; }
        }
    }
}
