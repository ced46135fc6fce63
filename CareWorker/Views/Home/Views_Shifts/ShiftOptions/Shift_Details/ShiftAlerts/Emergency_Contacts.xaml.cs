/*
 * Shows the emergency contacts of the care client tied to one entry in
 * Shift_Summaries.shiftDetails_List. The entry's position is passed into the constructor. When the
 * device has internet access, getData posts the entry's uuid to the emergency-contacts endpoint
 * and reads a JSON reply. Otherwise it reads stored contacts from the local database by the
 * entry's appointmentId. Either way, each contact becomes a bordered Frame holding a grid of bold
 * caption and value rows, and the frames are added to the parent layout, which then sits in a
 * ScrollView. If there are no contacts, an alert is shown and the page pops itself; errors are
 * reported to Segment analytics.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.LocalDB.Tables;
using Xamarin.Essentials;
using Segment;
using Segment.Model;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.ShiftAlerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Emergency_Contacts : ContentPage
    {
        /// <summary>
        /// Position of the selected shift in Shift_Summaries.shiftDetails_List; getData reads that
        /// list entry, so the index must be valid when loading starts.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Local database handle used by the offline branch; it is only set by the indexed
        /// constructor.
        /// </summary>
        DBConnection dbOffline;
        ActivityIndicator indicator = new ActivityIndicator();

        /// <summary>
        /// Builds the XAML view only: no data is loaded, no analytics screen is sent, indexValue
        /// stays 0 and dbOffline stays null.
        /// </summary>
        public Emergency_Contacts()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Records the shift index, logs a screen view, binds the local database and starts loading
        /// the contacts.
        /// </summary>
        public Emergency_Contacts(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            try
            {
                // Sends a Segment screen event keyed by the employee UUID so visits to this screen
                // are recorded per caregiver.
                Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID, "Emergency Contacts Screen", new Segment.Model.Properties().Add("type", "Caregiver App"));
                // Must be set before getData runs, because the offline branch dereferences
                // dbOffline.
                dbOffline = DBConnection.DefaultManager;
                // getData is started without being awaited, so the constructor returns while
                // loading goes on. Errors raised after its first await are handled by getData's
                // own catch, not by the catch below.
                getData();
            }
            catch (Exception ex)
            {
                // Reports the stack trace, message and class name as an "Exception" event instead
                // of letting the constructor throw.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "Emergency_Contacts")
                    );
            }
        }
        //json class for api response
        public class JsonResponseEmergency
        {
            /// <summary>
            /// Compared against "102" in getData; any other value is treated as no contacts found.
            /// </summary>
            public string responseCode
            { get; set; }
            public string responseMessage
            { get; set; }

            /// <summary>
            /// One element per contact; getData builds one frame for each element, in the order
            /// given.
            /// </summary>
            public GetContacts[] list { get; set; }
        }
        /// <summary>
        /// Shape of one contact in the server reply. Newtonsoft maps the JSON keys onto these
        /// camel-case properties, and a key missing from the JSON leaves its property null.
        /// </summary>
        public class GetContacts
        {

            public string lastName
            { get; set; }

            public string firstName
            { get; set; }


            public string relationship
            { get; set; }


            public string address
            { get; set; }

            public string family
            { get; set; }



            public string country
            { get; set; }


            public string city
            { get; set; }


            public string state
            { get; set; }


            public string postalCode
            { get; set; }


            public string otherPhone
            { get; set; }


            public string email
            { get; set; }


            public string mobilePhone
            { get; set; }


            public string emergencyInstruction
            { get; set; }

            public string workPhone
            { get; set; }


            public string carePlanId
            { get; set; }
        }


        /// <summary>
        /// Loads the contacts and builds their cards. The source is chosen by
        /// Connectivity.NetworkAccess: Internet calls the server, and any other state reads the
        /// local database. Both branches fill each contact's grid in the same fixed field order and
        /// skip blank fields, so a contact with only a mobile phone gets a one-row card. Any
        /// exception, including a non-success HTTP status, ends in the outer catch, which hides the
        /// loading indicator and sends an analytics event.
        /// </summary>
        public async Task getData()
        {
            try
            {
                // Shows the loading indicator. Every exit path below hides it again.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;
                // Only full internet access counts as online; any other NetworkAccess value falls
                // through to the local database.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // The client is disposed when the request and the reply read are done.
                    using (var client = new HttpClient())
                    {
                        var content_type = "application/json";
                        JObject _jobject = new JObject();
                        // The request body is a one-key JSON object, e.g. {"careClientUUID":
                        // "<uuid of the selected shift entry>"}. The offline branch looks contacts
                        // up by appointmentId instead.
                        _jobject.Add("careClientUUID", Shift_Summaries.shiftDetails_List[indexValue].uuid);
                        // The URL is Constants.baseUrl followed by Constants.emergencyContacts,
                        // and the body is posted as UTF-8 application/json.
                        var _response_task = client.PostAsync(Constants.baseUrl + Constants.emergencyContacts, new StringContent(_jobject.ToString(), Encoding.UTF8, content_type));
                        var _response = await _response_task;
                        // Throws HttpRequestException on a non-2xx status, which skips the
                        // rendering and goes to the outer catch.
                        _response.EnsureSuccessStatusCode();
                        var content = await _response.Content.ReadAsStringAsync();

                        // If the body is not valid JSON for this shape, deserialization throws and
                        // the outer catch handles it.
                        var admin_contacts = JsonConvert.DeserializeObject<JsonResponseEmergency>(content);
                        var responsecode = admin_contacts.responseCode;
                        // Only "102" renders contacts; every other code shows the not-found alert
                        // and leaves the page.
                        if (admin_contacts.responseCode.Equals("102"))
                        {

                            // A null list with code "102" would throw here and end in the outer
                            // catch.
                            foreach (var emergency_deatls in admin_contacts.list)
                            {
                                // Row counter for the current contact's grid. It restarts at 0 for
                                // each contact and goes up only when a field is shown, so shown
                                // fields stack with no gaps. Example: lastName blank, firstName
                                // "Ann", relationship "Sister" puts firstName on row 0 and
                                // relationship on row 1.
                                var row = 0;
                                StackLayout stackLayout = new StackLayout();
                                Grid grid1 = new Grid();
                                // Each contact gets its own frame and grid, so the cards are
                                // independent; the border colour matches the navigation bar colour
                                // set in OnClick.
                                Frame frame = new Frame()
                                {

                                    HasShadow = false,
                                    BorderColor = Color.FromHex("#393f4d"),
                                    Margin = new Thickness(10)

                                };

                                // One star-width column is declared. Captions are placed in column
                                // 0 and values in column 1.
                                grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                                // IsNullOrWhiteSpace skips null, empty and whitespace-only values,
                                // so no row is added for them.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.lastName))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var lastnamelbl = new Label { Text = AppResources.lbl_LastName, FontSize = 20 };
                                    lastnamelbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(lastnamelbl, 0, row);

                                    // The variable is reused for the value label. The caption
                                    // label is already in the grid, so reassigning it does not
                                    // remove that label.
                                    lastnamelbl = new Label { Text = emergency_deatls.lastName, FontSize = 18 };
                                    grid1.Children.Add(lastnamelbl, 1, row);
                                    row++;
                                }
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.firstName))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var firstnamelbl = new Label { Text = AppResources.lbl_FirstName, FontSize = 20 };
                                    firstnamelbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(firstnamelbl, 0, row);

                                    firstnamelbl = new Label { Text = emergency_deatls.firstName, FontSize = 18 };
                                    grid1.Children.Add(firstnamelbl, 1, row);
                                    row++;
                                }

                                // Caption and value labels use separate variables here, but each
                                // is added at the same row index like the other fields.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.relationship))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var emaillbl = new Label { Text = AppResources.lbl_Relation, FontSize = 20 };
                                    emaillbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(emaillbl, 0, row);


                                    var phonelbl = new Label { Text = emergency_deatls.relationship, FontSize = 18 };
                                    grid1.Children.Add(phonelbl, 1, row);
                                    row++;
                                }

                                if (!string.IsNullOrWhiteSpace(emergency_deatls.family))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var namelbl = new Label { Text = AppResources.lbl_Family, FontSize = 20 };
                                    namelbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(namelbl, 0, row);

                                    namelbl = new Label { Text = emergency_deatls.family, FontSize = 18 };
                                    grid1.Children.Add(namelbl, 1, row);
                                    row++;
                                }

                                // The instruction value uses font size 20, the same as its
                                // caption, unlike most values, which use 18.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.emergencyInstruction))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var emergencyInstructionlbl = new Label { Text = AppResources.lbl_EmergInst, FontSize = 20 };
                                    emergencyInstructionlbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(emergencyInstructionlbl, 0, row);


                                    var emergencylbl = new Label { Text = emergency_deatls.emergencyInstruction, FontSize = 20 };
                                    grid1.Children.Add(emergencylbl, 1, row);
                                    row++;
                                }

                                // Phones are shown in the order mobile, other, work, and each is
                                // shown only if it is non-blank.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.mobilePhone))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var mobilelbl = new Label { Text = AppResources.lbl_MobilePhone, FontSize = 20 };
                                    mobilelbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(mobilelbl, 0, row);


                                    mobilelbl = new Label { Text = emergency_deatls.mobilePhone, FontSize = 18 };
                                    grid1.Children.Add(mobilelbl, 1, row);
                                    row++;
                                }

                                if (!string.IsNullOrWhiteSpace(emergency_deatls.otherPhone))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var phonelbl = new Label { Text = AppResources.lbl_OtherPhone, FontSize = 20 };
                                    phonelbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(phonelbl, 0, row);

                                    phonelbl = new Label { Text = emergency_deatls.otherPhone, FontSize = 18 };
                                    grid1.Children.Add(phonelbl, 1, row);
                                    row++;
                                }


                                if (!string.IsNullOrWhiteSpace(emergency_deatls.workPhone))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var workPhonelbl = new Label { Text = AppResources.lbl_WorkPhone, FontSize = 20 };
                                    workPhonelbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(workPhonelbl, 0, row);

                                    workPhonelbl = new Label { Text = emergency_deatls.workPhone, FontSize = 18 };
                                    grid1.Children.Add(workPhonelbl, 1, row);
                                    row++;
                                }
                                // The email value also uses font size 20.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.email))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    var emaillbl = new Label { Text = AppResources.lbl_Email, FontSize = 20 };
                                    emaillbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(emaillbl, 0, row);


                                    emaillbl = new Label { Text = emergency_deatls.email, FontSize = 20 };
                                    grid1.Children.Add(emaillbl, 1, row);
                                    row++;
                                }
                                // From address onward the row definition is added after the two
                                // labels instead of before. Each shown field still adds one
                                // Auto-height row and moves the counter by one.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.address))
                                {
                                    var emaillbl = new Label { Text = AppResources.lbl_Address, FontSize = 20 };
                                    emaillbl.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(emaillbl, 0, row);


                                    emaillbl = new Label { Text = emergency_deatls.address, FontSize = 18 };
                                    grid1.Children.Add(emaillbl, 1, row);
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    row++;
                                }
                                // City, state, country and postal code captions use font size 18,
                                // not 20.
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.city))
                                {
                                    var city = new Label { Text = AppResources.lbl_City, FontSize = 18 };
                                    city.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(city, 0, row);


                                    city = new Label { Text = emergency_deatls.city, FontSize = 18 };
                                    grid1.Children.Add(city, 1, row);
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    row++;
                                }
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.state))
                                {
                                    var state = new Label { Text = AppResources.lbl_State, FontSize = 18 };
                                    state.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(state, 0, row);

                                    state = new Label { Text = emergency_deatls.state, FontSize = 18 };
                                    grid1.Children.Add(state, 1, row);
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    row++;
                                }
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.country))
                                {
                                    var country = new Label { Text = AppResources.lbl_Country, FontSize = 18 };
                                    country.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(country, 0, row);

                                    country = new Label { Text = emergency_deatls.country, FontSize = 18 };
                                    grid1.Children.Add(country, 1, row);
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    row++;
                                }
                                if (!string.IsNullOrWhiteSpace(emergency_deatls.postalCode))
                                {
                                    var postalCode = new Label { Text = AppResources.lbl_ZipC, FontSize = 18 };
                                    postalCode.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(postalCode, 0, row);

                                    postalCode = new Label { Text = emergency_deatls.postalCode, FontSize = 18 };
                                    grid1.Children.Add(postalCode, 1, row);
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    row++;
                                }

                                // The finished grid becomes the frame's content, and the frame is
                                // added to the parent layout after any frames added earlier in
                                // this loop.
                                frame.Content = grid1;
                                parent.Children.Add(frame);
                            }

                            // Replaces the page content with a ScrollView around parent, so a long
                            // list of contact cards can be scrolled.
                            Content = new ScrollView { Content = parent };
                        }
                        else
                        {
                            // The user must dismiss the alert before the page pops back to the
                            // previous screen.
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_emergencycontacts_notFound, AppResources.alert_ok);
                            await Navigation.PopAsync();
                        }
                        // Hides the indicator on both server outcomes, success and not found.
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;
                    }
                }
                else
                {
                    // Offline lookup is keyed by the selected shift's appointmentId and returns
                    // stored contact rows whose fields use PascalCase names.
                    var emergency_contacts = await dbOffline.GetEmergencyContactsOffline(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    // An empty result goes to the not-found alert, as a non-"102" reply does
                    // online.
                    if (emergency_contacts.Count > 0)
                    {
                        // Builds the same card layout as the online branch, field for field and in
                        // the same order, from the stored values.
                        foreach (var emergency_deatls in emergency_contacts)
                        {
                            var row = 0;
                            StackLayout stackLayout = new StackLayout();
                            Grid grid1 = new Grid();
                            Frame frame = new Frame()
                            {

                                HasShadow = false,
                                BorderColor = Color.FromHex("#393f4d"),
                                Margin = new Thickness(10)

                            };

                            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            // Same blank-field rule as online: a field is shown only if it is
                            // non-blank, and the row counter moves only then.
                            if (!string.IsNullOrWhiteSpace(emergency_deatls.LastName))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var lastnamelbl = new Label { Text = AppResources.lbl_LastName, FontSize = 20 };
                                lastnamelbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(lastnamelbl, 0, row);


                                lastnamelbl = new Label { Text = emergency_deatls.LastName, FontSize = 18 };
                                grid1.Children.Add(lastnamelbl, 1, row);
                                row++;
                            }
                            if (!string.IsNullOrWhiteSpace(emergency_deatls.FirstName))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var firstnamelbl = new Label { Text = AppResources.lbl_FirstName, FontSize = 20 };
                                firstnamelbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(firstnamelbl, 0, row);


                                firstnamelbl = new Label { Text = emergency_deatls.FirstName, FontSize = 18 };
                                grid1.Children.Add(firstnamelbl, 1, row);
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.Relationship))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var emaillbl = new Label { Text = AppResources.lbl_Relation, FontSize = 20 };
                                emaillbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(emaillbl, 0, row);


                                var phonelbl = new Label { Text = emergency_deatls.Relationship, FontSize = 18 };
                                grid1.Children.Add(phonelbl, 1, row);
                                row++;
                            }


                            if (!string.IsNullOrWhiteSpace(emergency_deatls.Family))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var namelbl = new Label { Text = AppResources.lbl_Family, FontSize = 20 };
                                namelbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(namelbl, 0, row);


                                namelbl = new Label { Text = emergency_deatls.Family, FontSize = 18 };
                                grid1.Children.Add(namelbl, 1, row);
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.EmergencyInstruction))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var emergencyInstructionlbl = new Label { Text = AppResources.lbl_EmergInst, FontSize = 20 };
                                emergencyInstructionlbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(emergencyInstructionlbl, 0, row);


                                var emergencylbl = new Label { Text = emergency_deatls.EmergencyInstruction, FontSize = 20 };
                                grid1.Children.Add(emergencylbl, 1, row);
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.MobilePhone))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var mobilelbl = new Label { Text = AppResources.lbl_MobilePhone, FontSize = 20 };
                                mobilelbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(mobilelbl, 0, row);


                                mobilelbl = new Label { Text = emergency_deatls.MobilePhone, FontSize = 18 };
                                grid1.Children.Add(mobilelbl, 1, row);
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.OtherPhone))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var phonelbl = new Label { Text = AppResources.lbl_OtherPhone, FontSize = 20 };
                                phonelbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(phonelbl, 0, row);

                                phonelbl = new Label { Text = emergency_deatls.OtherPhone, FontSize = 18 };
                                grid1.Children.Add(phonelbl, 1, row);
                                row++;
                            }


                            if (!string.IsNullOrWhiteSpace(emergency_deatls.WorkPhone))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var workPhonelbl = new Label { Text = AppResources.lbl_WorkPhone, FontSize = 20 };
                                workPhonelbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(workPhonelbl, 0, row);

                                workPhonelbl = new Label { Text = emergency_deatls.WorkPhone, FontSize = 18 };
                                grid1.Children.Add(workPhonelbl, 1, row);
                                row++;
                            }


                            if (!string.IsNullOrWhiteSpace(emergency_deatls.Email))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                var emaillbl = new Label { Text = AppResources.lbl_Email, FontSize = 20 };
                                emaillbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(emaillbl, 0, row);


                                emaillbl = new Label { Text = emergency_deatls.Email, FontSize = 20 };
                                grid1.Children.Add(emaillbl, 1, row);
                                row++;
                            }

                            // As online, address and the location fields below add their row
                            // definition after placing the labels.
                            if (!string.IsNullOrWhiteSpace(emergency_deatls.Address))
                            {
                                var emaillbl = new Label { Text = AppResources.lbl_Address, FontSize = 20 };
                                emaillbl.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(emaillbl, 0, row);


                                emaillbl = new Label { Text = emergency_deatls.Address, FontSize = 18 };
                                grid1.Children.Add(emaillbl, 1, row);
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.City))
                            {
                                var city = new Label { Text = AppResources.lbl_City, FontSize = 18 };
                                city.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(city, 0, row);

                                city = new Label { Text = emergency_deatls.City, FontSize = 18 };
                                grid1.Children.Add(city, 1, row);
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.State))
                            {
                                var state = new Label { Text = AppResources.lbl_State, FontSize = 18 };
                                state.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(state, 0, row);

                                state = new Label { Text = emergency_deatls.State, FontSize = 18 };
                                grid1.Children.Add(state, 1, row);
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.Country))
                            {
                                var country = new Label { Text = AppResources.lbl_Country, FontSize = 18 };
                                country.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(country, 0, row);

                                country = new Label { Text = emergency_deatls.Country, FontSize = 18 };
                                grid1.Children.Add(country, 1, row);
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                row++;
                            }

                            if (!string.IsNullOrWhiteSpace(emergency_deatls.PostalCode))
                            {
                                var postalCode = new Label { Text = AppResources.lbl_ZipC, FontSize = 18 };
                                postalCode.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(postalCode, 0, row);

                                postalCode = new Label { Text = emergency_deatls.PostalCode, FontSize = 18 };
                                grid1.Children.Add(postalCode, 1, row);
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                row++;
                            }

                            // Each finished card is added to parent in the order the local query
                            // returned the rows.
                            frame.Content = grid1;
                            parent.Children.Add(frame);
                        }

                        Content = new ScrollView { Content = parent };
                    }
                    else
                    {

                        // This try only covers scheduling the delegate; an exception thrown inside
                        // the alert or the pop is not caught here.
                        try
                        {
                            // Runs the alert and the pop on the UI thread, so the pop happens only
                            // after the user closes the alert.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_emergencycontacts_notFound, AppResources.alert_ok);
                                await Navigation.PopAsync();
                            });
                        }
                        catch (Exception)
                        {
                            // If scheduling the alert fails, the page still leaves by popping
                            // without showing any message.
                            Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
                        }
                    }
                }
                // Hides the indicator after either branch.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
            }
            catch (Exception ex)
            {
                // Hides the indicator before reporting, so a failure does not leave the spinner
                // running.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                        .Add("Exception ", ex.StackTrace)
                        .Add("Exception Message ", ex.Message)
                        .Add("Exception Class ", "Emergency_Contacts")
                        );
            }
        }

        /// <summary>
        /// Event handler that opens the notification form on top of this page.
        /// </summary>
        void OnCancel(object sender, EventArgs e)
        {
            try
            {
                // The push is not awaited, so only exceptions thrown before the navigation task is
                // returned reach the catch.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                        .Add("Exception ", ex.StackTrace)
                        .Add("Exception Message ", ex.Message)
                        .Add("Exception Class ", "Emergency_Contacts")
                        );
            }

        }
        /// <summary>
        /// Event handler that returns to the home screen by replacing the app's root page rather
        /// than popping.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Setting MainPage to a new NavigationPage drops the whole current navigation
                // stack, so back navigation cannot return to this page. The bar colour #393f4d is
                // the same as the contact frame borders.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                        .Add("Exception ", ex.StackTrace)
                        .Add("Exception Message ", ex.Message)
                        .Add("Exception Class ", "Emergency_Contacts")
                        );
            }

        }
    }
}
