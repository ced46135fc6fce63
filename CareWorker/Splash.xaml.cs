/*
 * Shows a splash page for three seconds and then replaces the app's root page based on stored
 * settings. With no stored mobile phone it opens the login guide. With a phone it starts a
 * device-registration request, then opens App_PinLock when no lock password is stored and
 * PinAuthPage when one is. Each step catches its own exceptions and sends them to Segment
 * analytics as an "Exception" event. The event is keyed by the stored employee UUID or, in some
 * handlers, by a fixed id.
 */
using System;
using CareWorker.Data;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using CareWorker.Views.LockScreen;
using CareWorker.Views.Login;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            InitializeComponent();

            // Hides the navigation bar that the NavigationPage from App adds around this page.
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

            }
            catch (Exception ex)
            {
                if (!string.IsNullOrWhiteSpace(Settings.EmployeUUID))
                {
                    Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        { "Exception",ex.StackTrace},
                        { "Exception Message",ex.Message},
                        { "Exception Class","SplashPage"},
                        { "Function","SplashPage"}
                    });
                }
                else
                {
                    // With no employee UUID stored, a fixed id is used so that the event is still
                    // recorded.
                    Analytics.Client.Track("careworker-randomUser", "Exception", new Properties
                    {
                        { "Exception",ex.StackTrace},
                        { "Exception Message",ex.Message},
                        { "Exception Class","SplashPage"},
                        { "Function","SplashPage"}
                    });
                }
            }

        }
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Waits 3000 ms before navigating. OnAppearing is async void, so any exception
                // after the await is caught here and is not passed to the caller.
                await System.Threading.Tasks.Task.Delay(3000);
                MoveToNextPage();
            }
            catch (Exception ex)
            {
                // Unlike the constructor, this handler has no fallback id, so failures are
                // recorded only when an employee UUID is stored.
                if (!string.IsNullOrWhiteSpace(Settings.EmployeUUID))
                {
                    Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        { "Exception",ex.StackTrace},
                        { "Exception Message",ex.Message},
                        { "Exception Class","SplashPage"},
                        { "Function","OnAppearing"}
                    });
                }
            }
        }

        /// <summary>
        /// Response shape with a code, a message and an array of AppVersionResponseModel entries.
        /// </summary>
        private class JsonResponseGetData
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public AppVersionResponseModel[] dataList { get; set; }
        }

        void MoveToNextPage()
        {
            try
            {
                // The branch depends only on whether a mobile phone is stored. A whitespace-only
                // value counts as none.
                if (!string.IsNullOrWhiteSpace(Settings.MobilePhone))
                {
                    UpdateDeviceId();

                    if (string.IsNullOrWhiteSpace(Settings.LockPassword))
                    {
                        // Assigning MainPage replaces the whole navigation stack, so the splash
                        // page cannot be navigated back to. The bar colours apply only to this
                        // wrapper.
                        Application.Current.MainPage = new NavigationPage(new App_PinLock("new"))
                        {
                            BarBackgroundColor = Color.FromHex("#393f4d"),
                            BarTextColor = Color.White,
                            Tint = Color.White
                        };
                        NavigationPage.SetHasNavigationBar(this, false);
                    }
                    else
                    {
                        // PinAuthPage gets a NavigationPage with the default bar colours.
                        Application.Current.MainPage = new NavigationPage(new PinAuthPage("new"));
                        NavigationPage.SetHasNavigationBar(this, false);
                    }
                }
                else
                {

                    // The login guide is set as root without a NavigationPage wrapper, so it has
                    // no navigation bar.
                    Application.Current.MainPage = new Login_GuideScreen();
                    NavigationPage.SetHasNavigationBar(this, false);
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrWhiteSpace(Settings.EmployeUUID))
                {
                    Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        { "Exception ",ex.StackTrace},
                        { "Exception Message ",ex.Message},
                        { "Exception Class ","SplashPage"},
                        { "Function","MoveToNextPage"}
                    });
                }
                else
                {
                    // This fallback id is "Splash", unlike the "careworker-randomUser" id used in
                    // the constructor.
                    Analytics.Client.Track("Splash", "Exception", new Properties
                    {
                        { "Exception ",ex.StackTrace},
                        { "Exception Message ",ex.Message},
                        { "Exception Class ","SplashPage"},
                        { "Function","MoveToNextPage"}
                    });
                }
            }
        }
        /// <summary>
        /// Posts {mobilePhone, deviceRegistrationId} from settings as UTF-8 JSON to baseUrl +
        /// updateDeviceId. A non-success status throws in EnsureSuccessStatusCode and goes to the
        /// catch. The response body is never read.
        /// </summary>
        async System.Threading.Tasks.Task UpdateDeviceId()
        {
            try
            {
                // The using block disposes the client once the request completes or throws.
                using (var cl = new System.Net.Http.HttpClient())
                {
                    var x = new JObject();
                    x.Add("mobilePhone", Settings.MobilePhone);
                    x.Add("deviceRegistrationId", Settings.DeviceToken);

                    var resp = await cl.PostAsync(Constants.baseUrl + Constants.updateDeviceId, new System.Net.Http.StringContent(x.ToString(), System.Text.Encoding.UTF8, "application/json"));
                    resp.EnsureSuccessStatusCode();
                }
            }
            catch (Exception ex)
            {
                // Records the event with the stored employee UUID as is, and uses a fixed "Line
                // No" property in place of a function name.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                {
                    { "Exception ",ex.StackTrace},
                    { "Exception Message ",ex.Message},
                    { "Exception Class ","SplashPage"},
                    { "Line No ","180"}
                });
            }
        }
    }
}
