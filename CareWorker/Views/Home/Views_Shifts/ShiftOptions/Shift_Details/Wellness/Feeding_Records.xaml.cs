/*
 * Shows and saves one appointment's feeding input and output readings for four feeding types, each
 * with an input and an output entry field. The indexed constructor loads existing values from the
 * server or, without internet, from rows in the local database. The save handler posts the entered
 * values to the server, or stores the same JSON locally when offline. Loading and saving both map
 * list entries to the fields through the type strings Oral, Tube_Formula, Tube_Water and
 * Parenteral, so these must match on both sides. Each handler catches its own exceptions and
 * tracks them through Segment analytics, and the overlay stays shown while a load or save runs.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
    public partial class Feeding_Records : ContentPage
    {
        /// <summary>
        /// Index into the shared Shift_Summaries.shiftDetails_List. Every load and save reads the
        /// appointmentId from that entry, so it must stay a valid index into that list while the
        /// page is open.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Local database manager, set only by the indexed constructor. The offline load reads from
        /// it and the offline save writes to it.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// Builds the page without loading any data and without setting dbOffline, so indexValue
        /// keeps its default of 0.
        /// </summary>
        public Feeding_Records()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Fills the page for the shift at the given index. The load methods are async void and are
        /// not awaited, so the constructor returns while the request or database read is still
        /// running, and each method catches its own exceptions.
        /// </summary>
        public Feeding_Records(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            try
            {
                dbOffline = DBConnection.DefaultManager;
                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Feeding Screen", new Segment.Model.Properties().Add("type", "Caregiver App"));

                // The network state is checked once, here, to pick the load source. A save checks
                // it again at save time, so loading and saving can take different paths.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    Get_FeedingData();
                }
                else
                {
                    Get_FeedingData_Offline();
                }
                
                // Sets the badge text from the shared badge count on the toolbar item at position
                // 1.
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>()
                           .SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are only tracked, never shown to the user.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "Feeding_Records"));
            }
        }

        /// <summary>
        /// Replaces the whole main page with a new navigation stack rooted at HomePage, so this
        /// page and the pages under it are dropped instead of popped.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "Feeding_Records"));
            }
        }
        /// <summary>
        /// Pushes the notification form onto this page's navigation stack, so back navigation
        /// returns here.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "Feeding_Records"));
            }
        }
        /// <summary>
        /// Saves the eight entry fields for this appointment. The overlay is hidden again at the
        /// end on every path, including the empty-form path and a failed save.
        /// </summary>
        async void Add_FeedingData(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            // Nothing is sent when all eight fields are blank or whitespace.
            if (string.IsNullOrWhiteSpace(oralIPText.Text) && string.IsNullOrWhiteSpace(oralOPText.Text) && string.IsNullOrWhiteSpace(tubeFormulaIPText.Text) && string.IsNullOrWhiteSpace(tubeFormulaOPText.Text) && string.IsNullOrWhiteSpace(tubeWaterIPText.Text) && string.IsNullOrWhiteSpace(tubeWaterOPText.Text) && string.IsNullOrWhiteSpace(parenteralIPText.Text) && string.IsNullOrWhiteSpace(parenteralOPText.Text))
            {
                // Moves focus to the first field instead of showing an alert.
                oralIPText.Focus();
            }
            else
            {
                try
                {
                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Clicked on Save Feeding Button", new Segment.Model.Properties());

                    using (HttpClient client = new HttpClient())
                    {

                        // Request body. The same serialized object later becomes the offline
                        // JsonString, so its shape is what the offline loader deserializes.
                        Add_FeedingDataModel mod = new Add_FeedingDataModel()
                        {
                            appointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                            loginUUID = Settings.EmployeUUID,
                            jwtToken = Settings.SessionId
                        };

                        // One entry per feeding type that has at least one non-blank field, in the
                        // order Oral, Tube_Formula, Tube_Water, Parenteral. For example, with only
                        // oral input "200" and parenteral output "50" filled, the list holds two
                        // entries, and the blank side of each is sent as whatever the field's Text
                        // holds.
                        List<Add_FeedingTypeModel> local = new List<Add_FeedingTypeModel>();
                        // A type is included when either its input or its output is filled, so a
                        // half-filled pair is still sent.
                        if (!string.IsNullOrWhiteSpace(oralOPText.Text) || !string.IsNullOrWhiteSpace(oralIPText.Text))
                        {
                            Add_FeedingTypeModel model = new Add_FeedingTypeModel();
                            model.type = "Oral";
                            model.inputValue = oralIPText.Text;
                            model.outputValue = oralOPText.Text;
                            local.Add(model);
                        }

                        if (!string.IsNullOrWhiteSpace(tubeFormulaIPText.Text) || !string.IsNullOrWhiteSpace(tubeFormulaOPText.Text))
                        {
                            Add_FeedingTypeModel model = new Add_FeedingTypeModel();
                            model.type = "Tube_Formula";
                            model.inputValue = tubeFormulaIPText.Text;
                            model.outputValue = tubeFormulaOPText.Text;
                            local.Add(model);
                        }

                        if (!string.IsNullOrWhiteSpace(tubeWaterIPText.Text) || !string.IsNullOrWhiteSpace(tubeWaterOPText.Text))
                        {
                            Add_FeedingTypeModel model = new Add_FeedingTypeModel();
                            model.type = "Tube_Water";
                            model.inputValue = tubeWaterIPText.Text;
                            model.outputValue = tubeWaterOPText.Text;
                            local.Add(model);
                        }

                        if (!string.IsNullOrWhiteSpace(parenteralIPText.Text) || !string.IsNullOrWhiteSpace(parenteralOPText.Text))
                        {
                            Add_FeedingTypeModel model = new Add_FeedingTypeModel();
                            model.type = "Parenteral";
                            model.inputValue = parenteralIPText.Text;
                            model.outputValue = parenteralOPText.Text;
                            local.Add(model);
                        }

                        // An empty list cannot happen here, because the blank-form check above
                        // guarantees at least one type.
                        mod.list = local.ToArray();

                        // Serialized once and reused as the HTTP body or the stored offline
                        // record.
                        string response = JsonConvert.SerializeObject(mod);
                        
                        Json_GeneralResponse jsonResponse;
                        // Network state at save time, not at page load, decides between posting
                        // and storing locally.
                        if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                        {
                            HttpResponseMessage res = await client.PostAsync(Constants.baseUrl + Constants.addClientdFeedingData, new StringContent(response, Encoding.UTF8, "application/json"));

                            // A non-success status throws here. The catch tracks it and shows the
                            // save error alert.
                            res.EnsureSuccessStatusCode();
                            jsonResponse = JsonConvert.DeserializeObject<Json_GeneralResponse>(await res.Content.ReadAsStringAsync());

                            Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response of WS", new Segment.Model.Properties().Add("ResponseCode", jsonResponse.ResponseCode).Add("Response Message", jsonResponse.ResponseMessage).Add("WebService", Constants.addClientdFeedingData));


                            // Response code 102 is the only code reported as a successful save.
                            if (jsonResponse.ResponseCode.Equals("102"))
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                            }
                            else if (jsonResponse.ResponseCode.Equals("104"))
                            {
                                // Response code 104 shows the save-error text under the plain
                                // message title. Any other code uses the error title.
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);
                            }
                            else
                            {
                                await DisplayAlert(AppResources.alert_error, AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);
                            }
                        }
                        else
                        {
                            // Offline save stores the request JSON keyed by appointment. The
                            // offline loader reads these rows back in place of the server.
                            FeedingRecords_Table feedingRecords_Table = new FeedingRecords_Table()
                            {
                                AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                JsonString = response
                            };

                            // The success alert appears only after the row is written. A failure
                            // here goes to the catch and shows the save error.
                            await dbOffline.Add_Clients_FeedingRecords(feedingRecords_Table);
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "Feeding_Records"));
                    await DisplayAlert(AppResources.alert_error, AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);
                }
            }
            // Runs after the try and catch, so the overlay also clears after a failed save.
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Fetches saved feeding values from the server and copies them into the entry fields.
        /// </summary>
        private async void Get_FeedingData()
        {
            overlay.IsVisible = true;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    JObject json = new JObject();
                    // Same identifying fields as the save request, without the list.
                    json.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    json.Add("loginUUID", Settings.EmployeUUID);
                    json.Add("jwtToken", Settings.SessionId);
                    HttpResponseMessage res = await client.PostAsync(Constants.baseUrl + Constants.getClientdFeedingData, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
                    res.EnsureSuccessStatusCode();
                    Get_FeedingResponse resp = JsonConvert.DeserializeObject<Get_FeedingResponse>(await res.Content.ReadAsStringAsync());

                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response of WS", new Segment.Model.Properties().Add("ResponseCode", resp.responseCode).Add("Response Message", resp.responseMessage).Add("WebService", Constants.getClientdFeedingData));

                    // The fields are filled only on response code 102. Other codes are only
                    // tracked, and the fields stay as they were.
                    if (resp.responseCode.Equals("102"))
                    {
                        // Entries apply in list order, so a later entry of the same type
                        // overwrites an earlier one.
                        foreach (Add_FeedingTypeModel model in resp.list)
                        {
                            // Entries without a type are skipped. Types other than the four known
                            // strings match no field and are ignored, because Equals is a
                            // case-sensitive comparison.
                            if (!string.IsNullOrWhiteSpace(model.type))
                            {
                                // Blank values never clear a field. They only leave the current
                                // text in place.
                                if (!string.IsNullOrWhiteSpace(model.inputValue))
                                {
                                    if (model.type.Equals("Oral"))
                                    {
                                        oralIPText.Text = model.inputValue;
                                    }
                                    if (model.type.Equals("Tube_Formula"))
                                    {
                                        tubeFormulaIPText.Text = model.inputValue;
                                    }
                                    if (model.type.Equals("Tube_Water"))
                                    {
                                        tubeWaterIPText.Text = model.inputValue;
                                    }
                                    if (model.type.Equals("Parenteral"))
                                    {
                                        parenteralIPText.Text = model.inputValue;
                                    }
                                }
                                // Output is handled separately from input, so an entry can set
                                // just one side of its type.
                                if (!string.IsNullOrWhiteSpace(model.outputValue))
                                {
                                    if (model.type.Equals("Oral"))
                                    {
                                        oralOPText.Text = model.outputValue;
                                    }
                                    if (model.type.Equals("Tube_Formula"))
                                    {
                                        tubeFormulaOPText.Text = model.outputValue;
                                    }
                                    if (model.type.Equals("Tube_Water"))
                                    {
                                        tubeWaterOPText.Text = model.outputValue;
                                    }
                                    if (model.type.Equals("Parenteral"))
                                    {
                                        parenteralOPText.Text = model.outputValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "Feeding_Records"));
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Loads feeding values from the local rows stored by offline saves for this appointment,
        /// using the same field mapping as the server load.
        /// </summary>
        private async void Get_FeedingData_Offline()
        {
            overlay.IsVisible = true;
            try
            {
                // Every stored row for the appointment is returned, one per offline save.
                List<FeedingRecords_Table> feedingData = (await dbOffline.Get_Clients_FeedingRecords(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                if (feedingData != null && feedingData.Count > 0)
                {
                    // Rows apply in the order returned, and a later non-blank value overwrites an
                    // earlier one. For example, if row one has Oral input 100 and row two has Oral
                    // input 150 with a blank output, the field shows 150 and the output keeps row
                    // one's value.
                    foreach (FeedingRecords_Table data in feedingData)
                    {
                        string response = data.JsonString;
                        Add_FeedingDataModel feedingResp = JsonConvert.DeserializeObject<Add_FeedingDataModel>(response);
                        // Each row's JsonString is the serialized save request, so its list holds
                        // the same type entries the save built.
                        foreach (Add_FeedingTypeModel model in feedingResp.list)
                        {
                            if (!string.IsNullOrWhiteSpace(model.type))
                            {
                                if (!string.IsNullOrWhiteSpace(model.inputValue))
                                {
                                    if (model.type.Equals("Oral"))
                                    {
                                        oralIPText.Text = model.inputValue;
                                    }
                                    if (model.type.Equals("Tube_Formula"))
                                    {
                                        tubeFormulaIPText.Text = model.inputValue;
                                    }
                                    if (model.type.Equals("Tube_Water"))
                                    {
                                        tubeWaterIPText.Text = model.inputValue;
                                    }
                                    if (model.type.Equals("Parenteral"))
                                    {
                                        parenteralIPText.Text = model.inputValue;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(model.outputValue))
                                {
                                    if (model.type.Equals("Oral"))
                                    {
                                        oralOPText.Text = model.outputValue;
                                    }
                                    if (model.type.Equals("Tube_Formula"))
                                    {
                                        tubeFormulaOPText.Text = model.outputValue;
                                    }
                                    if (model.type.Equals("Tube_Water"))
                                    {
                                        tubeWaterOPText.Text = model.outputValue;
                                    }
                                    if (model.type.Equals("Parenteral"))
                                    {
                                        parenteralOPText.Text = model.outputValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace).Add("Exception Message ", ex.Message).Add("Exception Class ", "Feeding_Records"));
            }
            // Runs after the catch as well, so a failed read still clears the overlay.
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Body of the save request and content of each offline row. Newtonsoft writes the property
        /// names as they stand as the JSON keys.
        /// </summary>
        public class Add_FeedingDataModel
        {
            public string loginUUID
            {
                get; set;
            }
            public string appointmentId
            {
                get; set;
            }
            /// <summary>
            /// One entry per feeding type. The save only includes types with at least one non-blank
            /// value.
            /// </summary>
            public Add_FeedingTypeModel[] list
            {
                get; set;
            }
            public string jwtToken
            {
                get; set;
            }
        }

        /// <summary>
        /// One feeding type with its input and output text. It is used both for entries sent on
        /// save and for entries read back from the server or local rows.
        /// </summary>
        public class Add_FeedingTypeModel
        {
            public string type
            {
                get; set;
            }
            public string inputValue
            {
                get; set;
            }
            public string outputValue
            {
                get; set;
            }
        }
        /// <summary>
        /// Response of the load call. Only response code 102 leads to the list being read.
        /// </summary>
        public class Get_FeedingResponse
        {
            public string responseCode
            {
                get; set;
            }
            public string responseMessage
            {
                get; set;
            }
            /// <summary>
            /// Entries in the same form as the save request's list, so both load paths can share
            /// the field mapping.
            /// </summary>
            public Add_FeedingTypeModel[] list
            {
                get; set;
            }
        }
    }
}
