/*
 * Shows the physician contacts for one shift, picked by its position in
 * Shift_Summaries.shiftDetails_List. With internet access it posts the shift's uuid as JSON to the
 * medical-contacts endpoint, reads the reply into JsonResponseMedical, and for response code "102"
 * turns each physician into a bordered card of label/value rows. Without internet it reads cached
 * Alerts_MedicalContacts rows for the shift's appointmentId from the local database and builds the
 * same cards. When nothing is found, either path shows an alert and pops the page. Exceptions are
 * sent to Segment as "Exception" events instead of being shown, and the two handlers leave the
 * page for a notification form or a fresh home page.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using CareWorker.Data;
using CareWorker.LocalDB.Tables;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using CareWorker.LocalDB;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.ShiftAlerts
{
    public partial class Medical_Contacts : ContentPage
    {
        /// <summary>
        /// Position of the shift in Shift_Summaries.shiftDetails_List; both the online uuid and the
        /// offline appointmentId are read through it, so it must be a valid index into that list.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Local database handle, assigned only by the indexed constructor; the parameterless
        /// constructor leaves it null.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// Builds the XAML layout only: no analytics call, no database handle and no data load.
        /// </summary>
        public Medical_Contacts()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Records the screen view, then starts loading; getData is not awaited, so the constructor
        /// returns while the request or database read is still running.
        /// </summary>
        public Medical_Contacts(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            try
            {
                // Screen event keyed by the employee id from Settings, tagged with type
                // "Caregiver".
                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Medical Contacts Screen", new Segment.Model.Properties() { { "type", "Caregiver" } });
                dbOffline = DBConnection.DefaultManager;
                // Only exceptions thrown before getData's first await could reach the catch below;
                // errors inside getData's own try block are logged there instead.
                getData();
            }
            catch (Exception NavEx)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                            {
                                { "Exception ", NavEx.StackTrace },
                                { "Exception Message ", NavEx.Message },
                                { "Exception Class ", "Medical_Contacts" },
                            });
            }
        }

        /// <summary>
        /// Fills the page with physician cards from the server or the local cache; the two branches
        /// build identical cards and differ only in the source type and its property casing.
        /// </summary>
        public async Task getData()
        {
            try
            {
                // Loading indicator is shown before any work and hidden at the end of the method
                // on every path.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;
                // Only the Internet state takes the server path; any other NetworkAccess value
                // falls back to the offline cache.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // A new HttpClient is created for this call and disposed when the using block
                    // ends.
                    using (var client = new HttpClient())
                    {
                        var json = "application/json";
                        JObject body = new JObject();
                        // An indexValue outside the list throws here; the outer catch logs it and
                        // the page stays empty.
                        body.Add("uuid", Shift_Summaries.shiftDetails_List[indexValue].uuid);
                        // Request URL is the base URL from Constants with the medical-contacts
                        // path appended.
                        var response = await client.PostAsync(Constants.baseUrl + Constants.medicalContacts, new StringContent(body.ToString(), Encoding.UTF8, json));
                        // A non-success HTTP status throws, skipping the card building; the
                        // exception is logged and the indicator hidden at the end.
                        response.EnsureSuccessStatusCode();
                        var result = await response.Content.ReadAsStringAsync();
                        JsonResponseMedical responseCaregiver = JsonConvert.DeserializeObject<JsonResponseMedical>(result);
                        // "102" is the only code treated as having contacts; any other code shows
                        // the not-found alert and closes the page.
                        if (responseCaregiver.responseCode.Equals("102"))
                        {
                            // One Frame card per physician, appended to parent in the order the
                            // server returns them; a null list with code 102 throws in this loop
                            // and is logged by the outer catch.
                            foreach (GetPhysicians getPhysicians in responseCaregiver.list)
                            {
                                // Next free grid row; it advances only when a field is actually
                                // shown, so rows stay packed with no gaps.
                                int count = 0;
                                StackLayout layout = new StackLayout();
                                Grid grid1 = new Grid();
                                Frame frame = new Frame();
                                frame.HasShadow = false;
                                frame.BorderColor = Color.FromHex("#393f4d");
                                frame.Margin = 10;
                                // Labels go in column 0 and values in column 1 of each row.
                                grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                                // Each field gets a row only when it is not null, empty or
                                // whitespace; e.g. with a name and city but a blank phone, the
                                // name lands in row 0 and the city in row 1.
                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianName))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_Physician_Name, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianName, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                }
                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianOfficePhone))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_Phone, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianOfficePhone, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                }
                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianFax))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_Fax, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianFax, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                }
                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianAddressLine1))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_Address, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianAddressLine1, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                    if (!String.IsNullOrWhiteSpace(getPhysicians.physicianAddressLine2))
                                    {
                                        // E.g. "12 Main St" and "Suite 4" display as "12 Main St,
                                        // Suite 4".
                                        label2.Text = label2.Text + ", " + getPhysicians.physicianAddressLine2;
                                    }
                                }
                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianCity))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_City, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianCity, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                }
                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianState))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_State, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianState, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                }

                                if (!String.IsNullOrWhiteSpace(getPhysicians.physicianCountry))
                                {
                                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    Label label1 = new Label() { Text = AppResources.lbl_Country, FontSize = 20 };
                                    label1.FontAttributes = FontAttributes.Bold;
                                    grid1.Children.Add(label1, 0, count);

                                    Label label2 = new Label() { Text = getPhysicians.physicianCountry, FontSize = 18 };
                                    grid1.Children.Add(label2, 1, count);
                                    count++;
                                }
                                // A physician with every field blank still adds an empty bordered
                                // frame.
                                frame.Content = grid1;
                                parent.Children.Add(frame);
                            }
                            // Page content is replaced by a scroll view around parent, so long
                            // lists of cards can scroll.
                            Content = new ScrollView { Content = parent };
                        }
                        else
                        {
                            // The alert is awaited, so the page pops only after the user dismisses
                            // it.
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_emergencycontacts_notFound, AppResources.alert_ok);
                            await Navigation.PopAsync();
                        }
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;
                    }
                }
                else
                {
                    // Offline rows are looked up by the shift's appointmentId, whereas the online
                    // request sends its uuid.
                    ObservableCollection<Alerts_MedicalContacts> collection = await dbOffline.GetMedicalContactsOffline(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    // An empty cache result is handled the same way as a non-102 server reply.
                    if (collection.Count > 0)
                    {
                        // Builds the same cards as the online loop, reading the cached table's
                        // properties.
                        foreach (Alerts_MedicalContacts physician in collection)
                        {
                            // Row counter, reset to 0 for each card, as in the online loop.
                            int count = 0;
                            StackLayout layout = new StackLayout();
                            Grid grid1 = new Grid();
                            Frame frame = new Frame();
                            frame.HasShadow = false;
                            frame.BorderColor = Color.FromHex("#393f4d");
                            frame.Margin = 10;
                            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            // Same skip rule as the online branch: blank fields get no row and do
                            // not advance count.
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianName))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_Physician_Name, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianName, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                            }
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianOfficePhone))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_Phone, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianOfficePhone, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                            }
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianFax))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_Fax, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianFax, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                            }
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianAddressLine1))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_Address, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianAddressLine1, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                                if (!String.IsNullOrWhiteSpace(physician.PhysicianAddressLine2))
                                {
                                    label2.Text = label2.Text + ", " + physician.PhysicianAddressLine2;
                                }
                            }
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianCity))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_City, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianCity, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                            }
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianState))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_State, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianState, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                            }
                            if (!String.IsNullOrWhiteSpace(physician.PhysicianCountry))
                            {
                                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                Label label1 = new Label() { Text = AppResources.lbl_Country, FontSize = 20 };
                                label1.FontAttributes = FontAttributes.Bold;
                                grid1.Children.Add(label1, 0, count);

                                Label label2 = new Label() { Text = physician.PhysicianCountry, FontSize = 18 };
                                grid1.Children.Add(label2, 1, count);
                                count++;
                            }
                            frame.Content = grid1;
                            parent.Children.Add(frame);
                        }
                        // Swaps the page content for a scroll view over the filled parent,
                        // matching the online branch.
                        Content = new ScrollView { Content = parent };
                    }
                    else
                    {
                        try
                        {
                            // Alert and navigation are queued onto the main thread, so they run
                            // after this call returns.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_emergencycontacts_notFound, AppResources.alert_ok);
                                await Navigation.PopAsync();
                            });
                        }
                        catch(Exception ex)
                        {
                            // If queuing the alert throws, the page is still closed, without the
                            // message.
                            Device.BeginInvokeOnMainThread(async () =>
                            {                                
                                await Navigation.PopAsync();
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the stack trace, message and this class name under the employee id; the
                // user sees no error.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                            {
                                { "Exception ", ex.StackTrace },
                                { "Exception Message ", ex.Message },
                                { "Exception Class ", "Medical_Contacts" },
                            });
            }
            // Runs after either branch and after a caught exception, so the indicator does not
            // stay visible once loading ends or fails.
            indicatorLayout.IsVisible = false;
            actIndicator2.IsVisible = false;
            actIndicator2.IsRunning = false;
        }
        /// <summary>
        /// Opens Notification_Form on top of the navigation stack.
        /// </summary>
        void OnCancel(object sender, EventArgs e)
        {
            try
            {
                // PushAsync is not awaited, so only exceptions thrown before it returns its task
                // reach this catch.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception NavEx)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                            {
                                { "Exception ", NavEx.StackTrace },
                                { "Exception Message ", NavEx.Message },
                                { "Exception Class ", "Medical_Contacts" },
                            });
            }
        }
        /// <summary>
        /// Returns to the home screen by replacing the application's whole MainPage rather than
        /// pushing a page.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // The new NavigationPage discards the current navigation stack; its bar color is
                // the same hex used for the card borders.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception NavEx)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                            {
                                { "Exception ", NavEx.StackTrace },
                                { "Exception Message ", NavEx.Message },
                                { "Exception Class ", "Medical_Contacts" },
                            });
            }
        }
        #region Class For Json Response
        /// <summary>
        /// Shape of the server reply that Newtonsoft.Json fills from the response text; only
        /// responseCode and list are read by getData.
        /// </summary>
        public class JsonResponseMedical
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            /// <summary>
            /// Physician entries; getData iterates this array only when responseCode is "102".
            /// </summary>
            public GetPhysicians[] list { get; set; }

        }
        /// <summary>
        /// One physician entry from the server; getData shows each string field as a row only when
        /// it is not null or whitespace.
        /// </summary>
        public class GetPhysicians
        {
            public string physicianAddressLine1 { set; get; }
            public string physicianAddressLine2 { set; get; }
            public string physicianCity { set; get; }
            public string physicianCountry { set; get; }
            public string physicianFax { set; get; }
            public string physicianName { set; get; }
            public string physicianOfficePhone { set; get; }
            public string physicianState { set; get; }
            public string physicianZipCode { set; get; }
        }
        #endregion
    }
}
