/*
 * A compose screen for writing a message to a connected agency, with an optional photo attachment.
 * Opening the page fetches the agency list into a picker and a parallel list. When opened as a
 * reply, the picker is preselected and locked. Send validates the subject and body, uploads any
 * picked photo to blob storage, and posts the message form using the ids of the picker's selected
 * row. The camera button subscribes to an "ImageSelected" message, whose bytes become both the
 * preview and the stream to upload.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using CareWorker.Data;
using CareWorker.Resources;
using System.Collections.Generic;using System.Linq;
using CareWorker.Models.ResponseJSON;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Newtonsoft.Json.Linq;
using System.IO;
using CareWorker.Interfaces;
using CareWorker.Utils;

namespace CareWorker.Views.Home.Views_Home.Messages
{
    public partial class Compose : ContentPage
    {
        /// <summary>
        /// One-element array that is recreated on each send; its only slot carries the same
        /// attachment URL as strImgPath, or an empty string.
        /// </summary>
        string[] strImagePath;
        string strImgPath = "";
        /// <summary>
        /// Empty when the page was opened through the parameterless constructor. Call_SendMsg uses
        /// that emptiness to decide whether to switch tabs or pop the page after a successful send.
        /// </summary>
        string companyName = "";
        /// <summary>
        /// Set by the "ImageSelected" callback and read by the upload in Call_SendMsg; it stays
        /// null until a photo arrives.
        /// </summary>
        Stream photoStream;

        /// <summary>
        /// Kept in the same order as thePicker.Items, so the picker's SelectedIndex points at the
        /// matching agency record.
        /// </summary>
        List<Agencylist> agencylists = new List<Agencylist>();

        public Compose()
        {
            try
            {
                NavigationPage.SetBackButtonTitle(this, "Back");

                InitializeComponent();

   
                    Segment.Analytics.Client.Screen(Utils.Settings.EmployeUUID, "ComposeMsg_Form Screen Called", new Segment.Model.Properties
                    {

                        {"type","Caregiver App" },


                    });
     

                // Started without being awaited, so the constructor returns before the picker is
                // filled; any failure is caught and tracked inside the call.
                Call_GetAgencyList("");

                
            }
            catch (Exception ex)
            {
       
                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                    {
                        {"Exception ",ex.StackTrace },

                        { "Exception Message ",ex.Message},
                        {"Exception Class ","ComposeMsg_Form"}



                    });
         
            }
         
        }

        /// <summary>
        /// Reply form: the title is prefilled and the agency is fixed to companyName.
        /// InitializeComponent runs before the try, so its exceptions are not caught here.
        /// </summary>
        public Compose(string companyName, string messageTitle)
        {
            InitializeComponent();
            try
            {
                this.companyName = companyName;
                this.messageTitle.Text = "RE: "+messageTitle;
                // Passing a non-blank name makes Call_GetAgencyList select that entry and disable
                // the picker once the list has loaded.
                Call_GetAgencyList(companyName);
            }
            catch (Exception ex)
            {
    
                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                    {
                        {"Exception ",ex.StackTrace },

                        { "Exception Message ",ex.Message},
                        {"Exception Class ","ComposeMsg_Form"}



                    });
            }

        }
        void Handle_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only the subject and body are checked here; the agency selection is not
                // validated before sending.
                if (string.IsNullOrEmpty(messageTitle.Text))
                {
                    DisplayAlert(AppResources.alert_alert,
                                 AppResources.alert_compose_subError,
                                 AppResources.alert_ok);
                }
                else if (string.IsNullOrEmpty(messageDesc.Text))
                {
                    DisplayAlert(AppResources.alert_alert,
                                 AppResources.alert_compose_descError,
                                 AppResources.alert_ok);
                }
                else
                {
                    // Not awaited; Call_SendMsg handles its own errors and alerts, so this catch
                    // only sees failures raised before its first await.
                    Call_SendMsg();
                }
            }
            catch (Exception ex)
            {
   
                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                    {
                        {"Exception ",ex.StackTrace },

                        { "Exception Message ",ex.Message},
                        {"Exception Class ","ComposeMsg_Form"}



                    });

                DisplayAlert(AppResources.alert_message,
                             AppResources.alert_compose_validError,
                             AppResources.alert_ok);
            }

            
        }

        void Cancel(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                {
                    {"Exception ",ex.StackTrace },

                    { "Exception Message ",ex.Message},
                    {"Exception Class ","ComposeMsg_Form"}



                });
            }

        }

       /// <summary>
       /// Posts the session token and email as JSON, then refills the picker with each agency's
       /// firstName. A response code of "102" counts as success; any other code shows the server's
       /// message, and agencylists keeps its previous contents. A non-2xx status throws in
       /// EnsureSuccessStatusCode and is only tracked, with no alert.
       /// </summary>
       public async Task Call_GetAgencyList(string value)
        {
            try
            {
                // Cleared before the request, so a failed request leaves the picker empty.
                thePicker.Items.Clear();
                using (var client = new HttpClient())
                {
                    var contentType = "application/json";

                    JObject requestContent = new JObject();

                    requestContent.Add("jwtToken", Utils.Settings.SessionId);
                    requestContent.Add("email", Utils.Settings.Email);

                    var response = await client.PostAsync(Constants.baseUrl + Constants.getConnectedAgencyList, new StringContent(requestContent.ToString(), System.Text.Encoding.UTF8, contentType));
                    response.EnsureSuccessStatusCode();
                    var jsonResult = JsonConvert.DeserializeObject<JsonResponseAgencyData>(await response.Content.ReadAsStringAsync());

                    if (jsonResult.ResponseCode.Equals("102"))
                    {
                        // The picker and this list are filled from the same sequence in the same
                        // order, which keeps index i in the picker pointing at agencylists[i].
                        agencylists = jsonResult.list.ToList();


                        foreach (var item in jsonResult.list)
                        {
                              thePicker.Items.Add(item.firstName);



                        }
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert_message, jsonResult.ResponseMessage, AppResources.alert_ok);

                    }
                }

              

                // Selection matches the string against the items, so value must equal an agency's
                // firstName. This runs even when the response code was not "102".
                if (!string.IsNullOrWhiteSpace(value))
                {
                    thePicker.SelectedItem = value;
                    thePicker.IsEnabled = false;
                }

            }
            catch (Exception ex)
            {
   
                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                    {
                        {"Exception ",ex.StackTrace },

                        { "Exception Message ",ex.Message},
                        {"Exception Class ","ComposeMsg_Form"}



                    });
          
            }

        }

        /// <summary>
        /// Shows the busy indicator, tries to upload the photo, then posts a form-encoded message
        /// built from the selected agency's ids. The indicator is hidden on every path that reaches
        /// the response or the catch block.
        /// </summary>
        public async Task Call_SendMsg()
        {
            try
            {
                // With agencies [A, B, C] and B chosen, this is 1, and every id below comes from
                // agencylists[1]. With nothing selected it is -1; the indexing then throws, and
                // the outer catch shows the failure alert.
                var pickerIndex = thePicker.SelectedIndex;
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                actIndicator2.IsRunning = true;
                strImagePath = new string[1];

                // If the upload throws for any reason, both path holders fall back to empty
                // strings so the message is still sent without an attachment.
                try
                {

                    string fileName = await BlobContainer.Instance.UploadFileAsync(photoStream);
                    // The blob base URI plus the returned file name forms the public URL that is
                    // sent as both photoUrl and attachment.
                    strImgPath = Constants.blobImgURI + fileName;
                    strImagePath[0] = Constants.blobImgURI + fileName;

                }
                catch (Exception)
                {

                    strImgPath = "";
                    strImagePath[0] = "";

                }
                using (var client = new HttpClient())
                {
                    FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                    {

                        new KeyValuePair<string, string>("messageTitle",messageTitle.Text.ToString()),
                        new KeyValuePair<string,string>("message",messageDesc.Text.ToString()),
                        new KeyValuePair<string,string>("sessionId",Utils.Settings.SessionId),
                        new KeyValuePair<string, string>("patientId",agencylists[pickerIndex].clientId),
                        new KeyValuePair<string,string>("fromIdentifier", agencylists[pickerIndex].caregiverIdentifier),
                        new KeyValuePair<string,string>("toIdentifier", agencylists[pickerIndex].clientIdentifier),
                        new KeyValuePair<string,string>("sendBy", agencylists[pickerIndex].clientId),
                        new KeyValuePair<string,string>("clientLocationId", agencylists[pickerIndex].caregiverId),
                        new KeyValuePair<string,string>("photoUrl", strImgPath),
                        new KeyValuePair<string,string>("attachment", strImagePath[0])



                    });
                    var response = await client.PostAsync(Constants.baseUrl + Constants.composeMessagesWithAttachments, content);
                    response.EnsureSuccessStatusCode();
                    var jsonResult = JsonConvert.DeserializeObject<JsonResponseComposeMsg>(await response.Content.ReadAsStringAsync());

                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsVisible = false;
                    actIndicator2.IsRunning = false;

                    // "102" is the success code here, the same as in the agency-list call.
                    if (jsonResult.ResponseCode.Equals("102"))
                    {
                            Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Send Message Clicked", new Segment.Model.Properties
                            {
                                {"User Email",Utils.Settings.Email }

                            });

                        await DisplayAlert(AppResources.alert_message,
                                           AppResources.alert_compose_success,
                                           AppResources.alert_ok);

                        // The fields are cleared only on success, so a repeated tap cannot resend
                        // the same text.
                        messageTitle.Text = "";
                        messageDesc.Text = "";


                        // With no companyName the page is expected to be a child of a TabbedPage,
                        // and the second tab is shown. The reply form was pushed, so it pops back
                        // instead.
                        if (string.IsNullOrWhiteSpace(companyName))
                        {
                            var tabbedPage = this.Parent as TabbedPage;
                            tabbedPage.CurrentPage = tabbedPage.Children[1];
                        }
                        else
                        {
                            Navigation.PopAsync(); //- to go to msg screen directly

                        }
                    }
                    else
                    {
                       
                        indicatorLayout.IsVisible = false;

                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;

                        
                        await DisplayAlert(AppResources.alert_message,
                        AppResources.alert_compose_failed,
                        AppResources.alert_ok);

                        // Subject and text are kept on a rejected send, so the user can try again.
                    }

                }



            }
           
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;

                await DisplayAlert(AppResources.alert_message,
                                   AppResources.alert_compose_failed,
                                   AppResources.alert_ok);

                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties
                    {
                        {"Exception ",ex.StackTrace },

                        { "Exception Message ",ex.Message},
                        {"Exception Class ","ComposeMsg_Form"}



                    });

            }
        }

        /// <summary>
        /// Shows the source chooser, then subscribes for the platform image picker's
        /// "ImageSelected" message, which carries the image as a byte array.
        /// </summary>
        async void CameraButton_Clicked(object sender, EventArgs e)
        {
            try
            {

                Device.BeginInvokeOnMainThread(actSheet);
                MessagingCenter.Subscribe<byte[]>(this, "ImageSelected", (args) =>
                 {
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         // Two separate MemoryStreams wrap the same bytes: this one is kept for
                         // the upload, and the image source's factory makes a new one on each
                         // call, so showing the preview does not consume the stream to upload.
                         photoStream = new MemoryStream(args);

                         PhotoImage.Source = ImageSource.FromStream(() => new MemoryStream(args));
                     });

                 });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// On Android this always returns a non-null id, either fileName or App.DefaultImageId, and
        /// stores it in App.ImageIdToSave. On other platforms it stores and returns fileName when
        /// one is given; otherwise it returns null and leaves App.ImageIdToSave unchanged.
        /// </summary>
        public static string SetImageFileName(string fileName = null)
        {

            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                if (fileName != null)
                {
                    App.ImageIdToSave = fileName;
                }
                else
                {
                    App.ImageIdToSave = App.DefaultImageId;
                }
                return App.ImageIdToSave;
            }
            if (fileName != null)
            {
                App.ImageIdToSave = fileName;
                return fileName;
            }
            return null;
        }

        private async void actSheet()
        {
            // DisplayActionSheet returns the text of the tapped button, so the branches compare it
            // with the same resource strings. Cancel or dismissal matches neither branch, and
            // nothing happens.
            var action = await DisplayActionSheet(AppResources.imageupload_title, AppResources.btn_Cancel, null, new string[] { AppResources.imageupload_gallery, AppResources.imageupload_camera });
            if (action == AppResources.imageupload_gallery)
            {


                if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                {
                    string fileName = SetImageFileName();

                    // The Android picker is given a file name ahead of time; the iOS calls below
                    // take none.
                    DependencyService.Get<ImagePicker>().LaunchGallery(FileFormat_Enum.JPEG, fileName);

                }
                else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    // Invoke iOS code for launching from photo gallery
                    DependencyService.Get<ImagePicker>().BringUpPhotoGallery();

                }
            }
            else if (action == AppResources.imageupload_camera)
            {


                // The camera branch dispatches to the main thread, while the gallery branch calls
                // the picker directly.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    {

                        string fileName = SetImageFileName();

                        DependencyService.Get<ImagePicker>().LaunchCamera(FileFormat_Enum.JPEG, fileName);


                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        // Invoke iOS code for launching camera
                        DependencyService.Get<ImagePicker>().BringUpCamera();
                    }

                });


            }
        }
    }
}
