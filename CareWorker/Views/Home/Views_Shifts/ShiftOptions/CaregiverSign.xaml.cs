/*
 * Collects a caregiver's drawn signature for one shift and stores it either on the server or on
 * the device. The constructors build the pad, a Clear button and a Save button into the XAML root.
 * ButtonAccept_Clicked reads the pad as a PNG stream. With internet access it uploads the image to
 * blob storage and calls CallServiceUploadSign, which posts the signature URLs to the appointment
 * endpoint or, for facility shifts, to the facility endpoint. Without internet it writes the PNG
 * to a local file and stores a Signature_Table row through dbOffline. Every step reads its shift
 * from Shift_Summaries.shiftDetails_List at indexValue, shows the indicatorLayout/actIndicator2
 * overlay while it works, and sends exceptions to analytics.
 */
using Xamarin.Forms;
using System;
using SignaturePad.Forms;
using System.Threading.Tasks;
using CareWorker.Views.Login;
using CareWorker.Models.OtherModels;
using CareWorker.Views.Home;
using CareWorker.Views.Home.Views_Shifts.ShiftOptions;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Newtonsoft.Json;
using CareWorker.Resources;
using System.Net.Http;
using static CareWorker.Data.Constants;
using Xamarin.Essentials;
using System.Collections.Generic;
using CareWorker.LocalDB;
using System.Linq;
using CareWorker.Interfaces;
using CareWorker.Data;
using System.IO;
using CareWorker.LocalDB.Tables;
using Segment.Model;
using Segment;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    public partial class CaregiverSign : ContentPage
    {
        /// <summary>
        /// Scrolling content container; the constructors place the words layout inside it, and it
        /// sits in a ScrollView inside SuperLayout.
        /// </summary>
        StackLayout parent;
        Button buttonClear, buttonAccept;
        string[] strImagePath;
        /// <summary>
        /// Allocated fresh as one-element arrays on each Save click; slot 0 of strImageSignClient
        /// receives the full blob URL of an uploaded signature.
        /// </summary>
        string[] strImageSignClient;
        /// <summary>
        /// Index into Shift_Summaries.shiftDetails_List. It selects the appointment id, caregiver
        /// UUID and client location used by the requests, the offline row and the analytics events,
        /// so the list must hold an entry at this index before any handler runs.
        /// </summary>
        int indexValue;
        /// <summary>
        /// When true, the check-in status calls show a completion alert with the clock-in and
        /// clock-out times if the server reports a checkout time.
        /// </summary>
        bool clockOutMessage = false;
        /// <summary>
        /// Public and static, so a single value is shared by every instance of this page.
        /// </summary>
        public static bool clockOutFlag = false;

        /// <summary>
        /// Local database used only by the offline branch of the Save handler; assigned from
        /// DBConnection.DefaultManager in the two parameterised constructors.
        /// </summary>
        private DBConnection dbOffline = null;

        /// <summary>
        /// Replaces the whole navigation stack with a fresh HomePage root, so the back button
        /// cannot return to this page; the bar colours are set again on the new NavigationPage.
        /// </summary>
        private void OnClick(Object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
        }

        /// <summary>
        /// Helper that creates the styled labels, buttons and the captured-signature image used on
        /// this page.
        /// </summary>
        AddElements addElements = new AddElements();
        /// <summary>
        /// Created at field initialisation, so the constructor that lays it out and the Clear and
        /// Save handlers all work on the same pad instance.
        /// </summary>
        SignaturePadView signaturePadView = new SignaturePadView();
        /// <summary>
        /// Borderless, flat frame that wraps the signature pad and gives it a light grey outline.
        /// </summary>
        Frame o1;
        /// <summary>
        /// strDateTime is stamped when a constructor runs. facShiftId is set only by the facility
        /// constructor and is sent as facilityId by the facility branch of the upload. strCheckInId
        /// is filled when a check-in status call returns code 102.
        /// </summary>
        string strDateTime = "", facShiftId = "", strCheckInId = "";
        /// <summary>
        /// Its IsEnabled and text colour act as the state marker: enabled and black while the shift
        /// may still proceed, disabled and grey once the server reports a checkout time.
        /// </summary>
        Label next = new Label();
        /// <summary>
        /// Receives the image built from the uploaded signature URL after a successful blob upload.
        /// </summary>
        Image imageSign = new Image();
        /// <summary>
        /// Holds the blob name returned by the upload when online, or the local file name when the
        /// signature was saved offline.
        /// </summary>
        string imageSignature = "";
        /// <summary>
        /// Outer vertical layout that the constructors append to the XAML root.
        /// </summary>
        StackLayout SuperLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
        /// <summary>
        /// Runs only the XAML initialisation; no pad, buttons or database manager are set up on
        /// this path.
        /// </summary>
        public CaregiverSign()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appointment-shift constructor. It stores only the index and builds the signing UI in
        /// code on top of the XAML-defined root and loading overlay.
        /// </summary>
        public CaregiverSign(int indexValue)
        {
            try
            {
                this.indexValue = indexValue;
                // Sets the text of the back button shown by pages that are pushed above this one.
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                // The pad is fixed at 200 units high. Clearing is done through buttonClear, whose
                // handler calls signaturePadView.Clear().
                signaturePadView.HeightRequest = 200;
                signaturePadView.ClearTextColor = Color.White;

                // Records a screen view keyed by the employee UUID, tagged with the app type.
                Analytics.Client.Screen(Settings.EmployeUUID, "Caregiver Sign Screen", new Properties().Add("type", "Caregiver App"));

                // Needed only when Save runs without internet and the signature must be stored
                // locally.
                dbOffline = DBConnection.DefaultManager;

                o1 = new Frame { Content = signaturePadView, Margin = new Thickness(0, 15, 0, 5) };
                // Timestamp in 24-hour form with milliseconds, taken once at page construction
                // rather than at the moment of signing.
                strDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                string strResult = DateTime.Now.ToString("yyyy-MM-dd");
                // When the XAML defines toolbar items, the platform badge service draws
                // Settings.badgeCount as a red badge on the second toolbar item.
                if (ToolbarItems.Count > 0)
                    Xamarin.Forms.DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                // Margins are left, top, right, bottom; this container fills the available
                // vertical space.
                parent = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, Margin = new Thickness(10, 20, 5, 10) };
                o1.HasShadow = false;
                o1.CornerRadius = 0;
                o1.BorderColor = Color.LightGray;
                // Nesting order is root, then SuperLayout, then ScrollView, then parent, then
                // words, so the pad and buttons scroll when they are taller than the screen.
                root.Children.Add(SuperLayout);
                SuperLayout.Children.Add(new ScrollView { Content = parent });
                SuperLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                StackLayout words = new StackLayout { Margin = new Thickness(15, 5, 20, 0) };

                // addLabels takes the text, a colour hex and a font size; this heading is the
                // large bold title above the pad.
                Label lbl_heading_Esign = addElements.addLabels(AppResources.lbl_CGESign, "47b2e8", 25);
                lbl_heading_Esign.FontAttributes = FontAttributes.Bold;
                words.Children.Add(lbl_heading_Esign);

                Label lbl_CGDeviceHand = addElements.addLabels(AppResources.lbl_CGDeviceHand, "#808080", 15);
                lbl_CGDeviceHand.FontAttributes = FontAttributes.None;
                Label lbl_CGConform = addElements.addLabels(AppResources.lbl_CGConform, "#808080", 15);
                lbl_CGConform.FontAttributes = FontAttributes.None;
                // Clear button: grey background, bold white text, 50 units tall.
                buttonClear = addElements.addButtons(AppResources.btn_SignClear, "#ffffff", 20);
                buttonClear.BackgroundColor = Color.Gray;
                buttonClear.FontAttributes = FontAttributes.Bold;
                buttonClear.Margin = new Thickness(0, 5, 0, 0);
                buttonClear.Clicked += ButtonClear_Clicked;
                buttonClear.HeightRequest = 50;


                // Save button: dark background matching the navigation bar, wired to the
                // upload-or-store flow.
                buttonAccept = addElements.addButtons(AppResources.btn_SignSave, "#ffffff", 20);
                buttonAccept.BackgroundColor = Color.FromHex("#393f4d");
                buttonAccept.FontAttributes = FontAttributes.Bold;
                buttonAccept.Margin = new Thickness(0, 5, 0, 0);
                buttonAccept.Clicked += ButtonAccept_Clicked;
                buttonAccept.HeightRequest = 50;

                // Final order inside words: heading, pad frame, confirmation text, Clear, Save.
                buttonAccept.IsVisible = true;
                words.Children.Add(o1);
                words.Children.Add(lbl_CGConform);
                words.Children.Add(buttonClear);
                words.Children.Add(buttonAccept);

                //adding Layout
                parent.Children.Add(words);

                // Starts enabled and black; the check-in status calls and a successful save change
                // it later.
                next.IsEnabled = true;
                next.TextColor = Color.Black;
            }
            catch (Exception ex1)
            {
                // Construction errors are tracked and swallowed, so the page is still returned
                // with whatever had been added before the failure.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
            }
        }
        /// <summary>
        /// Facility-shift constructor. It also stores facShiftId for the facility signature
        /// endpoint. It differs from the other constructor in assigning dbOffline before
        /// InitializeComponent, sending no screen-view event, and using a blue Save button.
        /// </summary>
        public CaregiverSign(string facShiftId, int indexValue)
        {
            try
            {
                this.facShiftId = facShiftId;
                this.indexValue = indexValue;
                NavigationPage.SetBackButtonTitle(this, "Back");
                dbOffline = DBConnection.DefaultManager;
                InitializeComponent();
                signaturePadView.HeightRequest = 200;
                signaturePadView.ClearTextColor = Color.White;

                o1 = new Frame { Content = signaturePadView, Margin = new Thickness(0, 15, 0, 5) };
                strDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                string strResult = DateTime.Now.ToString("yyyy-MM-dd");
                if (ToolbarItems.Count > 0)
                    Xamarin.Forms.DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);

                parent = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, Margin = new Thickness(10, 20, 5, 10) };
                o1.HasShadow = false;
                o1.CornerRadius = 0;
                o1.BorderColor = Color.LightGray;
                root.Children.Add(SuperLayout);
                SuperLayout.Children.Add(new ScrollView { Content = parent });
                SuperLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                StackLayout words = new StackLayout { Margin = new Thickness(15, 5, 20, 0) };

                Label lbl_heading_Esign = addElements.addLabels(AppResources.lbl_CGESign, "47b2e8", 25);
                lbl_heading_Esign.FontAttributes = FontAttributes.Bold;
                words.Children.Add(lbl_heading_Esign);

                Label lbl_CGDeviceHand = addElements.addLabels(AppResources.lbl_CGDeviceHand, "#808080", 15);
                lbl_CGDeviceHand.FontAttributes = FontAttributes.None;
                Label lbl_CGConform = addElements.addLabels(AppResources.lbl_CGConform, "#808080", 15);
                lbl_CGConform.FontAttributes = FontAttributes.None;
                buttonClear = addElements.addButtons(AppResources.btn_SignClear, "#ffffff", 20);
                buttonClear.BackgroundColor = Color.Gray;
                buttonClear.FontAttributes = FontAttributes.Bold;
                buttonClear.Margin = new Thickness(0, 5, 0, 0);
                buttonClear.Clicked += ButtonClear_Clicked;
                buttonClear.HeightRequest = 50;


                buttonAccept = addElements.addButtons(AppResources.btn_SignSave, "#ffffff", 20);
                buttonAccept.BackgroundColor = Color.FromHex("2A90CA");
                buttonAccept.FontAttributes = FontAttributes.Bold;
                buttonAccept.Margin = new Thickness(0, 5, 0, 0);
                buttonAccept.Clicked += ButtonAccept_Clicked;
                buttonAccept.HeightRequest = 50;

                buttonAccept.IsVisible = true;
                words.Children.Add(o1);
                words.Children.Add(lbl_CGConform);
                words.Children.Add(buttonClear);
                words.Children.Add(buttonAccept);

                //adding Layout
                parent.Children.Add(words);

                next.IsEnabled = true;
                next.TextColor = Color.Black;
            }
            catch (Exception ex1)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
            }
        }

        /// <summary>
        /// Asks the server whether the appointment is checked in by posting employee, session,
        /// client location and appointment ids to checkCheckedIn. Only response code 102 changes
        /// state: the check-in id is stored and next is toggled depending on whether a checkout
        /// time exists. Any other code only hides the overlay.
        /// </summary>
        public async Task CallServiceCheckedIn()
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "WS PatientCheckIn/isCheckedIn Called on CaregiverSign Screen", new Properties { { "User Email", Settings.Email } });
                // Loading overlay is shown before the request and hidden again on the success and
                // exception paths.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                using (HttpClient client = new HttpClient())
                {
                    // Form-encoded body. All three shift values come from the same
                    // shiftDetails_List entry at indexValue.
                    FormUrlEncodedContent formC = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string,string>("employeeId",Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string,string>("sessionId",Settings.SessionId),
                        new KeyValuePair<string,string>("clientLocationId",Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                        new KeyValuePair<string,string>("appointmentId",Shift_Summaries.shiftDetails_List[indexValue].appointmentId)
                    });
                    // EnsureSuccessStatusCode throws on a non-2xx reply, and the catch then
                    // tracks the error and hides the overlay.
                    HttpResponseMessage result = await client.PostAsync(baseUrl + checkCheckedIn, formC);
                    result.EnsureSuccessStatusCode();

                    string resultContent = await result.Content.ReadAsStringAsync();
                    JsonResponseGetClockStatus res = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(resultContent);
                    // A body without ResponseCode makes response null, so the Equals call below
                    // throws and the catch handles it.
                    string response = res.ResponseCode;
                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    // "102" is the same code that CallServiceUploadSign treats as a successful
                    // reply.
                    if (response.Equals("102"))
                    {
                        // checkInId is converted with ToString, so a null checkInId throws here
                        // and goes to the catch.
                        strCheckInId = res.checkInId.ToString();
                        Analytics.Client.Track(Settings.EmployeUUID, "Checkin id on caregiver sign screen",
                                new Properties
                                 { { "User Email", Settings.Email},{ "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },{"Response",res.ResponseMessage },{ "Response Code",res.ResponseCode },{ "Checkin Id",res.checkInId },{ "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation } }
                                );
                        // No checkout time means the shift is still open, so next stays enabled
                        // and black. A present checkout time disables it and turns it grey.
                        if (res.checkOutTime == null)
                        {
                            next.IsEnabled = true;
                            next.TextColor = Color.Black;
                        }
                        else
                        {
                            // The completion alert appears only when clockOutMessage has been set;
                            // next is disabled either way.
                            if (clockOutMessage == true)
                            {
                                await DisplayAlert(AppResources.alert_congratulations, "Your shift is completed,\n Clock-In Time - " + res.checkInTime + "\n Clock-Out Time - " + res.checkOutTime, "Ok");
                            }
                            next.IsEnabled = false;
                            next.TextColor = Color.Gray;
                        }
                        string strResult = DateTime.Now.ToString("yyyy-MM-dd");
                    }
                }
            }
            catch (Exception ex1)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
            }
        }

        /// <summary>
        /// Facility version of the status check. It posts facilityId instead of appointmentId to
        /// checkFacilityCheckedIn and otherwise applies the same 102 handling to strCheckInId and
        /// next. The overlay is shown before the try, so only failures inside the request path
        /// reach the overlay-hiding catch.
        /// </summary>
        public async Task CallServiceCheckedIn(string facId)
        {
            Analytics.Client.Track(Settings.EmployeUUID, "WS PatientCheckIn/isFacilityCheckedIn called on caregiver sign screen", new Properties { { "User Email", Settings.Email } });
            indicatorLayout.IsVisible = true;
            actIndicator2.IsRunning = true;
            actIndicator2.IsVisible = true;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    FormUrlEncodedContent formC = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string,string>("employeeId",Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string,string>("sessionId",Settings.SessionId),
                        new KeyValuePair<string,string>("clientLocationId",Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                        new KeyValuePair<string,string>("facilityId",facId)
                    });
                    HttpResponseMessage result = await client.PostAsync(baseUrl + checkFacilityCheckedIn, formC);
                    result.EnsureSuccessStatusCode();

                    string resultContent = await result.Content.ReadAsStringAsync();
                    JsonResponseGetClockStatus res = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(resultContent);
                    string response = res.ResponseCode;
                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    if (response.Equals("102"))
                    {
                        strCheckInId = res.checkInId.ToString();
                        Analytics.Client.Track(Settings.EmployeUUID, "Facility CheckIn Id on caregiver sign screen",
                                new Properties
                                 { { "User Email", Settings.Email},{ "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },{ "Response",res.ResponseMessage },{ "Response Code",res.ResponseCode },{ "Check In Id",res.checkInId },{ "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation } }
                                );
                        if (res.checkOutTime == null)
                        {
                            next.IsEnabled = true;
                            next.TextColor = Color.Black;
                        }
                        else
                        {
                            if (clockOutMessage == true)
                            {
                                // Uses a literal title here instead of the localised
                                // alert_congratulations resource used by the appointment version.
                                await DisplayAlert("Congratulations", "Your shift is completed,\n Clock-In Time - " + res.checkInTime + "\n Clock-Out Time - " + res.checkOutTime, "Ok");
                            }
                            next.IsEnabled = false;
                            next.TextColor = Color.Gray;
                        }
                        string strResult = DateTime.Now.ToString("yyyy-MM-dd");
                    }
                }
            }
            catch (Exception ex1)
            {
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                indicatorLayout.IsVisible = false;
                // The exception event carries the appointment id and client location along with
                // the stack trace, and it is tracked under its own event name.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception in checkFacilityCheckin WS on caregiver sign",
                        new Properties {
                            { "User Email", Settings.Email},{ "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Exception",ex1.StackTrace },{ "Exception Message",ex1.Message },{ "Client Location Id",Shift_Summaries.shiftDetails_List[indexValue].clientLocation }
                        }
                    );
            }
        }

        /// <summary>
        /// Toolbar handler that pushes the notification list onto this page's navigation stack.
        /// </summary>
        private void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex1)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
            }
        }

        /// <summary>
        /// Erases every stroke on the pad. After a successful save the Clear and Save buttons are
        /// disabled, so this cannot be reached from the UI at that point.
        /// </summary>
        private void ButtonClear_Clicked(object sender, EventArgs e)
        {
            try
            {
                signaturePadView.Clear();
                Analytics.Client.Track(Settings.EmployeUUID, "Caregiver Signature successfully cleared", new Properties { { "User Email", Settings.Email } });
            }
            catch (Exception ex1)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
            }
        }

        /// <summary>
        /// Save flow: track the click, show the overlay, render the pad as a PNG, then either
        /// upload and register it online or store it locally. A failure anywhere outside the inner
        /// offline try ends in the outer catch, which hides the overlay and shows a retry alert.
        /// </summary>
        private async void ButtonAccept_Clicked(object sender, EventArgs e)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Save Signature Click",
                    new Properties
                     {
                        { "Email", Settings.Email},
                        { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation },
                        { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId }
                     }
                    );
                // New arrays on each click, so values from an earlier attempt are not carried
                // over.
                strImagePath = new string[1];
                strImageSignClient = new string[1];
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                // Asks the pad for a PNG rendering; the using block disposes the stream when the
                // block exits.
                using (Stream signStream = await signaturePadView.GetImageStreamAsync(SignatureImageFormat.Png, true, true))
                {
                    // Size in thousands of bytes by integer division, for example 45,600 bytes
                    // gives 45; a null stream gives 0.
                    long signSize = (signStream?.Length ?? 0) / 1000;
                    // Point statistics: the total number of captured points, how many equal
                    // Point.Zero, and whether any point exists at all.
                    var points = signaturePadView.Points.ToArray();
                    var iBlank = points.Count();
                    var pBlank = points.Count(p => p == Point.Zero);
                    var HasSigned = points.Length != 0;
                    // When the pad yields no image stream, nothing is uploaded or stored, and the
                    // else branch below hides the loading overlay.
                    if (signStream != null)
                    {
                        // Only NetworkAccess.Internet counts as online; every other state,
                        // including constrained or local-only access, takes the offline branch.
                        if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                        {
                            // The upload returns a blob name, and blobImgURI is prepended to form
                            // the full URL. Settings.CaregiverSign then holds that URL and
                            // Settings.Cg_Sign_Id records which appointment it belongs to.
                            string strImgUrl = await BlobContainer.Instance.UploadSignatureAsync(signStream, ".png");
                            strImageSignClient[0] = blobImgURI + strImgUrl;
                            Settings.CaregiverSign = strImageSignClient[0];
                            Settings.Cg_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;

                            Analytics.Client.Track(Settings.EmployeUUID, "Signature Uploaded On Blob",
                                new Properties
                                 {
                                     { "Email", Settings.Email},
                                     { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation },
                                     { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId }
                                 }
                                );

                            // Builds an Image from the full URL now held in
                            // Settings.CaregiverSign.
                            imageSign = addElements.imageforCapture(Settings.CaregiverSign);

                            // These settings must be written before the upload call below, which
                            // sends Settings.CaregiverSign as signatureUrl along with the stored
                            // client signature and voice-record URLs.
                            imageSignature = strImgUrl;

                            // The register call clears the loading overlay itself once a response
                            // arrives. If it fails, its own handler clears the overlay.
                            await CallServiceUploadSign();
                        }
                        else
                        {
                            // Offline row keyed by the appointment and caregiver of the current
                            // shift.
                            Signature_Table objFormArray = new Signature_Table
                            {
                                AppointmentID = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                                CGUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID,
                            };

                            // Rows already saved for this appointment are scanned so that a stored
                            // client signature is kept on the new row; if several rows have one,
                            // the last one in the list wins.
                            var Sign = await dbOffline.GetSignatureData(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                            if (Sign.Count>0)
                            {
                                foreach (var data in Sign.ToList())
                                {
                                    if (data.ClientSignature != null)
                                    {
                                        objFormArray.ClientSignature = data.ClientSignature;
                                    }
                                }
                            }

                            try
                            {
                                // Copies the PNG into a MemoryStream that the platform IFileStore
                                // writes to disk. The file name is built from the appointment id,
                                // for example CaregiverSignature_A1.png for appointment A1.
                                MemoryStream Image = new MemoryStream();
                                signStream.CopyTo(Image);


                                var filePath = await DependencyService.Get<IFileStore>().Get_SavePath("CaregiverSignature_" + Shift_Summaries.shiftDetails_List[indexValue].appointmentId + ".png", Image);
                                // The row stores only the file name, not the full path returned by
                                // Get_SavePath.
                                objFormArray.CaregiverSignature = "CaregiverSignature_" + Shift_Summaries.shiftDetails_List[indexValue].appointmentId + ".png";
                                await dbOffline.AddSignature(objFormArray);
                                next.IsEnabled = true;
                                // Locks Save and Clear so the same signature is not stored twice,
                                // and enables next.
                                buttonAccept.IsEnabled = false;
                                buttonClear.IsEnabled = false;

                                imageSignature = objFormArray.CaregiverSignature;
                                // Mirrors the online path's settings, but Settings.CaregiverSign
                                // holds the local file name instead of a URL.
                                Settings.CaregiverSign = objFormArray.CaregiverSignature;
                                Settings.Cg_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                                indicatorLayout.IsVisible = false;
                                actIndicator2.IsRunning = false;
                                actIndicator2.IsVisible = false;
                                // Returns to the previous page once the local save completes.
                                Navigation.PopAsync();
                            }
                            catch (Exception)
                            {
                                // A failure while writing the file or the row only hides the
                                // overlay. No alert or analytics event is produced, and the user
                                // stays on this page with the buttons still enabled.
                                indicatorLayout.IsVisible = false;
                                actIndicator2.IsRunning = false;
                                actIndicator2.IsVisible = false;
                            }
                        }

                        // Disposes the stream explicitly; the enclosing using block also disposes
                        // it on exit.
                        signStream?.Dispose();
                    }
                    else
                    {
                        // No image stream means there is nothing to save, so the overlay is simply
                        // hidden.
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;
                    }
                }
            }
            catch (Exception ex1)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
                // Shown after the exception is tracked, so the user knows to sign and save again.
                await DisplayAlert(AppResources.alert_message, "The signature could not be saved. Please try again.", AppResources.alert_ok);
            }
        }

        /// <summary>
        /// Registers the caregiver signature URL, together with the client signature and
        /// voice-record URLs from Settings, with the server. It must run after
        /// Settings.CaregiverSign is set. Appointment shifts post to appointmentMiles and facility
        /// shifts post to saveFacilitySignature.
        /// </summary>
        public async Task CallServiceUploadSign()
        {

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Appointment body: miles is sent as an empty string and the client URLs are
                    // taken from Settings as they are.
                    FormUrlEncodedContent formC = new FormUrlEncodedContent(new[]
                        {
                        new KeyValuePair<string,string>("sessionId",Settings.SessionId),
                        new KeyValuePair<string,string>("appointmentId",Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                        new KeyValuePair<string,string>("caregiverUUID",Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string,string>("signatureUrl",Settings.CaregiverSign),
                        new KeyValuePair<string,string>("miles",""),
                        new KeyValuePair<string,string>("clientSignatureUrl",Settings.ClientSign),
                        new KeyValuePair<string,string>("clientAudioSignatureUrl",Settings.VoiceRecordURL),
                    });

                    // Default endpoint for appointment shifts; the facility branch below replaces
                    // both the endpoint and the body.
                    string strServiceName = Constants.appointmentMiles;

                    Analytics.Client.Track(Settings.EmployeUUID, "Appointment/addSignatureAndMiles WS Called on Caregiver Sign Screen",
                        new Properties {
                            { "User Email", Settings.Email},{ "IsFacilityShift",Options_Screen.isFacilityShift.ToString()??"" },{ "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                            { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation }
                        }
                    );
                    // Facility shifts send facilityId (facShiftId) instead of appointmentId and
                    // leave out miles.
                    if (Options_Screen.isFacilityShift)
                    {
                        strServiceName = Constants.saveFacilitySignature;
                        formC = new FormUrlEncodedContent(new[]
                        {
                        new KeyValuePair<string,string>("sessionId",Settings.SessionId),
                        new KeyValuePair<string,string>("facilityId",facShiftId),
                        new KeyValuePair<string,string>("caregiverUUID",Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string,string>("signatureUrl",Settings.CaregiverSign),
                        new KeyValuePair<string,string>("clientSignatureUrl",Settings.ClientSign),
                        new KeyValuePair<string,string>("clientAudioSignatureUrl",Settings.VoiceRecordURL),
                    });
                    }
                    HttpResponseMessage result = await client.PostAsync(baseUrl + strServiceName, formC);
                    result.EnsureSuccessStatusCode();

                    string resultContent = await result.Content.ReadAsStringAsync();
                    JsonResponseGetClockStatus res = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(resultContent);
                    // This assumes the body deserializes to an object with a ResponseCode. If
                    // either is null, the exception is caught below, which hides the overlay.
                    string response = res.ResponseCode;

                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    // Code 102 locks the Save and Clear buttons, pops this page and confirms
                    // success. Code 104 is only tracked. Any other code leaves the page as it is,
                    // with the overlay already hidden.
                    if (response.Equals("102"))
                    {
                        next.IsEnabled = true;
                        buttonAccept.IsEnabled = false;
                        buttonClear.IsEnabled = false;
                        // The pop is started before the success alert is awaited.
                        Navigation.PopAsync();
                        await DisplayAlert(AppResources.alert_message, AppResources.pastvisit_addSignSuccess, AppResources.alert_ok);
                        Analytics.Client.Track(Settings.EmployeUUID, "Signature Uploaded.",
                            new Properties
                             {
                                 { "User Email", Settings.Email},
                                 { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                                 { "Response", res.ResponseMessage },{ "Response Code", res.ResponseCode },
                                 { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation }
                             }
                            );
                    }
                    else if (response.Equals("104"))
                    {
                        Analytics.Client.Track(Settings.EmployeUUID, "Getting 104 in uploading signature WS on Caregiver Sign Screen",
                            new Properties
                             {
                                { "User Email", Settings.Email},
                                { "Appointment Id", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                                { "Response", res.ResponseMessage },
                                { "Response Code", res.ResponseCode },
                                { "Client Location Id", Shift_Summaries.shiftDetails_List[indexValue].clientLocation },
                                { "Function","CallServiceUploadSign" }

                            }
                        );
                    }
                }
            }
            catch (Exception ex1)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties
                    {
                        {"Exception ",ex1.StackTrace },
                        {"Exception Message ",ex1.Message },
                        {"Exception Class ","CaregiverSign" }
                    });
                // Shown after tracking so the user can retry; the Save and Clear buttons stay
                // enabled on this path.
                await DisplayAlert(AppResources.alert_message, "The signature could not be registered. Please try again.", AppResources.alert_ok);
            }
        }
    }
}
