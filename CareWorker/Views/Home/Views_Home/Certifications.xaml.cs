/*
 * Loads the certificates for the employee held in Settings, draws one bordered card per
 * certificate, and lets the user attach a photo to each before posting the whole list back.
 * GetAllCertificates fills the page-wide cg_certi list and CertificatesGrid in the same order, so
 * a card's row, its upload button's ClassId and the list index all point at one certificate.
 * Certification_BtnClicked lets the user pick a gallery or camera image, waits for the byte[]
 * ImageSelected message, uploads it to blob storage and writes the URL into cg_certi.
 * ReadyBtn_Clicked then sends cg_certi to the save endpoint, while btnImg_Clicked fills an overlay
 * with per-agency approval status that remindLater hides.
 */
using System;
using System.Collections.Generic;
using CareWorker.Interfaces;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using CareWorker.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CareWorker.Utils;
using CareWorker.Resources;
using System.Threading.Tasks;
using System.Linq;
using System.IO;

namespace CareWorker.Views.Home.Views_Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Certifications : ContentPage
    {
        /// <summary>
        /// Holds the certificates as last loaded, in card order. Upload handlers edit entries by
        /// index and ReadyBtn_Clicked posts the whole list, so it stays empty if loading fails or
        /// returns no list, and a save then sends an empty array.
        /// </summary>
        List<CG_GetCertificates> cg_certi = new List<CG_GetCertificates>();

        public Certifications()
        {
            InitializeComponent();
            // Not awaited: the constructor returns at once and the cards appear when the response
            // arrives. GetAllCertificates catches its own exceptions, so none reach this point.
            GetAllCertificates();
        }

        async Task GetAllCertificates()
        {
            try
            {
                // Shows the loading overlay; it is hidden again after the request, either at the
                // end of the try body or in the catch.
                stackFrame.IsVisible = true;
                using (HttpClient cl = new HttpClient())
                {
                    var sendEmail = "application/json";
                    JObject all_cert = new JObject();
                    all_cert.Add("jwtToken", Settings.SessionId);
                    all_cert.Add("uuid", Settings.EmployeUUID);

                    HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + Constants.getcgAllCertificates, new StringContent(all_cert.ToString(), System.Text.Encoding.UTF8, sendEmail));
                    // A non-success HTTP status throws here and goes to the catch, which hides the
                    // overlay and logs, leaving the grid empty.
                    response.EnsureSuccessStatusCode();
                    var res = await response.Content.ReadAsStringAsync();
                    JsonResponseGetCertification responseJSON = JsonConvert.DeserializeObject<JsonResponseGetCertification>(res);
                    string s = responseJSON.ResponseCode;

                    // Every completed call sends the raw response text, its code and message, and
                    // the endpoint name to Segment analytics, whatever the code.
                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                    { {"Response",res},{"Response Code",s },{"Response Message",responseJSON.ResponseMessage },{ "WS",Constants.getcgAllCertificates } });

                    // Only code "102" draws cards; any other code, or a null certificateList,
                    // leaves the page blank and cg_certi unchanged.
                    if (s == "102")
                    {
                        if (responseJSON.certificateList != null)
                        {
                            cg_certi = responseJSON.certificateList.ToList();
                            // i is both the row in CertificatesGrid and the index into cg_certi.
                            // The two match because cards are added in the same order as the list
                            // copied above.
                            int i = 0;

                            foreach (CG_GetCertificates c in responseJSON.certificateList)
                            {
                                Frame frame = new Frame()
                                {
                                    BorderColor = Color.FromHex("#393f4d"),
                                    HasShadow = false,
                                    Padding = 10,
                                };
                                // Places the card in column 0, row i. btnImg_Clicked later
                                // recovers the list index with CertificatesGrid.Children.IndexOf,
                                // which equals i as long as the cards are the grid's only
                                // children.
                                CertificatesGrid.Children.Add(frame, 0, i);
                                StackLayout subLayout = new StackLayout();
                                frame.Content = subLayout;

                                Label certi = new Label()
                                {
                                    FontSize = 18,
                                    Text = c.Certification,
                                    TextColor=Color.FromHex("#393f4d"),
                                    FontAttributes=FontAttributes.Bold
                                };

                                subLayout.Children.Add(certi);

                                // Inner grid of one row: column 0 holds the upload button, column
                                // 1 the document thumbnail and column 2 the approval icon.
                                // Certification_BtnClicked reads Children[1] and Children[2] of
                                // this grid, so the three Add calls below must keep this order.
                                Grid grd = new Grid();

                                // Tablets get three fixed 150-unit columns. Phones get two
                                // 100-unit columns, with the status icon taking the remaining
                                // width.
                                if (Device.Idiom.Equals(TargetIdiom.Tablet))
                                {
                                    grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = 150 });
                                    grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = 150 });
                                    grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = 150 });
                                    grd.RowDefinitions.Add(new RowDefinition() { Height = 70 });

                                }
                                else
                                {
                                    grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });
                                    grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });
                                    grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                                    grd.RowDefinitions.Add(new RowDefinition() { Height = 70 });                                  
                                }
                                subLayout.Children.Add(grd);                       

                                Button b = new Button()
                                {
                                    Margin = new Thickness(10, 10, 0, 10),
                                    Text = AppResources.btn_Upload,
                                    TextColor = Color.FromHex("#393f4d"),
                                    BackgroundColor = Color.White,
                                    FontAttributes = FontAttributes.Bold,
                                    BorderWidth = 0.5,
                                    ClassId = i.ToString()??"",
                                    BorderColor = Color.FromHex("#393f4d")
                                };
                                b.Clicked += Certification_BtnClicked;

                                grd.Children.Add(b,0,0);

                                //image
                                Image img = new Image()
                                {
                                    HeightRequest = 50,
                                    WidthRequest = 50,
                                };
                                grd.Children.Add(img,1,0);

                                //pending image
                                Image pendingImg = new Image()
                                {
                                    HeightRequest = 50,
                                    WidthRequest = 50,
                                    Source = "pending.png"
                                };


                                // A stored document switches the button to the filled "Update"
                                // style and shows the document as a thumbnail. With no document,
                                // both images are hidden and only the upload button shows.
                                if (!String.IsNullOrWhiteSpace(c.documentUrl))
                                {
                                    b.Text = AppResources.btn_Update;
                                    b.TextColor = Color.White;
                                    b.BackgroundColor = Color.FromHex("#393f4d");
                                    img.Source = c.documentUrl;

                                    // The approval icon becomes tappable only when approveStatus
                                    // exists; a tap opens the per-agency overlay built by
                                    // btnImg_Clicked.
                                    if (c.approveStatus != null)
                                    {
                                        var agencyTap = new TapGestureRecognizer();
                                        agencyTap.Tapped += btnImg_Clicked;
                                        pendingImg.GestureRecognizers.Add(agencyTap);

                                        // One "yes" from any agency is enough for the approved
                                        // icon, so statuses "no" and "yes" give approved.png. The
                                        // match is case-sensitive, and a null IsApprove throws,
                                        // ending the loop in the catch with only the earlier cards
                                        // drawn.
                                        if (c.approveStatus.ToList().Where(arg => arg.IsApprove.Equals("yes")).ToList().Count > 0)
                                        {
                                            pendingImg.Source = "approved.png";
                                        }
                                        else
                                        {
                                            pendingImg.Source = "pending.png";
                                        }
                                    }
                                    else
                                    {
                                        pendingImg.Source = "pending.png";
                                    }

                                }
                                else
                                {
                                    pendingImg.IsVisible = false;
                                    img.IsVisible = false;
                                }
                                grd.Children.Add(pendingImg, 2, 0);

                                i++;
                            }
                        }
                    }
                }
                // Skipped when an exception is thrown; the catch below hides the loading overlay
                // in that case.
                stackFrame.IsVisible = false;
            }
            catch(Exception ex)
            {
                stackFrame.IsVisible = false;
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                      {"Exception ",ex.StackTrace},{ "Exception Message ",ex.Message },{"Exception Class ","AllQualifications" }
                });
            }
        }

        async void Certification_BtnClicked(object sender, EventArgs e)
        {
            try
            {
                Button b = (Button)sender;
                // Index into cg_certi, set from the loop counter when the card was built.
                var clickedImg = int.Parse(b.ClassId);
             
                // The button's parent is the card's inner three-column grid.
                Grid stackChild = (Grid)b.Parent;

                try
                {
                    // Drops any handler left by an earlier button press, so a picked image is
                    // uploaded once and only for this certificate. The Subscribe below uses the
                    // same message name and type.
                    MessagingCenter.Instance.Unsubscribe<byte[]>(this, "ImageSelected"); ;
                }
                catch(Exception ex) { }
               


                // Relies on the add order in GetAllCertificates: button, then document image, then
                // status image.
                var imgOther = (Image)stackChild.Children[1];
                var imgPending = (Image)stackChild.Children[2];

                // The action sheet is queued on the main thread. Execution continues straight to
                // the Subscribe below without waiting for the user's choice.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    string action = await DisplayActionSheet(AppResources.imageupload_title, AppResources.btn_Cancel, null
                        , AppResources.imageupload_gallery, AppResources.imageupload_camera);

                    // Choosing Cancel or dismissing the sheet launches nothing, but the
                    // subscription below is still registered for this certificate.
                    if (action == AppResources.imageupload_gallery)
                    {
                        
                        // Android picker calls take a JPEG format and a file name from
                        // SaveImageName, while the iOS calls take no arguments. Any other platform
                        // launches nothing.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            string fileName=SaveImageName.SetImageFileName(null);
                            DependencyService.Get<ImagePicker>().LaunchGallery(FileFormat_Enum.JPEG, fileName);                           
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            DependencyService.Get<ImagePicker>().BringUpPhotoGallery();                            
                        }
                    }
                    else if (action == AppResources.imageupload_camera)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            
                            if(Device.RuntimePlatform == Device.Android)
                            {
                                string fileName= SaveImageName.SetImageFileName(null);
                                DependencyService.Get<ImagePicker>().LaunchCamera(FileFormat_Enum.JPEG, fileName);
                               
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                DependencyService.Get<ImagePicker>().BringUpCamera();
                            }
                        });                        
                    }
                });

                // Runs when a byte[] "ImageSelected" message arrives. The closure captures
                // clickedImg and imgOther, so the image is credited to the certificate whose
                // button was pressed last.
                MessagingCenter.Subscribe<byte[]>(this, "ImageSelected", (args) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // This stream is the one uploaded. The preview below builds its own stream
                        // from the same bytes, so reading one does not move the other's position.
                        var stream = new MemoryStream(args);

                        stackFrame.IsVisible = true;
                        loadingLabel.Text = AppResources.certification_uploading;
                        // Shows the picked image at once, before the upload finishes.
                        imgOther.Source = ImageSource.FromStream(() => new MemoryStream(args));
                        imgOther.IsVisible = true;

                        try
                        {
                            // The returned value is joined to blobImgURI, and only the in-memory
                            // entry changes; the server sees the new URL when ReadyBtn_Clicked
                            // posts the list. A failed upload is logged and leaves documentUrl as
                            // it was, though the preview still shows the new picture.
                            var imgurl = await BlobContainer.Instance.UploadFileAsync(stream);
                            cg_certi[clickedImg].documentUrl = Constants.blobImgURI + imgurl;
                        }
                        catch (Exception ex)
                        {
                            Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                            {
                                {"Exception ",ex.StackTrace},{ "Exception Message ",ex.Message },{"Exception Class ","AllQualifications" }
                            });
                        }

                        // Runs after success or failure, and puts the label back to its default
                        // text for the next load.
                        stackFrame.IsVisible = false;
                        loadingLabel.Text = "Loading...";
                    });
                });
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    {"Exception ",ex.StackTrace},{ "Exception Message ",ex.Message },{"Exception Class ","AllQualifications" }
                });
            }
        }

        async void btnImg_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The sender is a tapped approval icon on a card.
                var img = (Image)sender;
                // Walks up from the icon to the inner grid, then the card's StackLayout, then the
                // Frame that sits directly in CertificatesGrid.
                var frame = (Frame)img.Parent.Parent.Parent;
                // The card's position in CertificatesGrid serves as the cg_certi index.
                var selectedImg = CertificatesGrid.Children.IndexOf(frame);
                var stackId = img.StyleId;

                overlay_agency.IsVisible = true;
                // Clears rows left from a previously opened overlay before listing this
                // certificate's agencies.
                stackAgencyNames.Children.Clear();

                // Adds one row per agency with the company name and a pending icon, switched to
                // approved only for an exact "yes". Any exception here is swallowed with the
                // overlay already visible.
                foreach (Cg_Cert_ApproveStatus app in cg_certi[selectedImg].approveStatus)
                {
                    StackLayout stack = new StackLayout() { Orientation = StackOrientation.Horizontal };

                    Label agencName = new Label() { Text = app.CompanyName };
                    agencName.TextColor = Color.FromHex("#393f4d");
                    agencName.FontSize = 17;
                    agencName.HorizontalTextAlignment = TextAlignment.Center;
                    agencName.HorizontalOptions = LayoutOptions.Center;

                    Image appImg = new Image() { Source = "pending.png", HeightRequest = 30 };

                    if (app.IsApprove.Equals("yes"))
                    {
                        appImg.Source = "approved.png";
                    }

                    stack.Children.Add(agencName);
                    stack.Children.Add(appImg);

                    stackAgencyNames.Children.Add(stack);
                }
            }
            catch(Exception ex) { }
        }




        private void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // PushAsync is not awaited, so the catch only sees exceptions thrown before it
                // returns its task.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    {"Exception ",ex.StackTrace},{ "Exception Message ",ex.Message },{"Exception Class ","OtherComments" }
                });
            }
        }

        private async void ReadyBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The overlay stays up for the whole save. It is hidden after the inner try
                // whether the request succeeded, failed or threw.
                stackFrame.IsVisible = true;
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on Save Certification", new Segment.Model.Properties()
                { {"User Email",Settings.Email} });

                CG_SendQualificationDetail cg_add_certificate = new CG_SendQualificationDetail();
                cg_add_certificate.jwtToken = Settings.SessionId;
                cg_add_certificate.uuid = Settings.EmployeUUID;

                try
                {
                    using (HttpClient cl = new HttpClient())
                    {

                        var sendEmail = "application/json";
                        JObject all_cert = new JObject();
                        // The whole list goes in one request, including any documentUrl values set
                        // by uploads since the page loaded.
                        cg_add_certificate.certifications = cg_certi.ToArray();

                        var sendgoogle = JsonConvert.SerializeObject(cg_add_certificate);


                        HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + Constants.addcgAllCertificates, new StringContent(sendgoogle.ToString(), System.Text.Encoding.UTF8, sendEmail));
                        // A non-success status throws into the inner catch, which logs under the
                        // endpoint's name and shows no alert.
                        response.EnsureSuccessStatusCode();

                        var responseString = await response.Content.ReadAsStringAsync();
                        Json_GeneralResponse responseJSON = JsonConvert.DeserializeObject<Json_GeneralResponse>(responseString);
                        string s = responseJSON.ResponseCode;

                        Segment.Analytics.Client.Track(Settings.EmployeUUID, "Response", new Segment.Model.Properties()
                        { {"Response",responseString},{"Response Code",s },
                          {"Response Message",responseJSON.ResponseMessage },{ "WS",Constants.addcgAllCertificates } });


                        // Only "102" counts as saved, and then the page stays open. Any other code
                        // shows the failure alert and then pops the page, and a null code throws
                        // into the inner catch.
                        if (s.Equals("102"))
                        {
                            await DisplayAlert(AppResources.alert_success, AppResources.alert_certification_addedd, AppResources.alert_ok);
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_error, AppResources.alert_certification_addFailed, AppResources.alert_ok);
                            await Navigation.PopAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception in WS /CaregiverSkills/addCgCertification"
                        , new Segment.Model.Properties()
                        { {"User Email",Settings.Email},{ "Exception Message",ex.Message },{"Exception", ex.StackTrace}});
                }
                stackFrame.IsVisible = false;
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    {"Exception ",ex.StackTrace},{ "Exception Message ",ex.Message },{"Exception Class ","AllQualifications" }
                });
            }
        }


        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replaces the app's root with a fresh HomePage navigation page, dropping this
                // page and the navigation stack beneath it.
                App.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                    {"Exception ",ex.StackTrace},{ "Exception Message ",ex.Message },{"Exception Class ","OtherComments" }
                });
            }
        }

        private void remindLater(object sender, EventArgs e)
        {
            // Closes the agency overlay opened by btnImg_Clicked.
            overlay_agency.IsVisible = false;
        }
    }
}
