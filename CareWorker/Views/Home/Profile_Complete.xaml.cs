/*
 * Drives the profile-completion screen that a caregiver sees before reaching the shift summaries:
 * it collects the caregiver's name, email and optional photo, or else details of an agency to
 * invite. Each time the page appears, it starts a version check, identifies the user to analytics
 * and, when an email is stored, asks the server whether that email is verified and whether an
 * agency is linked. That answer either replaces Application.Current.MainPage with another root
 * page or chooses which form is visible: cg_info for caregiver details or agency_info for the
 * agency invite. BtnSubmit_Clicked posts whichever form is visible, and the upload handlers put a
 * picked image into blob storage and keep its URL in img_url for the next caregiver submit.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Segment;
using Segment.Model;
using Xamarin.Essentials;
using CareWorker.Models.ResponseJSON;

namespace CareWorker.Views.Home 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile_Complete : ContentPage
    {
        /// <summary>
        /// URL of the last image uploaded by sr. It stays empty until an upload succeeds, and a
        /// failed upload keeps the earlier value. BtnSubmit_Clicked sends it as img_url and stores
        /// it in Settings.ProfileImage when the server accepts.
        /// </summary>
        string img_url = "";

        public Profile_Complete()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Runs on every appearance, including a return from a pushed page such as the contacts
        /// page. The loading overlay stays up until CheckEmailStatus settles the screen, and with
        /// no stored email the caregiver form is left as the XAML defines it.
        /// </summary>
        protected async override void OnAppearing()
        {
            // Not awaited, so the version request runs alongside the email check, and its update
            // prompt can pop up over the loading overlay.
            CallUpdateVersion();

            var appInfo = DependencyService.Get<IAppVersionProvider>();
            string appVersion = appInfo.AppVersion;

            // Re-identifies the user on every appearance, sending the stored profile fields and
            // the installed app version, with device and app details as context.
            Analytics.Client.Identify(Settings.EmployeUUID, new Traits() { { "name", Settings.Name }, { "email", Settings.Email }, { "mobile phone", Settings.MobilePhone }, { "App Version", appVersion } }, new Options().SetContext(new Context() { { "device", new Dict() { { "manufacturer", DeviceInfo.Manufacturer }, { "model", DeviceInfo.Model }, { "type", DeviceInfo.Platform }, { "token", Settings.DeviceToken }, { "devicetype", DeviceInfo.DeviceType } } }, { "app", new Dict() { { "name", DeviceInfo.Name }, { "version", DeviceInfo.Version }, { "build", DeviceInfo.VersionString }, { "namespace", "com.garsania.careworker" } } } }));

            loading.IsVisible = true;
            if (!String.IsNullOrWhiteSpace(Settings.Email))
            {
                await CheckEmailStatus();
            }
            else
            {
                loading.IsVisible = false;
            }

            // contactNumber is static and is read only here, so a value placed in it fills the
            // agency contact entry once and is then cleared. A later appearance therefore won't
            // overwrite anything the user typed.
            if (!String.IsNullOrWhiteSpace(contactNumber))
            {
                entry_agency_contact.Text = contactNumber;
                contactNumber = "";
            }
        }

        /// <summary>
        /// Asks the server for the latest published version for this platform and compares it with
        /// the installed version. On a mismatch, the user is offered a link to update. Every
        /// failure, including non-2xx status codes, a null dataList and deserialisation errors, is
        /// only tracked and never shown to the user.
        /// </summary>
        public async Task CallUpdateVersion()
        {
            try
            {

                using (var cl = new HttpClient())
                {
                    var ctype = "application/json";

                    // The endpoint takes no parameters, so an empty JSON object is posted.
                    var json = new JObject();

                    var url = Constants.getAndroidAppVersion;
                    // Android is the default. Only a runtime platform string of exactly "iOS"
                    // picks the iOS endpoint.
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        url = Constants.getiOSAppVersion;
                    }
                    var httpResponse = await cl.PostAsync(Constants.baseUrl + url, new StringContent(json.ToString(), Encoding.UTF8, ctype));
                    // Throws on any non-2xx status, which sends control to the catch below and
                    // skips the comparison.
                    httpResponse.EnsureSuccessStatusCode();
                    var response = JsonConvert.DeserializeObject<JsonResponse_AppVersion>(await httpResponse.Content.ReadAsStringAsync());
                    var validation = response.ResponseCode;
                    Analytics.Client.Track(Settings.EmployeUUID, "Response", new Properties() { { "User Email ", CareWorker.Utils.Settings.Email }, { "Response WS ", url }, { "Response Code ", response.ResponseCode }, { "Response Message ", response.ResponseMessage } });

                    // "102" is the success code this class checks for on every endpoint. Any other
                    // code ends the check silently after tracking the response.
                    if (validation.Equals("102"))
                    {
                        string version = "";
                        string appUrl = "";
                        // Each pass overwrites the previous one, so the last entry in dataList
                        // wins. An empty list leaves version as "", which differs from a non-empty
                        // installed version, so the prompt then shows with an empty URL.
                        foreach (var role in response.dataList)
                        {
                            version = role.version;
                            appUrl = role.appUrl;
                        }
                        var check = DependencyService.Get<IAppVersionProvider>();

                        string appVersion = check.AppVersion;
                        var build = check.BuildNumber;

                        // This is an exact string comparison, so "1.2" against "1.2.0" counts as
                        // different and triggers the prompt.
                        if (check.AppVersion.Equals(version))
                        {
                            return;
                        }
                        else
                        {
                            if (await DisplayAlert("Alert", "New version is available.", "Update", "Cancel"))
                            {
                                // Not awaited. The tracking call runs as soon as the browser
                                // launch is requested.
                                Xamarin.Essentials.Browser.OpenAsync(appUrl);
                                Analytics.Client.Track(Settings.EmployeUUID, "Click on Update Version", new Properties() { { "User Email", CareWorker.Utils.Settings.Email } });
                            }

                        }
                    }
                }


            }

            catch (Exception ex)
            {
                // The class label sent here is the literal text "Profile_Summary", not this page's
                // name, so filter on that label when searching analytics.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    {{"Exception ", ex.StackTrace},
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "Profile_Summary"}});
            }
        }


        /// <summary>
        /// One-shot hand-off into the agency contact entry. It is static, so it is shared by every
        /// instance of this page, and OnAppearing consumes it.
        /// </summary>
        public static string contactNumber="";
        /// <summary>
        /// Decides where the user goes next from two server calls: the email verification check
        /// and, except when the check returns "104", the agency list. A linked agency swaps
        /// MainPage to Shift_Summaries. When no agency is linked but one was entered earlier, it
        /// swaps to Caregiver_Profile. Otherwise the page stays and shows one of its two forms.
        /// Settings.isEmailVerified and Settings.isAgencyConnected are written here and read again
        /// by the block after the try.
        /// </summary>
        async Task CheckEmailStatus()
        {
            try
            {
                using (var cl = new HttpClient())
                {
                    var json = new JObject();
                    json.Add("email", Settings.Email);
                    json.Add("mobilePhone", Settings.MobilePhone);
                    json.Add("jwtToken", Settings.SessionId);
                    // Sends the stored email, phone and session token. Any failure in this request
                    // goes to the outer catch, which falls back to the caregiver form.
                    var httpResponse = await cl.PostAsync(Constants.baseUrl + Constants.checkEmailVerify, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
                    httpResponse.EnsureSuccessStatusCode();
                    var response = JsonConvert.DeserializeObject<HomePage.JsonAddEmailAddress_Res>(await httpResponse.Content.ReadAsStringAsync());
                    var validation = response.responseCode;

                    // "102" means verified. "104" means not yet verified, and any other code takes
                    // the else branch, which still looks up agencies but leaves isEmailVerified
                    // unchanged.
                    if (validation.Equals("102"))
                    {
                        Settings.isEmailVerified = true;
                        try
                        {
                            using (var cl2 = new HttpClient())
                            {
                                var ctype = "application/json";

                                var json_i = new JObject();
                                json_i.Add("jwtToken", Settings.SessionId);
                                json_i.Add("email", Settings.Email);

                                // The same agency lookup is repeated in the else branch further
                                // down, so a change to the request or the response handling has to
                                // be made in both places.
                                var httpResponse_i = await cl2.PostAsync(Constants.baseUrl + Constants.getCallAgencyList, new StringContent(json_i.ToString(), Encoding.UTF8, ctype));
                                httpResponse_i.EnsureSuccessStatusCode();
                                var response_i = await httpResponse_i.Content.ReadAsStringAsync();
                                JsonResponseAgencyData agencyResponse = JsonConvert.DeserializeObject<JsonResponseAgencyData>(response_i);

                                // A "102" with at least one agency counts as linked. A "102" with
                                // an empty list and a non-"102" code both count as not linked.
                                if (agencyResponse.ResponseCode == "102")
                                {
                                    // If list is null, this throws. The catch below only hides
                                    // the overlay and returns.
                                    if (agencyResponse.list.Length > 0)
                                    {
                                        Settings.isAgencyConnected = true;

                                        var appInfo = DependencyService.Get<IAppVersionProvider>();
                                        string appVersion = appInfo.AppVersion;

                                        Analytics.Client.Identify(Settings.EmployeUUID, new Traits() { { "name", Settings.Name }, { "email", Settings.Email }, { "mobile phone", Settings.MobilePhone }, { "App Version", appVersion } }, new Options().SetContext(new Context() { { "device", new Dict() { { "manufacturer", DeviceInfo.Manufacturer }, { "model", DeviceInfo.Model }, { "type", DeviceInfo.Platform }, { "token", Settings.DeviceToken }, { "devicetype", DeviceInfo.DeviceType } } }, { "app", new Dict() { { "name", DeviceInfo.Name }, { "version", DeviceInfo.Version }, { "build", DeviceInfo.VersionString }, { "namespace", "com.garsania.careworker" } } } }));
                                        
                                        // Set before the page swap so that HomePage treats the
                                        // user as no longer first-time.
                                        HomePage.firstTime = false;
                                        // Shift_Summaries gets today's date as a string in
                                        // month-day-year form with two-digit month and day, joined
                                        // by hyphens, for example "01-02-2030" for 2 January 2030.
                                        // The true argument is passed through unchanged.
                                        Application.Current.MainPage = new NavigationPage(new Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"), true))
                                        { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White }; // we are setting NavigationPage as Application.MainPage
                                        return;
                                    }
                                    else if (Settings.hasEnteredAgency)
                                    {
                                        // The agency was already invited, so the user goes to
                                        // Caregiver_Profile. The alert is raised after the swap,
                                        // which means this page displays it while it is no longer
                                        // the root.
                                        Application.Current.MainPage = new NavigationPage(new Caregiver_Profile(false))
                                        { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noAgencyConnect, CareWorker.Resources.AppResources.alert_ok);
                                        return;
                                    }

                                }
                                else if (Settings.hasEnteredAgency)
                                {
                                    Application.Current.MainPage = new NavigationPage(new Caregiver_Profile(false))
                                    { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noAgencyConnect, CareWorker.Resources.AppResources.alert_ok);
                                    return;
                                }

                                // MainPage was not swapped above, so no agency is linked; the
                                // block after the try shows the agency form.
                                Settings.isAgencyConnected = false;
                                cg_info.IsVisible = true;
                                agency_info.IsVisible = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Returning here skips the block after the outer try, so a failed
                            // agency lookup leaves the caregiver form as it was.
                            loading.IsVisible = false;
                            return;
                        }
                        // Reached only when no page swap happened. The block after the try then
                        // picks the final form.
                        loading.IsVisible = false;
                    }
                    else if (validation.Equals("104"))
                    {

                        // An unverified email keeps the user on the caregiver form so that they
                        // can correct the address. The block after the try does nothing more,
                        // because isEmailVerified is now false.
                        Settings.isEmailVerified = false;
                        loading.IsVisible = false;
                        cg_info.IsVisible = true;
                        agency_info.IsVisible = false;
                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noEmailVerified, CareWorker.Resources.AppResources.alert_ok);
                    }
                    else
                    {
                        // This branch handles every response code other than "102" and "104".
                        // Unlike the verified branch, it settles the screen itself and then
                        // returns.
                        try
                        {
                            using (var cl2 = new HttpClient())
                            {
                                var ctype = "application/json";

                                var json_i = new JObject();
                                json_i.Add("jwtToken", Settings.SessionId);
                                json_i.Add("email", Settings.Email);

                                var httpResponse_i = await cl2.PostAsync(Constants.baseUrl + Constants.getCallAgencyList, new StringContent(json_i.ToString(), Encoding.UTF8, ctype));
                                httpResponse_i.EnsureSuccessStatusCode();
                                var response_i = await httpResponse_i.Content.ReadAsStringAsync();
                                JsonResponseAgencyData agencyResponse = JsonConvert.DeserializeObject<JsonResponseAgencyData>(response_i);

                                if (agencyResponse.ResponseCode == "102")
                                {
                                    if (agencyResponse.list.Length > 0)
                                    {
                                        Settings.isAgencyConnected = true;

                                        var appInfo = DependencyService.Get<IAppVersionProvider>();
                                        string appVersion = appInfo.AppVersion;

                                        Analytics.Client.Identify(Settings.EmployeUUID, new Traits() { { "name", Settings.Name }, { "email", Settings.Email }, { "mobile phone", Settings.MobilePhone }, { "App Version", appVersion } }, new Options().SetContext(new Context() { { "device", new Dict() { { "manufacturer", DeviceInfo.Manufacturer }, { "model", DeviceInfo.Model }, { "type", DeviceInfo.Platform }, { "token", Settings.DeviceToken }, { "devicetype", DeviceInfo.DeviceType } } }, { "app", new Dict() { { "name", DeviceInfo.Name }, { "version", DeviceInfo.Version }, { "build", DeviceInfo.VersionString }, { "namespace", "com.garsania.careworker" } } } }));


                                        HomePage.firstTime = false;
                                        //The root page of your application
                                        Application.Current.MainPage = new NavigationPage(new Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"), true))
                                        { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White }; // we are setting NavigationPage as Application.MainPage
                                    }
                                    else
                                    {


                                        // With no linked agency, the choice rests on whether an
                                        // invite was already sent. If it was, the user goes to
                                        // Caregiver_Profile; otherwise the agency invite form is
                                        // shown.
                                        Settings.isAgencyConnected = false;
                                        if (Settings.hasEnteredAgency)
                                        {
                                            cg_info.IsVisible = true;
                                            agency_info.IsVisible = false;
                                            loading.IsVisible = false;
                                            // This swap sets no bar colours, unlike the other
                                            // Caregiver_Profile swaps, so the navigation bar keeps
                                            // its default look on this path.
                                            Application.Current.MainPage = new NavigationPage(new Caregiver_Profile(false));
                                        }
                                        else
                                        {
                                            loading.IsVisible = false;
                                            cg_info.IsVisible = false;
                                            agency_info.IsVisible = true;
                                        }

                                        // The "no agency connected" alert is shown in both
                                        // branches above, after the page swap or the form change.
                                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noAgencyConnect, CareWorker.Resources.AppResources.alert_ok);


                                    }

                                }
                                else
                                {

                                    Settings.isAgencyConnected = false;
                                    if (Settings.hasEnteredAgency)
                                    {
                                        cg_info.IsVisible = true;
                                        agency_info.IsVisible = false;
                                        loading.IsVisible = false;
                                        Application.Current.MainPage = new NavigationPage(new Caregiver_Profile(false))
                                        { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White }; // we are setting NavigationPage as Application.MainPage
                                    }
                                    else
                                    {
                                        loading.IsVisible = false;
                                        cg_info.IsVisible = false;
                                        agency_info.IsVisible = true;
                                    }

                                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noAgencyConnect, CareWorker.Resources.AppResources.alert_ok);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the agency lookup on this path leaves the caregiver
                            // form visible.
                            loading.IsVisible = false;
                            cg_info.IsVisible = true;
                            agency_info.IsVisible = false;
                            
                        }
                        // Returns so that the block after the try, which relies on flags set only
                        // by the verified path, is skipped.
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                // A failure in the verification request itself, such as a network error, a non-2xx
                // status or bad JSON, hides the overlay and shows the caregiver form.
                loading.IsVisible = false;
                cg_info.IsVisible = true;
                agency_info.IsVisible = false;
                return;
            }

            // This block runs only after a verified check whose agency lookup swapped no page, or
            // after an unverified one, so the flags it reads were set by this call.
            if (CareWorker.Utils.Settings.isEmailVerified)
            {

                // In the verified path, isAgencyConnected was set to false just before control
                // fell through. This branch therefore acts on whatever the flag already held only
                // when it was true before this call.
                if (CareWorker.Utils.Settings.isAgencyConnected)
                {
                    var appInfo = DependencyService.Get<IAppVersionProvider>();
                    string appVersion = appInfo.AppVersion;

                    Analytics.Client.Identify(Settings.EmployeUUID, new Traits() { { "name", Settings.Name }, { "email", Settings.Email }, { "mobile phone", Settings.MobilePhone }, { "App Version", appVersion } }, new Options().SetContext(new Context() { { "device", new Dict() { { "manufacturer", DeviceInfo.Manufacturer }, { "model", DeviceInfo.Model }, { "type", DeviceInfo.Platform }, { "token", Settings.DeviceToken }, { "devicetype", DeviceInfo.DeviceType } } }, { "app", new Dict() { { "name", DeviceInfo.Name }, { "version", DeviceInfo.Version }, { "build", DeviceInfo.VersionString }, { "namespace", "com.garsania.careworker" } } } }));


                    HomePage.firstTime = false;
                   
                    Application.Current.MainPage = new NavigationPage(new Shift_Summaries(DateTime.Now.ToString("MM-dd-yyyy"),true))
                    {
                        BarBackgroundColor = Color.FromHex("#393f4d"),
                        BarTextColor = Color.White
                    }; // we are setting NavigationPage as Application.MainPage
                }
                else
                {
                    // hasEnteredAgency is set by a successful agency invite in BtnSubmit_Clicked.
                    // Once it is set, the user is sent to Caregiver_Profile instead of being asked
                    // to invite again.
                    if (CareWorker.Utils.Settings.hasEnteredAgency)
                    {
                        Application.Current.MainPage = new NavigationPage(new Caregiver_Profile(false))
                        { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noAgencyConnect, CareWorker.Resources.AppResources.alert_ok);
                        
                    }
                    else
                    {
                        // Switches from the caregiver form to the agency invite form. The verified
                        // path set cg_info visible just before, so this replaces it.
                        cg_info.IsVisible = false;
                        agency_info.IsVisible = true;
                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_noAgencyConnect, CareWorker.Resources.AppResources.alert_ok);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Submits whichever form is visible. When cg_info is shown, it saves the caregiver's name,
        /// email and photo URL; otherwise it sends an agency invite. Validation stops at the first
        /// blank required field, focuses it and sends nothing. The last line hides the overlay on
        /// every path, because each catch swallows its exception.
        /// </summary>
        async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            loading.IsVisible = true;
            // The visibility of cg_info, set by CheckEmailStatus, is the only thing that picks the
            // mode. There is no separate mode field.
            if (cg_info.IsVisible)
            {
                // First name and email are required. Last name may be blank and is still sent.
                if (String.IsNullOrWhiteSpace(entry_first_name.Text))
                {
                    entry_first_name.Focus();
                    loading.IsVisible = false;
                }
                else if (String.IsNullOrWhiteSpace(entry_email.Text))
                {
                    entry_email.Focus();
                    loading.IsVisible = false;
                }
                else
                {
                    try
                    {
                        using (var cl = new HttpClient())
                        {
                            var json = new JObject();
                            json.Add("email", entry_email.Text);
                            json.Add("mobilePhone", CareWorker.Utils.Settings.MobilePhone);
                            // img_url is empty unless an upload through sr has succeeded, so the
                            // profile can be saved without a photo.
                            json.Add("img_url", img_url);
                            json.Add("firstName", entry_first_name.Text);
                            json.Add("lastName", entry_last_name.Text);
                            json.Add("jwtToken", Settings.SessionId);
                            var httpResponse = await cl.PostAsync(Constants.baseUrl + Constants.addCgEmailAddress, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
                            httpResponse.EnsureSuccessStatusCode();
                            var response = JsonConvert.DeserializeObject<HomePage.JsonAddEmailAddress_Res>(await httpResponse.Content.ReadAsStringAsync());
                            var validation = response.responseCode;

                            // On "102" the server accepted the details, and they are copied into
                            // local Settings. The email still needs verifying, which is what the
                            // alert below tells the user.
                            if (validation.Equals("102"))
                            {
                                Settings.Email = entry_email.Text;
                                Settings.ProfileImage = img_url;
                                // Builds the display name. For example, "Ann" with "Lee" becomes
                                // "Ann Lee", while "Ann" with a blank last name stays "Ann", with
                                // no trailing space.
                                if (!String.IsNullOrWhiteSpace(entry_last_name.Text))
                                {
                                    Settings.Name = entry_first_name.Text + " " + entry_last_name.Text;
                                }
                                else
                                {
                                    Settings.Name = entry_first_name.Text;
                                }

                                await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_home_emailVerify, CareWorker.Resources.AppResources.alert_ok);


                                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver has entered email address", new Properties() { { "User Email", CareWorker.Utils.Settings.Email } });
                            }

                            else if (validation.Equals("104"))
                            {
                                // The overlay is not hidden here. The final line of the method
                                // does it.
                                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver email address not saved.", new Properties() { { "Response Code","104" } });
                            }
                            else if (validation.Equals("109"))
                            {
                                // "109" means the email already belongs to another account. The
                                // server's old mobile number is masked so that only its last four
                                // characters show; for example, "0123456789" becomes "******6789".
                                // A number of four characters or fewer is shown in full, and a
                                // null oldMobileNo throws into the catch below.
                                string OldMobileNo = "";
                                char[] OldMobileNoArray = response.oldMobileNo.ToCharArray();
                                var index = 0;
                                foreach (Char singleMobileChar in OldMobileNoArray)
                                {
                                    // The four comparisons select exactly the last four positions
                                    // of the string.
                                    if (index == OldMobileNoArray.Length - 1 || index == OldMobileNoArray.Length - 2 || index == OldMobileNoArray.Length - 3 || index == OldMobileNoArray.Length - 4)
                                    {
                                        OldMobileNo = OldMobileNo + singleMobileChar;
                                    }
                                    else
                                    {
                                        OldMobileNo = OldMobileNo + "*";
                                    }
                                    index++;
                                }
                                
                                
                                // The masked number is appended to the alert title, and the
                                // message body is a fixed resource string.
                                await DisplayAlert(CareWorker.Resources.AppResources.alert_home_alreadyConnect + OldMobileNo, CareWorker.Resources.AppResources.alert_home_connectMobile, CareWorker.Resources.AppResources.alert_ok);

                                Analytics.Client.Track(Settings.EmployeUUID, "This email is already connected", new Properties() { { "Masked String",OldMobileNo},{"Email",entry_email.Text} });

                                loading.IsVisible = false;
                                OldMobileNo = null;
                                
                            }
                            else
                            {

                                // For codes with no branch of their own, the server's code and
                                // message are only tracked, and the user sees nothing.
                                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver email address not saved.", new Properties() { { "Response Code", response.responseCode }, { "Response", response.responseMessage } });

                                loading.IsVisible = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is recorded in analytics only, and no alert is shown.
                        loading.IsVisible = false;

                        Analytics.Client.Track(Settings.EmployeUUID, "Exception: Caregiver email address not saved.", new Properties() { { "Exception Code", ex.Message }, { "Exception", ex.StackTrace }, { "Function", "BtnSubmit_Clicked" } });
                    }


                }
            }
            else
            {
                // Agency invite mode. Agency name, city and contact number are required, checked
                // in that order. The agency email is sent as entered and may be blank.
                loading.IsVisible = true;

                try
                {
                    using (var cl = new HttpClient())
                    {
                        if (String.IsNullOrWhiteSpace(entry_agency_name.Text))
                        {
                            entry_agency_name.Focus();
                            loading.IsVisible = false;
                        }
                        else if (String.IsNullOrWhiteSpace(entry_agency_city.Text))
                        {
                            entry_agency_city.Focus();
                            loading.IsVisible = false;
                        }
                        else if (String.IsNullOrWhiteSpace(entry_agency_contact.Text))
                        {
                            entry_agency_contact.Focus();
                            loading.IsVisible = false;
                        }
                        else
                        {
                            var json = new JObject();
                            // The invite is tied to the caregiver through the stored email, not
                            // through the email entry on the caregiver form.
                            json.Add("agencyEmail", entry_agency_email.Text);
                            json.Add("caregiverEmailId", Settings.Email);
                            json.Add("contactNo", entry_agency_contact.Text);
                            json.Add("agencyName", entry_agency_name.Text);
                            json.Add("city", entry_agency_city.Text);
                            json.Add("jwtToken", Settings.SessionId);
                            var httpResponse = await cl.PostAsync(Constants.baseUrl + Constants.add_InviteAgency, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
                            httpResponse.EnsureSuccessStatusCode();
                            var response = JsonConvert.DeserializeObject<HomePage.JsonAddEmailAddress_Res>(await httpResponse.Content.ReadAsStringAsync());
                            var validation = response.responseCode;


                            // Marks that an invite was sent. From then on, CheckEmailStatus routes
                            // this user to Caregiver_Profile instead of showing this form again.
                            if (validation.Equals("102"))
                            {
                                Settings.hasEnteredAgency = true;
                                loading.IsVisible = false;
                                await DisplayAlert(CareWorker.Resources.AppResources.alert_thankyou, CareWorker.Resources.AppResources.alert_home_agencyInvite, CareWorker.Resources.AppResources.alert_ok);

                                // After the thank-you alert is dismissed, the root page is
                                // replaced, so this page is left.
                                Application.Current.MainPage = new NavigationPage(new Caregiver_Profile(false))
                                { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };

                                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver has invited an agency", new Properties() { { "User Email", CareWorker.Utils.Settings.Email } });
                            }
                            else if (response.responseCode.Equals("104"))
                            {

                                loading.IsVisible = false;

                                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver invitation failed to agency", new Properties() { { "User Email", CareWorker.Utils.Settings.Email }, { "Response Code", response.responseCode } });
                            }
                            else
                            {

                                loading.IsVisible = false;

                                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver invitation failed to agency", new Properties() { { "User Email", CareWorker.Utils.Settings.Email }, { "Response Code", response.responseCode }, { "Response Message", response.responseMessage } });

                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    // The overlay is set visible here, but the line at the end of the method hides
                    // it right after.
                    loading.IsVisible = true;

                    Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    {{"Exception", ex.StackTrace},
                    {"Exception Message", ex.Message},
                    {"Exception Class", "profileHome"},{"Function","BtnAgnecySubmit_Clicked"}});
                }


            }
            // Runs on every path, because no branch returns early and every catch swallows its
            // exception.
            loading.IsVisible = false;

        }

        /// <summary>
        /// Pushes the contacts page onto the navigation stack. The push is not awaited, so the
        /// catch only sees exceptions thrown before the push first yields.
        /// </summary>
        void PickImage_Tapped(object sender, EventArgs e)
        {
            try
            {
              
                Navigation.PushAsync(new InviteContacts());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                {{"Exception", ex.StackTrace},
                    {"Exception Message", ex.Message},
                    {"Exception Class", "profileHome"},{ "Function", "PickImage_Tapped"}});
            }
        }
      
        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one "ImageSelected" handler per page.
        /// Without it, each tap would add another handler, and one picked image would be uploaded
        /// several times.
        /// </summary>
        async void Upload_BtnClicked(System.Object sender, System.EventArgs e)
        {
           
            try
            {
                try
                {
                    // Removing a subscription that does not exist is harmless. The empty catch
                    // ignores any error so that the subscribe step still runs.
                    MessagingCenter.Instance.Unsubscribe<byte[]>(this, "ImageSelected");

                }
                catch (Exception)
                {

                    
                }
                // The action sheet is queued on the main thread, and the subscription is made
                // right after, so it is in place before the user can finish picking.
                Device.BeginInvokeOnMainThread(sq);

              

                // The picked image arrives as the message sender, a byte array, which is passed to
                // sr.
                MessagingCenter.Subscribe<byte[]>(this, "ImageSelected", sr);
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                    {{"Exception ", ex.StackTrace},
                    {"Exception Message ", ex.Message},
                    {"Exception Class ", "AllQualifications"}});
            }
        }


        /// <summary>
        /// Shows the gallery-or-camera choice and starts the platform picker. Cancel, a dismissed
        /// sheet and platforms other than Android and iOS do nothing. The result returns later
        /// through the "ImageSelected" message.
        /// </summary>
        async void sq()
        {

            // The cancel text is passed as the cancel button and null as the destructive button,
            // so only the gallery and camera options can match below.
            var action = await DisplayActionSheet(CareWorker.Resources.AppResources.imageupload_title, CareWorker.Resources.AppResources.btn_Cancel, null, CareWorker.Resources.AppResources.imageupload_gallery, CareWorker.Resources.AppResources.imageupload_camera);

            if (action == CareWorker.Resources.AppResources.imageupload_gallery)
            {
                // On Android, the picker is given a generated file name and the JPEG format. The
                // iOS calls take no arguments.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var imageName = CareWorker.Utils.SaveImageName.SetImageFileName();
                    DependencyService.Get<ImagePicker>().LaunchGallery(CareWorker.Utils.FileFormat_Enum.JPEG, imageName);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<ImagePicker>().BringUpPhotoGallery();
                }
            }
            else if (action == CareWorker.Resources.AppResources.imageupload_camera)
            {
                // The camera launch is queued on the main thread as a separate step, unlike the
                // gallery branch, which calls the picker directly.
                Device.BeginInvokeOnMainThread(() =>
                {


                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var imageName = CareWorker.Utils.SaveImageName.SetImageFileName();
                        DependencyService.Get<ImagePicker>().LaunchCamera(CareWorker.Utils.FileFormat_Enum.JPEG, imageName);
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<ImagePicker>().BringUpCamera();
                    }
                });
            }
        }
        /// <summary>
        /// Previews the picked image, uploads it to blob storage and records its URL in img_url for
        /// BtnSubmit_Clicked. All of the work runs on the main thread because it updates controls.
        /// </summary>
        async void sr(byte[] args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                // This stream is used only for the upload. The preview below builds its own
                // streams from the same bytes.
                MemoryStream stream = new MemoryStream(args);

                loading.IsVisible = true;

                // The factory creates a new stream from the bytes on every call, so the preview
                // does not depend on the upload stream's position or lifetime.
                img_upload_frame.Source = ImageSource.FromStream(() => new MemoryStream(args));
                try
                {
                    // The call returns a name that is appended to the blob base URI. For example,
                    // a result of "x.jpg" gives Constants.blobImgURI followed by "x.jpg".
                    var req_msgText = await BlobContainer.Instance.UploadFileAsync(stream);

                    // Set only after the upload succeeds, so a failed upload leaves the previous
                    // URL in place.
                    img_url = Constants.blobImgURI + req_msgText;
                }
                catch (Exception)
                {
                    // An upload failure shows the generic web-service-down alert, and the preview
                    // keeps showing the image that failed to upload.
                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_webServiceDown, CareWorker.Resources.AppResources.alert_ok);
                }

                // Runs after both success and failure, so the overlay never stays up after an
                // upload attempt.
                loading.IsVisible = false;

            });
        }

       
    }
}
