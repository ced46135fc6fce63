/*
 * Runs a two-step phone login with an OTP (one-time code). RegisterBtn_Clicked checks the country
 * code and phone number and posts them to the OTP request endpoint; on response code "102" it
 * locks those fields and shows the OTP entry and confirm button. ConfirmBtn_Clicked then posts the
 * number, code, device token and platform to the verify endpoint. On "102" or "113" it copies
 * profile, session, agency and email values from the response into Settings, identifies the worker
 * in Segment and replaces the app's main page with the PIN lock page. EditNumberTapped_Event
 * undoes the OTP-step layout so a new code can be requested, and two checkbox handlers enable or
 * disable the register button.
 */
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Views.LockScreen;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mobile_Login : ContentPage
    {
        /// <summary>
        /// Set only by the one-argument constructor, so a page built with the parameterless
        /// constructor has it false. EditNumberTapped_Event reads it to decide whether the terms
        /// layout reappears; with true, the terms stay hidden once RegisterBtn_Clicked has hidden
        /// them.
        /// </summary>
        bool isLogin;
        /// <summary>
        /// Builds the page without the Segment Identify and Screen calls that the other constructor
        /// makes.
        /// </summary>
        public Mobile_Login()
        {
            InitializeComponent();
        }
        public Mobile_Login(bool isLogin)
        {
            this.isLogin = isLogin;
            InitializeComponent();

            // Until verification succeeds the worker is unknown, so these events go out under a
            // fixed id string. The real id is sent only later, through Identify with
            // Settings.EmployeUUID.
            Segment.Analytics.Client.Identify("careworker-randomUser", new Segment.Model.Traits {
                {"Platform", Device.RuntimePlatform }
            });
            Segment.Analytics.Client.Screen("careworker-randomUser", "Mobile_Login", new Segment.Model.Properties {
                {"type", "Care Worker App" }
            });
        }
        /// <summary>
        /// Checks the phone input and requests an OTP. The checks run in order: an empty or
        /// whitespace number, then fewer than 10 characters, then an empty country code. For
        /// example, "12345" shows the phone warning and sends no request. Length counts characters,
        /// not digits, so any 10-character text passes. The overlay is hidden after the try/catch,
        /// so it closes on every path, including warnings and exceptions.
        /// </summary>
        private async void RegisterBtn_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            loadingLabel.Text = AppResources.loginscreen_sendOTP;

            try
            {
                if (!(string.IsNullOrWhiteSpace(phoneEntry.Text))) 
                {
                    if(phoneEntry.Text.Length < 10)
                    {
                        phone_Warn.Text = AppResources.loginscreen_phoneWarn;
                        phone_Warn.IsVisible = true;
                    }
                    else if(string.IsNullOrWhiteSpace(countryCode.Text))
                    {
                        phone_Warn.Text = AppResources.loginscreen_countryCodeWarn;
                        phone_Warn.IsVisible = true;
                    }
                    else
                    {
                        phone_Warn.IsVisible = false;

                        // This is sent before the request, so the click is recorded even if the
                        // call then fails. A "+" is put in front of the country code text here and
                        // in the request body, so "44" goes out as "+44".
                        Segment.Analytics.Client.Track("careworker-randomUser", "Mobile Register Button Click",
                            new Segment.Model.Properties
                            {
                                {"Mobile Number", phoneEntry.Text },
                                {"Country Code", "+"+countryCode.Text }
                            });

                        // Each click creates its own HttpClient, which is disposed when this block
                        // ends.
                        using (var httpClient = new HttpClient())
                        {
                            var content = "application/json";

                            // The body holds the number and the "+"-prefixed country code; the
                            // verify request later sends the number without a country code.
                            var RequestOtpToLogin = new JObject {
                                {"mobilePhone", phoneEntry.Text },
                                {"countryCode", "+" + countryCode.Text }
                            };
                            var response = await httpClient.PostAsync(Constants.baseUrl + Constants.requestOtpToLogin, new StringContent(
                                RequestOtpToLogin.ToString(), Encoding.UTF8, content));
                            // A non-2xx status throws HttpRequestException here and skips the
                            // response handling. The catch below only sends a Segment event:
                            // unlike ConfirmBtn_Clicked, no alert is shown and the overlay simply
                            // closes.
                            response.EnsureSuccessStatusCode();
                            string responseContent = await response.Content.ReadAsStringAsync();
                            Response_MobileOTP jsonResponse = JsonConvert.DeserializeObject<Response_MobileOTP>(responseContent);
                            // Records the raw response body as well as the parsed message and
                            // code. If deserialization yields null, for example from an empty
                            // body, reading these properties throws into the catch.
                            Segment.Analytics.Client.Track("careworker-randomUser", "Request for OTP", 
                                new Segment.Model.Properties {
                                {"Mobile Number", phoneEntry.Text },
                                {"Country Code", "+"+countryCode.Text },
                                {"WS", Constants.requestOtpToLogin },
                                {"Response", responseContent },
                                {"Response Message", jsonResponse.responseMessage },
                                {"Response Code", jsonResponse.responseCode }
                            });
                            // Only code "102" moves the page into the OTP step. "104" gets the
                            // message-titled alert and any other code the error-titled one; both
                            // use the same text and leave the fields editable for a retry. A null
                            // responseCode throws here into the catch.
                            if (jsonResponse.responseCode.Equals("102"))
                            {
                                phoneEntry.IsEnabled = false;
                                countryCode.IsEnabled = false;
                                // Moves the page into the OTP step: the number fields and checkbox
                                // are locked and the register button and terms are hidden. The OTP
                                // frame, confirm button and edit-number image are shown.
                                // EditNumberTapped_Event reverses each of these except span_1's
                                // gesture recognizers, which stay cleared for the life of the
                                // page.
                                frame_OTP.IsVisible = true;
                                otpEntry.Focus();
                                Btn_Register.IsVisible = false;
                                Btn_Confirm.IsVisible = true;
                                editNumberImg.IsVisible = true;
                                termsConditionsLayout.IsVisible = false;
                                checkBox.IsEnabled = false;
                                span_1.GestureRecognizers.Clear();
                            }
                            else if (jsonResponse.responseCode.Equals("104"))
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_login_sendOTPFailed, AppResources.alert_ok);
                            }
                            else
                            {
                                await DisplayAlert(AppResources.alert_error, AppResources.alert_login_sendOTPFailed, AppResources.alert_ok);
                            }
                        }
                    }
                }
                else
                {
                    phone_Warn.Text = AppResources.loginscreen_warn;
                    phone_Warn.IsVisible = true;
                }

            }
            catch (Exception ex)
            {
                // The typed phone text is used as the Segment user id here, instead of the fixed
                // id used by the other events. The stack trace and message are recorded; the
                // worker sees only the overlay closing.
                Segment.Analytics.Client.Track(phoneEntry.Text, "Exception", new Segment.Model.Properties 
                {
                    {"Exception", ex.StackTrace },
                    {"Exception Message", ex.Message },
                    {"Exception Class", "Mobile_Login" },
                    {"Function", "RegisterBtn_Clicked" }
                });
            }

            // Runs on every path after any awaited alert has been dismissed, so the overlay shown
            // at the top never stays up.
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Verifies the OTP for the number locked in by RegisterBtn_Clicked. Only a non-empty code
        /// of at least 6 characters is sent; "12345" shows the OTP warning and sends no request.
        /// The response code picks one of five paths: "102" and "113" log the worker in. "114",
        /// "104" and any other code show an alert and leave the page in the OTP step.
        /// </summary>
        private async void ConfirmBtn_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            loadingLabel.Text = AppResources.loginscreen_verifyOTP;

            try
            {
                if (!(string.IsNullOrWhiteSpace(otpEntry.Text)))
                {
                    if(otpEntry.Text.Length < 6)
                    {
                        otp_Warn.Text = AppResources.loginscreen_otpWarn;
                        otp_Warn.IsVisible = true;
                    }
                    else
                    {
                        otp_Warn.IsVisible = false;
                        Segment.Analytics.Client.Track("careworker-randomUser", "Verify OTP Button Click",
                            new Segment.Model.Properties
                            {
                                {"Mobile Number", phoneEntry.Text },
                                {"Country Code", "+"+countryCode.Text }
                            });
                        using (var httpClient = new HttpClient())
                        {
                            var content = "application/json";
                            // Unlike the OTP request, this body has no country code.
                            // Settings.DeviceToken is read at send time, and the same value later
                            // goes into the Identify context.
                            var verifyOtpToLogin = new JObject
                            {
                                {  "mobilePhone", phoneEntry.Text },
                                { "oTP", otpEntry.Text },
                                { "deviceRegistrationId", Settings.DeviceToken },
                                { "deviceType", Device.RuntimePlatform }
                            };

                            
                            var response = await httpClient.PostAsync(Constants.baseUrl + Constants.verifyOtpToLogin, new StringContent(
                                verifyOtpToLogin.ToString(), Encoding.UTF8, content));
                            // A non-2xx status, unreadable JSON or a null responseCode all throw
                            // into the catch below, which records the failure in Segment and
                            // shows the worker an alert before the overlay closes.
                            response.EnsureSuccessStatusCode();
                            string responseContent = await response.Content.ReadAsStringAsync();
                            Response_MobileOTP jsonResponse = JsonConvert.DeserializeObject<Response_MobileOTP>(responseContent);
                            Segment.Analytics.Client.Track("careworker-randomUser", "Verify OTP",
                                new Segment.Model.Properties {
                                    {"Mobile Number", phoneEntry.Text },
                                    {"Country Code", "+"+countryCode.Text },
                                    {"WS", Constants.verifyOtpToLogin },
                                    {"Response Message", jsonResponse.responseMessage },
                                    {"Response Code", jsonResponse.responseCode }
                                });
                            // Branch "102": firstName, lastName, jwtToken and uuid are written to
                            // Settings only when the response fills them. An empty one keeps
                            // whatever Settings already held, for example from an earlier session.
                            // MobilePhone, ProfileImage, both agency flags and isEmailVerified are
                            // overwritten on every pass through this branch.
                            if (jsonResponse.responseCode.Equals("102"))
                            {
                                Settings.MobilePhone = phoneEntry.Text;
                                if (!string.IsNullOrWhiteSpace(jsonResponse.imgURL))
                                {
                                    Settings.ProfileImage = jsonResponse.imgURL;
                                }
                                else
                                {
                                    // An empty or missing imgURL falls back to a fixed placeholder
                                    // URL, so this branch never leaves ProfileImage empty.
                                    Settings.ProfileImage = "https://storage.example/fileupload/3afd57c8-b2b1-45b1-b367-229b4c153c65.png";
                                }
                                if (!string.IsNullOrWhiteSpace(jsonResponse.firstName))
                                {
                                    Settings.Name = jsonResponse.firstName;
                                }
                                // Name is built as first then last: firstName "First" and lastName
                                // "Last" give "First Last". A lastName with no firstName gives "
                                // Last", because the concatenation uses jsonResponse.firstName
                                // directly.
                                if(!string.IsNullOrWhiteSpace(jsonResponse.lastName))
                                {
                                    Settings.Name = jsonResponse.firstName + " " + jsonResponse.lastName;
                                }
                                if (!string.IsNullOrWhiteSpace(jsonResponse.jwtToken))
                                {
                                    Settings.SessionId = jsonResponse.jwtToken;
                                }
                                // Only the exact string "1" counts as connected and sets both
                                // agency flags to true. Any other value, empty or missing, sets
                                // both to false.
                                if (!string.IsNullOrWhiteSpace(jsonResponse.isConnectedWithAnyAgency))
                                {
                                    if (jsonResponse.isConnectedWithAnyAgency.Equals("1"))
                                    {
                                        Settings.hasEnteredAgency = true;
                                        Settings.isAgencyConnected = true;
                                    }
                                    else
                                    {
                                        Settings.hasEnteredAgency = false;
                                        Settings.isAgencyConnected = false;
                                    }
                                }
                                else
                                {
                                    Settings.isAgencyConnected = false;
                                    Settings.hasEnteredAgency = false;
                                }
                                // Email is kept only when emailStatus is exactly "1". Then
                                // isEmailVerified is true only when isMailVerified is exactly
                                // "yes"; the check is case-sensitive, so "Yes" counts as
                                // unverified. Any other emailStatus stores an empty email.
                                if(!string.IsNullOrWhiteSpace(jsonResponse.emailStatus))
                                {
                                    if (jsonResponse.emailStatus.Equals("1"))
                                    {
                                        Settings.Email = jsonResponse.email;
                                        if (!string.IsNullOrWhiteSpace(jsonResponse.isMailVerified))
                                        {
                                            if (jsonResponse.isMailVerified.Equals("yes"))
                                            {
                                                Settings.isEmailVerified = true;
                                            }
                                            else
                                            {
                                                Settings.isEmailVerified = false;
                                            }
                                        }
                                        else
                                        {
                                            Settings.isEmailVerified = false;
                                        }
                                    }
                                    else
                                    {
                                        Settings.Email = "";
                                        Settings.isEmailVerified = false;
                                    }
                                }
                                else
                                {
                                    Settings.Email = "";
                                    Settings.isEmailVerified = false;
                                }
                                if (!string.IsNullOrWhiteSpace(jsonResponse.uuid))
                                {
                                    Settings.EmployeUUID = jsonResponse.uuid;
                                }
                                // Identify runs after all Settings writes, so its traits read the
                                // values just stored. If uuid was empty, the id is whatever
                                // EmployeUUID held before. The app version comes from the platform
                                // implementation registered for IAppVersionProvider, and the
                                // context adds device details and the push token.
                                var appVersion = DependencyService.Get<IAppVersionProvider>().AppVersion;
                                Segment.Analytics.Client.Identify(Settings.EmployeUUID, new Segment.Model.Traits
                                {
                                    {"name", Settings.Name },
                                    { "email", Settings.Email },
                                    {"mobile phone", Settings.MobilePhone },
                                    {"App Version", appVersion }
                                }, new Segment.Model.Options().SetContext(new Segment.Model.Context {
                                    {"device", new Segment.Model.Dict {
                                        {"manufacturer", DeviceInfo.Manufacturer },
                                        {"model", DeviceInfo.Model },
                                        {"type", DeviceInfo.Platform },
                                        {"token", Settings.DeviceToken },
                                        { "devicetype", DeviceInfo.DeviceType }
                                    } },
                                    {"app", new Segment.Model.Dict {
                                        {"name", DeviceInfo.Name },
                                        {"version", DeviceInfo.Version },
                                        { "build", DeviceInfo.VersionString },
                                        { "namespace", "com.garsania.careworker" }
                                    } }
                                }));
                                // Only the "102" branch sends this success event; the "113" branch
                                // identifies the worker without it.
                                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Login Success OTP Verified", new Segment.Model.Properties {
                                    {"User Email", Settings.Email },
                                    {"Mobile Phone", Settings.MobilePhone },
                                    {"Name", Settings.Name }
                                });
                                // Replacing MainPage drops this page and opens the PIN lock page
                                // with the argument "new". The overlay-hide line after the try
                                // still runs, on the discarded page.
                                Application.Current.MainPage = new NavigationPage(new App_PinLock("new"))
                                {
                                    BarBackgroundColor = Color.FromHex("#393f4d"),
                                    Tint = Color.White,
                                    BarTextColor = Color.White
                                };
                            }
                            else if (jsonResponse.responseCode.Equals("113"))
                            {
                                // Branch "113" stores the same kinds of Settings values as "102",
                                // but in a different order, with a different name format and a
                                // different navigation bar color.
                                Settings.MobilePhone = phoneEntry.Text;
                                if (!string.IsNullOrWhiteSpace(jsonResponse.imgURL))
                                {
                                    Settings.ProfileImage = jsonResponse.imgURL;
                                }
                                else
                                {
                                    Settings.ProfileImage = "https://storage.example/fileupload/3afd57c8-b2b1-45b1-b367-229b4c153c65.png";
                                }

                                if (!string.IsNullOrWhiteSpace(jsonResponse.uuid))
                                {
                                    Settings.EmployeUUID = jsonResponse.uuid;
                                }
                                if (!string.IsNullOrWhiteSpace(jsonResponse.isConnectedWithAnyAgency))
                                {
                                    if (jsonResponse.isConnectedWithAnyAgency.Equals("1"))
                                    {
                                        Settings.hasEnteredAgency = true;
                                        Settings.isAgencyConnected = true;
                                    }
                                    else
                                    {
                                        Settings.hasEnteredAgency = false;
                                        Settings.isAgencyConnected = false;
                                    }
                                }
                                else
                                {
                                    Settings.isAgencyConnected = false;
                                    Settings.hasEnteredAgency = false;
                                }

                                if (!string.IsNullOrWhiteSpace(jsonResponse.firstName))
                                {
                                    Settings.Name = jsonResponse.firstName;
                                }
                                // Name is written last-comma-first: firstName "First" and lastName
                                // "Last" give "Last, First". A lastName alone gives "Last, "
                                // followed by whatever Settings.Name held before.
                                if (!string.IsNullOrWhiteSpace(jsonResponse.lastName))
                                {
                                    Settings.Name = jsonResponse.lastName + ", " + Settings.Name;
                                }
                                if (!string.IsNullOrWhiteSpace(jsonResponse.jwtToken))
                                {
                                    Settings.SessionId = jsonResponse.jwtToken;
                                }
                                if (!string.IsNullOrWhiteSpace(jsonResponse.emailStatus))
                                {
                                    if (jsonResponse.emailStatus.Equals("1"))
                                    {
                                        Settings.Email = jsonResponse.email;
                                        if (!string.IsNullOrWhiteSpace(jsonResponse.isMailVerified))
                                        {
                                            if (jsonResponse.isMailVerified.Equals("yes"))
                                            {
                                                Settings.isEmailVerified = true;
                                            }
                                            else
                                            {
                                                Settings.isEmailVerified = false;
                                            }
                                        }
                                        else
                                        {
                                            Settings.isEmailVerified = false;
                                        }
                                    }
                                    else
                                    {
                                        Settings.Email = "";
                                        Settings.isEmailVerified = false;
                                    }
                                }
                                else
                                {
                                    Settings.Email = "";
                                    Settings.isEmailVerified = false;
                                }

                                // Same Identify call as the "102" branch, with the same traits and
                                // device and app context.
                                var appVersion = DependencyService.Get<IAppVersionProvider>().AppVersion;
                                Segment.Analytics.Client.Identify(Settings.EmployeUUID, new Segment.Model.Traits
                                {
                                    {"name", Settings.Name },
                                    { "email", Settings.Email },
                                    {"mobile phone", Settings.MobilePhone },
                                    {"App Version", appVersion }
                                }, new Segment.Model.Options().SetContext(new Segment.Model.Context {
                                    {"device", new Segment.Model.Dict {
                                        {"manufacturer", DeviceInfo.Manufacturer },
                                        {"model", DeviceInfo.Model },
                                        {"type", DeviceInfo.Platform },
                                        {"token", Settings.DeviceToken },
                                        { "devicetype", DeviceInfo.DeviceType }
                                    } },
                                    {"app", new Segment.Model.Dict {
                                        {"name", DeviceInfo.Name },
                                        {"version", DeviceInfo.Version },
                                        { "build", DeviceInfo.VersionString },
                                        { "namespace", "com.garsania.careworker" }
                                    } }
                                }));
                                // Opens the same PIN lock page as the "102" branch; only the bar
                                // background color differs.
                                Application.Current.MainPage = new NavigationPage(new App_PinLock("new"))
                                {
                                    BarBackgroundColor = Color.FromHex("#007dbf"),
                                    Tint = Color.White,
                                    BarTextColor = Color.White
                                };
                            }
                            else if (jsonResponse.responseCode.Equals("114"))
                            {
                                // "114" and "104" use the message-titled alert with different
                                // texts, and any other code uses the error-titled one. The page
                                // stays in the OTP step so the worker can retype the code or edit
                                // the number.
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_login_accountDisable, AppResources.alert_ok);
                            }
                            else if (jsonResponse.responseCode.Equals("104"))
                            {
                                await DisplayAlert(AppResources.alert_message, AppResources.alert_login_verificationFailed, AppResources.alert_ok);
                            }
                            else
                            {
                                await DisplayAlert(AppResources.alert_error, AppResources.alert_login_verificationFailed, AppResources.alert_ok);
                            }
                        }
                    }
                }
                else
                {
                    // An empty or whitespace OTP gets the general warning text, not the
                    // under-6-characters warning.
                    otp_Warn.Text = AppResources.loginscreen_warn;
                    otp_Warn.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // The Function property names this handler, so exceptions from the two network
                // handlers can be told apart in Segment.
                Segment.Analytics.Client.Track(phoneEntry.Text, "Exception", new Segment.Model.Properties 
                {
                    {"Exception", ex.StackTrace },
                    {"Exception Message", ex.Message },
                    {"Exception Class", "Mobile_Login" },
                    {"Function", "ConfirmBtn_Clicked" }
                });
                await DisplayAlert(AppResources.alert_error, AppResources.alert_login_verificationFailed, AppResources.alert_ok);

            }

            overlay.IsVisible = false;
        }

        /// <summary>
        /// Opens the terms page in the system browser. The returned task is not awaited, so the
        /// handler returns at once.
        /// </summary>
        private void Handle_Terms_Tapped(object sender, EventArgs e)
        {
            Xamarin.Essentials.Browser.OpenAsync(" https://www.careapp.example/care-worker-terms-and-conditions/");
        }

        /// <summary>
        /// Replaces the whole main page with the guide screen instead of navigating back, so this
        /// page and its entered values are dropped.
        /// </summary>
        private void Handle_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new Login_GuideScreen();
        }

        /// <summary>
        /// Keeps the register button in step with the checkbox. Checked enables it with the dark
        /// fill and white border; unchecked disables it with a white fill and gray border.
        /// </summary>
        private void Handle_CheckBoxTap(object sender, EventArgs e)
        {
            if (checkBox.IsChecked)
            {
                Btn_Register.IsEnabled = true;
                Btn_Register.BackgroundColor = Color.FromHex("#393f4d");
                Btn_Register.BorderColor = Color.White;
            }
            else
            {
                Btn_Register.IsEnabled = false;
                Btn_Register.BackgroundColor = Color.White;
                Btn_Register.BorderColor = Color.Gray;
            }
        }

        /// <summary>
        /// Called to edit mobile number after request for OTP
        /// Resets the screen to 'Enter Mobile Number' screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditNumberTapped_Event(object sender, EventArgs e)
        {
            // Undoes the OTP-step layout set by RegisterBtn_Clicked. Clearing otpEntry drops any
            // partly typed code, so it can't be sent for a new number. Btn_Register's enabled
            // state isn't changed here, so it keeps whatever the checkbox handlers last set.
            try
            {
                otp_Warn.IsVisible = false;
                Btn_Confirm.IsVisible = false;
                Btn_Register.IsVisible = true;
                otpEntry.Text = null;
                frame_OTP.IsVisible = false;
                phoneEntry.IsEnabled = true;
                countryCode.IsEnabled = true;
                editNumberImg.IsVisible = false;
                checkBox.IsEnabled = true;
                // The terms layout comes back only when isLogin is false, which includes pages
                // built with the parameterless constructor.
                if(!isLogin)
                {
                    termsConditionsLayout.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Sends the same exception data as the click handlers but without a Function
                // property. Its keys end with a space, so they differ from the keys the click
                // handlers send.
                Segment.Analytics.Client.Track(phoneEntry.Text, "Exception", new Segment.Model.Properties {
                    {"Exception ", ex.StackTrace },
                    {"Exception Message ", ex.Message },
                    {"Exception Class ", "Mobile_Login" }
                });
            }

        }

        /// <summary>
        /// Flips the checkbox in code and restyles the register button to match, using the same two
        /// style sets as Handle_CheckBoxTap. This gives a second way to toggle the box besides
        /// tapping it directly.
        /// </summary>
        private void Handle_Tapped(object sender, EventArgs e)
        {
            if (checkBox.IsChecked)
            {
                checkBox.IsChecked = false;
                Btn_Register.IsEnabled = false;
                Btn_Register.BackgroundColor = Color.White;
                Btn_Register.BorderColor = Color.Gray;
            }
            else
            {
                checkBox.IsChecked = true;
                Btn_Register.IsEnabled = true;
                Btn_Register.BackgroundColor = Color.FromHex("#393f4d");
                Btn_Register.BorderColor = Color.White;
            }

        }
    }
}
