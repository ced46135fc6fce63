/*
 * Builds a carousel page for capturing a signature at the end of a shift. Its only child page
 * holds a review checkbox, a signature pad and Clear, Save and "not able to sign" buttons. Ticking
 * the review checkbox reveals the pad and buttons. Save or NEXT exports the strokes as a PNG.
 * Online, the PNG is uploaded to blob storage; offline, it is written to a local file and recorded
 * in the local database. Either way the result goes into Utils.Settings.ClientSign and Cl_Sign_Id,
 * keyed by the appointment at indexValue in Shift_Summaries.shiftDetails_List, and then the page
 * pops. The two main constructors build the same layout with client or facility titles, and every
 * handler reports exceptions to Segment analytics instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Models;
using CareWorker.Models.OtherModels;
using CareWorker.Resources;
using CareWorker.Utils;
using CareWorker.Views.Home;

using Newtonsoft.Json;
using Segment;
using Segment.Model;
using SignaturePad.Forms;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    public partial class Client_Signature : CarouselPage
    {
        /// <summary>
        /// Factory for the labels, buttons, switch and image built in code; the constructors call
        /// it with a resource string, a hex colour and a font size.
        /// </summary>
        AddElements addElements = new AddElements();
        StackLayout parent;
        /// <summary>
        /// Spinner that Next_Tapped swaps in as the whole page content while saving. Every exit
        /// path from Next_Tapped puts SuperLayout back.
        /// </summary>
        ActivityIndicator actIndicator2 = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HeightRequest = 50, WidthRequest = 50, HorizontalOptions = LayoutOptions.Center };

        TapGestureRecognizer replied = new TapGestureRecognizer();
        TapGestureRecognizer nextTapped = new TapGestureRecognizer();
        TapGestureRecognizer backTapped = new TapGestureRecognizer();
        TapGestureRecognizer checkedReviewTapped = new TapGestureRecognizer();
    
        /// <summary>
        /// Pad whose strokes Next_Tapped exports as a PNG stream; ButtonClear_Clicked wipes it.
        /// </summary>
        SignaturePadView signaturePadView = new SignaturePadView();
        Button buttonClear, buttonAccept, buttonNotAble;
        /// <summary>
        /// Both arrays are reallocated with a single slot on every Next_Tapped, so nothing carries
        /// over between taps.
        /// </summary>
        string[] strImagePath;
        string[] strImageSignClient;
        /// <summary>
        /// Filled only by CallServiceCheckedIn when the service answers with response code "102";
        /// otherwise it keeps its previous value.
        /// </summary>
        String strClockoutTime = "";
        /// <summary>
        /// Created, hidden, only by the facility constructor.
        /// </summary>
        Switch Switch1;
        CheckBox checkReview;
        /// <summary>
        /// Replaced by addElements.imageforCapture with the uploaded signature URL on the online
        /// save path.
        /// </summary>
        Image imageSign = new Image();
        /// <summary>
        /// The carousel's single page; its Content alternates between SuperLayout (the form) and
        /// actIndicator2 (the spinner).
        /// </summary>
        ContentPage content = new ContentPage();
        StackLayout SuperLayout = new StackLayout()
        {
            Orientation = StackOrientation.Vertical
        };

        /// <summary>
        /// Frame wrapping the signature pad; it stays hidden until the review checkbox is ticked.
        /// </summary>
        Frame o1;
        Frame o2;
        Frame o3;
        Frame o4;
        /// <summary>
        /// Index into Shift_Summaries.shiftDetails_List. It must point at an existing entry,
        /// because the save and "not able" paths read that entry's appointmentId.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Set only by the two-argument constructor; otherwise it stays an empty string.
        /// </summary>
        string facShiftId = "";
        /// <summary>
        /// Confirmation text shown and hidden together with the pad and buttons.
        /// </summary>
        Label lblConfirm;
        
        /// <summary>
        /// Only loads the XAML. None of the code-built layout, fields or handlers are set up here,
        /// so fields such as o1 and buttonAccept remain null.
        /// </summary>
        public Client_Signature()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the client-signature variant of the page. The facility constructor below repeats
        /// these steps with different titles.
        /// </summary>
        public Client_Signature(int indexValue)
        {
            try
            {
                // The local database manager is needed only by the offline branch of Next_Tapped.
                dbOffline = DBConnection.DefaultManager;
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();

                this.indexValue = indexValue;

                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Client Sign Screen", new Segment.Model.Properties().Add("type", "Caregiver App"));

                // The same recognizer instances are attached to the labels further down, so these
                // subscriptions decide what tapping Back, NEXT and the review label does.
                nextTapped.Tapped += Next_Tapped;
                backTapped.Tapped += Back_Tapped;
                checkedReviewTapped.Tapped += CheckedReviewTapped_Tapped;
                
                signaturePadView.HeightRequest = 200;
                signaturePadView.ClearTextColor = Color.White;

                // The pad sits inside a hidden frame so that CheckReview_CheckedChanged can show
                // or hide it as one unit.
                o1 = new Frame
                {
                    Content = signaturePadView,
                    Margin = new Thickness(0, 15, 0, 5),
                    IsVisible = false
                };

                parent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(10, 20, 5, 10)
                };
                o1.HasShadow = false;
                o1.CornerRadius = 0;
                o1.BorderColor = Color.LightGray;

                // Nesting is content → SuperLayout → ScrollView → parent. Keeping SuperLayout in a
                // field lets Next_Tapped restore it after showing the spinner.
                content.Content = SuperLayout;

                SuperLayout.Children.Add(new ScrollView()
                {
                    Content = parent
                });

                // The carousel gets exactly one child page, so the user never swipes between
                // pages.
                Children.Add(content);

                // This local stack holds the title, checkbox row, pad and buttons; it shadows the
                // o2 field.
                StackLayout o2 = new StackLayout
                {
                    Margin = new Thickness(15, 5, 20, 0),

                };

                Label title = addElements.addLabels(AppResources.lbl_ClientESign, "47b2e8", 25);
                title.FontAttributes = FontAttributes.Bold;
                o2.Children.Add(title);
                Label subTitle = addElements.addLabels(AppResources.lbl_CGDeviceHand, "#808080", 15);
                subTitle.FontAttributes = FontAttributes.None;
                o2.Children.Add(subTitle);

                // Now Client Review Check Box
                StackLayout o5 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                // Its CheckedChanged handler controls the visibility of the pad, the confirmation
                // label and all three buttons.
                checkReview = new CheckBox
                {
                    Color = Color.FromHex("#393f4d"),
                    Visual = VisualMarker.Material
                };
                o5.Children.Add(checkReview);
                checkReview.CheckedChanged += CheckReview_CheckedChanged;

                Label clientReview = addElements.addLabels(AppResources.lbl_ClientReview, "#808080", 15);
                clientReview.FontAttributes = FontAttributes.None;
                o5.Children.Add(clientReview);
                clientReview.VerticalTextAlignment = TextAlignment.Center;
                clientReview.HorizontalTextAlignment = TextAlignment.Center;
                // Tapping the label text toggles the checkbox too, through
                // CheckedReviewTapped_Tapped.
                clientReview.GestureRecognizers.Add(checkedReviewTapped);

                o2.Children.Add(o5);

                lblConfirm = addElements.addLabels(AppResources.lbl_CGConform, "#808080", 15);
                lblConfirm.FontAttributes = FontAttributes.None;
                lblConfirm.IsVisible = false;

                // Starts hidden, like every control below it, until the review checkbox is ticked.
                buttonClear = addElements.addButtons(AppResources.btn_SignClear, "#ffffff", 20);
                buttonClear.BackgroundColor = Color.Gray;
                buttonClear.FontAttributes = FontAttributes.Bold;
                buttonClear.Margin = new Thickness(0, 5, 0, 0);
                buttonClear.Clicked += ButtonClear_Clicked;
                buttonClear.HeightRequest = 50;
                buttonClear.IsVisible = false;

                // Lets the shift finish without a drawn signature; see ButtonNotAble_Clicked.
                buttonNotAble = addElements.addButtons(AppResources.lbl_NotAbleSign, "#ffffff", 20);
                buttonNotAble.BackgroundColor = Color.Red;
                buttonNotAble.FontAttributes = FontAttributes.Bold;
                buttonNotAble.Margin = new Thickness(0, 5, 0, 0);
                buttonNotAble.HeightRequest = 50;
                buttonNotAble.Clicked += ButtonNotAble_Clicked;
                buttonNotAble.IsVisible = false;

                // NEXT Button 

                StackLayout o6 = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                // Back link, bottom left; its tap pops the page.
                Label l1 = addElements.addLabels(AppResources.lbl_Back, "#000000", 20);
                l1.HorizontalOptions = LayoutOptions.Start;
                l1.Margin = new Thickness(25, 0, 0, 10);
                l1.VerticalTextAlignment = TextAlignment.Center;
                l1.GestureRecognizers.Add(backTapped);

                // The NEXT link shares Next_Tapped with the Save button, so both trigger the same
                // save logic.
                Label l2 = addElements.addLabels(AppResources.lbl_NEXT, "#000000", 20);
                l2.HorizontalOptions = LayoutOptions.EndAndExpand;
                l2.VerticalTextAlignment = TextAlignment.Center;
                l2.Margin = new Thickness(0, 0, 25, 10);
                l2.GestureRecognizers.Add(nextTapped);

                buttonAccept = addElements.addButtons(AppResources.btn_Save, "#ffffff", 20);
                buttonAccept.BackgroundColor = Color.FromHex("#393f4d");
                buttonAccept.FontAttributes = FontAttributes.Bold;
                buttonAccept.Margin = new Thickness(0, 5, 0, 0);
                // Save runs the same Next_Tapped as the NEXT label; there is no separate save
                // handler.
                buttonAccept.Clicked += Next_Tapped;
                buttonAccept.IsVisible = false;

                // Vertical order: pad, confirmation, Clear, Not able, Save. The facility
                // constructor swaps the last two.
                o2.Children.Add(o1);
                o2.Children.Add(lblConfirm);
                o2.Children.Add(buttonClear);
                o2.Children.Add(buttonNotAble);
                o2.Children.Add(buttonAccept);
                parent.Children.Add(o2);

                o6.Children.Add(l1);
                o6.Children.Add(l2);

                // The row's EndAndExpand vertical option pushes Back and NEXT to the bottom of the
                // scrolled content.
                parent.Children.Add(o6);
            }
            catch (Exception e)
            {
                // A failure here is only reported, so the page may show with a partly built
                // layout.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", e.StackTrace)
                                                                                                             .Add("Exception Message ", e.Message)
                                                                                                             .Add("Exception Class ", "Client_Signature"));
            }
        }

        /// <summary>
        /// Shows or hides the pad frame, the confirmation label and the three buttons as one group.
        /// Hiding does not clear the pad, so strokes drawn before unticking are still there when it
        /// is ticked again.
        /// </summary>
        private void CheckReview_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value == true)
            {
                o1.IsVisible = true;
                buttonAccept.IsVisible = true;
                buttonClear.IsVisible = true;
                buttonNotAble.IsVisible = true;
                lblConfirm.IsVisible = true;
            }
            else
            {
                o1.IsVisible = false;
                buttonAccept.IsVisible = false;
                buttonClear.IsVisible = false;
                buttonNotAble.IsVisible = false;
                lblConfirm.IsVisible = false;
            }

        }

        /// <summary>
        /// Flips IsChecked; that change raises CheckedChanged, so visibility is updated through
        /// CheckReview_CheckedChanged rather than here.
        /// </summary>
        private void CheckedReviewTapped_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (checkReview.IsChecked == true)
                {
                    checkReview.IsChecked = false;
                }
                else
                {
                    checkReview.IsChecked = true;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Assigned from DBConnection.DefaultManager in the constructors and used by Next_Tapped
        /// when the device has no internet access.
        /// </summary>
        DBConnection dbOffline;

        /// <summary>
        /// Builds the facility-manager variant: facility title and subtitle, facShiftId stored, and
        /// a hidden switch added. Otherwise the behaviour matches the client constructor.
        /// </summary>
        public Client_Signature(string facShiftId, int indexValue)
        {
            
            try
            {
                // Assigned before InitializeComponent, in the same order as the client
                // constructor.
                dbOffline = DBConnection.DefaultManager;
                this.facShiftId = facShiftId;
                this.indexValue = indexValue;
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();

                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Client Sign Screen", new Segment.Model.Properties().Add("type", "Caregiver App"));

                nextTapped.Tapped += Next_Tapped;
                backTapped.Tapped += Back_Tapped;
                checkedReviewTapped.Tapped += CheckedReviewTapped_Tapped;

                signaturePadView.HeightRequest = 200;
                signaturePadView.ClearTextColor = Color.White;

                o1 = new Frame
                {
                    Content = signaturePadView,
                    Margin = new Thickness(0, 15, 0, 5),
                    IsVisible = false
                };

                parent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(10, 20, 5, 10)
                };
                o1.HasShadow = false;
                o1.CornerRadius = 0;
                o1.BorderColor = Color.LightGray;

                content.Content = SuperLayout;

                SuperLayout.Children.Add(new ScrollView()
                {
                    Content = parent
                });

                Children.Add(content);

                StackLayout o2 = new StackLayout
                {
                    Margin = new Thickness(15, 5, 20, 0),

                };

                // Only these two labels and the extra switch differ from the client layout; the
                // checkbox, pad and buttons are identical.
                Label title = addElements.addLabels(AppResources.lbl_FacilityMSign, "47b2e8", 25);
                title.FontAttributes = FontAttributes.Bold;
                o2.Children.Add(title);
                Label subTitle = addElements.addLabels(AppResources.lbl_FacilityCareSign, "#808080", 15);
                subTitle.FontAttributes = FontAttributes.None;
                o2.Children.Add(subTitle);

                // Now Client Review Check Box
                StackLayout o5 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                checkReview = new CheckBox
                {
                    Color = Color.FromHex("#393f4d"),
                    Visual = VisualMarker.Material
                };

                o5.Children.Add(checkReview);
                checkReview.CheckedChanged += CheckReview_CheckedChanged;

                Label clientReview = addElements.addLabels(AppResources.lbl_ClientReview, "#808080", 15);
                clientReview.FontAttributes = FontAttributes.None;
                o5.Children.Add(clientReview);
                clientReview.VerticalTextAlignment = TextAlignment.Center;
                clientReview.HorizontalTextAlignment = TextAlignment.Center;
                clientReview.GestureRecognizers.Add(checkedReviewTapped);

                o2.Children.Add(o5);


                lblConfirm = addElements.addLabels(AppResources.lbl_CGConform, "#808080", 15);
                lblConfirm.FontAttributes = FontAttributes.None;
                lblConfirm.IsVisible = false;

                buttonClear = addElements.addButtons(AppResources.btn_SignClear, "#ffffff", 20);
                buttonClear.BackgroundColor = Color.Gray;
                buttonClear.FontAttributes = FontAttributes.Bold;
                buttonClear.Margin = new Thickness(0, 5, 0, 0);
                buttonClear.Clicked += ButtonClear_Clicked;
                buttonClear.HeightRequest = 50;
                buttonClear.IsVisible = false;

                buttonNotAble = addElements.addButtons(AppResources.lbl_NotAbleSign, "#ffffff", 20);
                buttonNotAble.BackgroundColor = Color.Red;
                buttonNotAble.FontAttributes = FontAttributes.Bold;
                buttonNotAble.Margin = new Thickness(0, 5, 0, 0);
                buttonNotAble.HeightRequest = 50;
                buttonNotAble.Clicked += ButtonNotAble_Clicked;
                buttonNotAble.IsVisible = false;

                // The switch is created hidden.
                Switch1 = addElements.addSwitch();
                Switch1.IsVisible = false;



                // NEXT Button 

                StackLayout o6 = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                Label l1 = addElements.addLabels(AppResources.lbl_Back, "#000000", 20);
                l1.HorizontalOptions = LayoutOptions.Start;
                l1.Margin = new Thickness(25, 0, 0, 10);
                l1.VerticalTextAlignment = TextAlignment.Center;
                l1.GestureRecognizers.Add(backTapped);

                Label l2 = addElements.addLabels(AppResources.lbl_NEXT, "#000000", 20);
                l2.HorizontalOptions = LayoutOptions.EndAndExpand;
                l2.VerticalTextAlignment = TextAlignment.Center;
                l2.Margin = new Thickness(0, 0, 25, 10);                    
                l2.GestureRecognizers.Add(nextTapped);

                buttonAccept = addElements.addButtons(AppResources.btn_Save, "#ffffff", 20);
                buttonAccept.BackgroundColor = Color.FromHex("#393f4d");
                buttonAccept.FontAttributes = FontAttributes.Bold;
                buttonAccept.Margin = new Thickness(0, 5, 0, 0);
                buttonAccept.Clicked += Next_Tapped;
                buttonAccept.IsVisible = false;

                o2.Children.Add(o1);
                o2.Children.Add(lblConfirm);
                o2.Children.Add(buttonClear);
                // Here Save comes before Not able; the client constructor lists them the other way
                // round.
                o2.Children.Add(buttonAccept);
                o2.Children.Add(buttonNotAble);
                parent.Children.Add(o2);

                o6.Children.Add(l1);
                o6.Children.Add(l2);

                parent.Children.Add(o6);
            }
            catch (Exception e)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", e.StackTrace)
                                                                                                             .Add("Exception Message ", e.Message)
                                                                                                             .Add("Exception Class ", "Client_Signature"));
            }
        }

        /// <summary>
        /// Replaces the whole application main page with a new navigation stack rooted at HomePage,
        /// which discards every page pushed before it.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };


            }
            catch (Exception t)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", t.StackTrace)
                                                                                                              .Add("Exception Message ", t.Message)
                                                                                                              .Add("Exception Class ", "Client_Signature"));
            }
        }

        /// <summary>
        /// Records the marker text "No Sign" as the client signature for the current appointment,
        /// tells the user, and returns to the previous page. No image is produced or stored.
        /// </summary>
        async void ButtonNotAble_Clicked(object sender, EventArgs e)
        {
            try
            {
                Utils.Settings.ClientSign = "No Sign";
                // Pairs the marker with the appointment, just as the save path does, so later code
                // can match ClientSign to a shift.
                Utils.Settings.Cl_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;

                await DisplayAlert(AppResources.alert_message, AppResources.alert_clientsignature_notAble, AppResources.alert_ok);
                await Navigation.PopAsync();

                // The tracking event is sent only after the alert is dismissed and the pop has
                // finished.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Client is not able to sign Button Press", new Segment.Model.Properties().Add("User Email", Utils.Settings.Email));

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", ex.StackTrace)
                                                                                                              .Add("Exception Message ", ex.Message)
                                                                                                              .Add("Exception Class ", "Client_Signature"));
            }
        }

        void ButtonClear_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Wipes the pad strokes only; any value already stored in
                // Utils.Settings.ClientSign stays as it is.
                signaturePadView.Clear();
            }
            catch (Exception t)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", t.StackTrace)
                                                                                                            .Add("Exception Message ", t.Message)
                                                                                                            .Add("Exception Class ", "Client_Signature"));
            }
        }

        void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The pop is started but not awaited.
                Navigation.PopAsync();
            }
            catch (Exception t)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", t.StackTrace)
                                                                                                            .Add("Exception Message ", t.Message)
                                                                                                            .Add("Exception Class ", "Client_Signature"));
            }
        }

        // Define a class to hold data from the response.
        class JsonResponseGetClockOutTime
        {
            /// <summary>
            /// ResponseCode arrives as a string and is compared with "102" in CallServiceCheckedIn.
            /// Newtonsoft maps JSON keys to these property names without regard to case.
            /// </summary>
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public string checkOutTime { get; set; }
            public string checkInId { get; set; }

        }

        // Define a class to hold data from the response.
        class JsonResponseGetClockStatus
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public string checkOutTime { get; set; }
            public string checkInId { get; set; }

        }

        /// <summary>
        /// Saves the drawn signature. It exports the pad as a PNG and shows a spinner. With
        /// internet access it uploads the PNG and stores the resulting URL; without it, it writes
        /// the PNG to a local file and adds a Signature_Table row. In both cases
        /// Utils.Settings.ClientSign and Cl_Sign_Id are set. It then either warns and returns to
        /// the form, or confirms and pops the page.
        /// </summary>
        async void Next_Tapped(object sender, EventArgs e)
        {

            try
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Button Next Clicked on Clint Signature Screen", new Segment.Model.Properties().Add("User Email", Utils.Settings.Email));
               
                

                // Fresh single-slot arrays for each tap; only slot 0 of strImageSignClient is used
                // below.
                strImagePath = new string[1];
                strImageSignClient = new string[1];

                // A null stream is treated below as "no signature". The using block disposes the
                // stream after the branches finish.
                using (var image = await signaturePadView.GetImageStreamAsync(SignatureImageFormat.Png))
                {
                    // Size in whole kilobytes by integer division: a 25,600-byte PNG gives 25; a
                    // null stream gives 0.
                    var lenghtSign = (image?.Length ?? 0) / 1000;
                    
                    actIndicator2.IsRunning = true;
                    actIndicator2.IsVisible = true;
                    // The spinner replaces the whole form, so the pad and buttons cannot be tapped
                    // again while the upload or local save runs.
                    content.Content = actIndicator2;

                    var points = signaturePadView.Points.ToArray();
                    var count = points.Count();
                    var zeroCount = points.Count(p => p == Point.Zero);

                    bool hasPoints = points.Length != 0;


                    if (image != null)
                    {
                        // Only full Internet access takes the upload path; any other NetworkAccess
                        // value falls through to the offline branch.
                        if(Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                        {
                            // The upload returns a path, which is appended to Constants.blobImgURI
                            // to build the URL kept in settings.
                            var imageFilePath_Caregiver = await BlobContainer.Instance.UploadSignatureAsync(image, ".png");

                            strImageSignClient[0] = Constants.blobImgURI + imageFilePath_Caregiver;

                            Utils.Settings.ClientSign = strImageSignClient[0];

                            Utils.Settings.Cl_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                            imageSign = addElements.imageforCapture(Utils.Settings.ClientSign);
                        }
                        else
                        {
                            // The offline record is keyed by the appointment so it can be matched
                            // to the shift later.
                            Signature_Table clientSign = new Signature_Table
                            {
                                AppointmentID = Shift_Summaries.shiftDetails_List[indexValue].appointmentId
                            };
                            MemoryStream ms = new MemoryStream();
                            // Copies the whole PNG into memory so the file-store service can write
                            // it out.
                            image.CopyTo(ms);

                            // The file name is derived from the appointment: appointment "A17"
                            // gives "ClientSignature_A17.png". Saving again for the same
                            // appointment reuses the same name.
                            await DependencyService.Get<Interfaces.IFileStore>().Get_SavePath($"ClientSignature_{Shift_Summaries.shiftDetails_List[indexValue].appointmentId}.png", ms);

                            // The row stores only the file name, not a full path or URL.
                            clientSign.ClientSignature = $"ClientSignature_{Shift_Summaries.shiftDetails_List[indexValue].appointmentId}.png";
                            var signatureData = await dbOffline.GetSignatureData(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                            // Copies the caregiver signature and voice URL from existing rows for
                            // this appointment whose ClientSignature is not null, so adding the
                            // new row keeps them. When several rows match, the last one wins.
                            if (signatureData.Count > 0)
                            {
                                foreach (Signature_Table i in signatureData.ToList())
                                {
                                    if (i.ClientSignature != null)
                                    {
                                        clientSign.CaregiverSignature = i.CaregiverSignature;
                                        clientSign.VoiceUrl = i.VoiceUrl;
                                    }
                                }
                            }
                            await dbOffline.AddSignature(clientSign);

                            // Offline, ClientSign holds the local file name rather than a blob
                            // URL.
                            Utils.Settings.ClientSign = clientSign.ClientSignature;
                            Utils.Settings.Cl_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;

                        }


                    }

                    // A null stream, or an empty ClientSign after the branches, counts as no
                    // signature: the user gets a warning and the form comes back without leaving
                    // the page.
                    if (image == null || Utils.Settings.ClientSign.Equals(""))
                    {
                        await DisplayAlert(AppResources.alert_alert, AppResources.alert_clientsignature_facSignWarn, AppResources.alert_ok);
                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;
                        content.Content = SuperLayout;
                    }
                    else
                    {
                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;
                        content.Content = SuperLayout;
                        // Explicit early dispose; the enclosing using disposes it again when the
                        // block ends.
                        image?.Dispose();


                        // Options_Screen.isFacilityShift picks the facility or the client success
                        // message; the pop that follows is the same either way.
                        if (Options_Screen.isFacilityShift == true)
                        {
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_clientsignature_facSignSuccess, AppResources.alert_ok);
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_clientsignature_clSignSuccess, AppResources.alert_ok);
                        }
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Restores the form so the page is never left stuck on the spinner after a
                // failure.
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                content.Content = SuperLayout;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception in Next Clicked on Client Sign Screen", new Segment.Model.Properties().Add("User Email", Utils.Settings.Email)
                                                                                                                                                     .Add("Exception Message", ex.Message)
                                                                                                                                                     .Add("Exception", ex.StackTrace));
            }

        }

        /// <summary>
        /// Posts the employee, session, client location and appointment of the current shift as
        /// form fields to the check-in endpoint. A non-success HTTP status throws from
        /// EnsureSuccessStatusCode and lands in the catch. Only response code "102" updates
        /// strClockoutTime; any other code leaves it unchanged.
        /// </summary>
        public async Task CallServiceCheckedIn()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // This local variable shadows the page's content field inside the method.
                    var content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("employeeId", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string, string>("sessionId", Utils.Settings.SessionId),
                        new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),
                        new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                       });
                    var result = await client.PostAsync(Constants.baseUrl + Constants.checkCheckedIn, content);
                    result.EnsureSuccessStatusCode();

                    var contents = await result.Content.ReadAsStringAsync();
                    var jsonResponseClockOutTime = JsonConvert.DeserializeObject<JsonResponseGetClockOutTime>(contents);
                    // Throws inside the try, and is reported, if the body deserializes to null or
                    // lacks a ResponseCode.
                    if (jsonResponseClockOutTime.ResponseCode.Equals("102"))
                    {
                        strClockoutTime = jsonResponseClockOutTime.checkOutTime.ToString();
                    }
                }
            }
            catch (Exception t)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", t.StackTrace)
                                                                                                            .Add("Exception Message ", t.Message)
                                                                                                            .Add("Exception Class ", "Client_Signature"));
            }
        }

        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                // Pushes the notification form onto the current navigation stack, above this page.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception t)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties().Add("Exception ", t.StackTrace)
                                                                                                            .Add("Exception Message ", t.Message)
                                                                                                            .Add("Exception Class ", "Client_Signature"));
            }
        }
    }
}
