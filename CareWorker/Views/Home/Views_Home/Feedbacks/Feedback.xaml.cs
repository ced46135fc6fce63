/*
 * A Xamarin.Forms page where the user writes an issue and/or a suggestion, attaches images and
 * sends them as feedback to the backend. The constructor starts getAgencyList without awaiting it.
 * That call posts the stored email and turns each returned agency into a tappable frame;
 * frame_Tapped then records the chosen agency's caregiverId in uuid. Handle_Attach_Clicked opens a
 * platform image picker and listens for "ImageSelected" bytes, uploading each image to blob
 * storage and adding its URL to url_array and a thumbnail to image_grid. btnSendFeedback checks
 * the text and calls CallSendFeedback, which posts everything. Most failures are reported through
 * Segment analytics.
 */
using System;
using System.Net.Http;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using CareWorker.Data;
using System.Text;
using CareWorker.Resources;
using Newtonsoft.Json;
using Segment;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CareWorker.Interfaces;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;

namespace CareWorker.Views.Home.Views_Home.Feedbacks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Feedback : ContentPage
    {
        /// <summary>
        /// One {url, tag} object per uploaded image, appended in the same order as thumbnails are
        /// added to image_grid; Button_Remove_Clicked removes by grid index, so the two must stay
        /// in step. Sent as "attachment".
        /// </summary>
        private JArray url_array = new JArray();
        /// <summary>
        /// caregiverId of the agency tapped in the contact list; it stays empty until a tap, and
        /// CallSendFeedback then falls back to the employee UUID.
        /// </summary>
        string uuid = "";
        /// <summary>
        /// companyName and caregiverId pairs filled by getAgencyList; frame_Tapped searches this by
        /// company name.
        /// </summary>
        List<AgencyContactList> listContacts = new List<AgencyContactList>();

        /// <summary>
        /// Replaces the whole main page with a new NavigationPage rooted at HomePage instead of
        /// popping; returning true marks the press as handled so the default back navigation does
        /// not also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage = new NavigationPage(new HomePage())
            { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };

            return true;
        }
        public Feedback()
        {
            try
            {
                InitializeComponent();

                Analytics.Client.Screen(CareWorker.Utils.Settings.EmployeUUID,
                      "Feedback Screen Called", new Segment.Model.Properties()
                      .Add("devicePlatform", Xamarin.Essentials.DeviceInfo.Platform)
                          .Add("deviceType", Xamarin.Essentials.DeviceInfo.DeviceType));

                // The badge goes on the second toolbar item and shows the badge count held in
                // settings.
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().
                        SetBadge(this, ToolbarItems[1], CareWorker.Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }

                // Not awaited, so the constructor returns while the request is in flight;
                // getAgencyList catches its own exceptions.
                getAgencyList();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        .Add("Exception ", ex.StackTrace)
                        .Add("Exception Message ", ex.Message)
                        .Add("Exception Class ", "Feedback"));
            }
        }

        /// <summary>
        /// Refreshes the badge each time the page is shown, for example after returning from the
        /// notifications page, since the count may have changed.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                if (ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().
                        SetBadge(this, ToolbarItems[1], CareWorker.Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        .Add("Exception ", ex.StackTrace)
                        .Add("Exception Message ", ex.Message)
                        .Add("Exception Class ", "Feedback"));
            }
        }

        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Same reset to a fresh HomePage as the hardware back button.
                Application.Current.MainPage = new NavigationPage(new HomePage())
                { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                        .Add("Exception ", ex.StackTrace)
                        .Add("Exception Message ", ex.Message)
                        .Add("Exception Class ", "Feedback"));
            }
        }


        void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // Pushes the notifications page onto this page's navigation stack; the push is not
                // awaited.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "Feedback"));
            }
        }


        async void Handle_Attach_Clicked(object sender, EventArgs e)
        {
            // Dropping any earlier subscription first means repeated taps on Attach leave a single
            // "ImageSelected" handler; otherwise one picked image would be uploaded and added once
            // per earlier tap.
            MessagingCenter.Unsubscribe<byte[]>(this, "ImageSelected");
            indicatorLayout.IsVisible = true;
            // The action sheet is queued on the main thread, so this method continues at once to
            // the subscription and hides the indicator before the user has chosen.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var item = await DisplayActionSheet(AppResources.imageupload_title, AppResources.btn_Cancel, null, AppResources.imageupload_gallery, AppResources.imageupload_camera);

                if (item == AppResources.imageupload_gallery)
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        // On Android the picker is given a generated file name; the iOS calls take
                        // none. This local uuid is separate from the agency field of the same
                        // name.
                        string uuid = SaveImageName.SetImageFileName(null);
                        DependencyService.Get<ImagePicker>().LaunchGallery(FileFormat_Enum.JPEG, uuid);

                    }
                    else if (Device.RuntimePlatform == "iOS")
                    {
                        DependencyService.Get<ImagePicker>().BringUpPhotoGallery();
                    }
                }
                else if (item == AppResources.imageupload_camera)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (Device.RuntimePlatform == "Android")
                        {
                            string uuid = SaveImageName.SetImageFileName(null);
                            DependencyService.Get<ImagePicker>().LaunchCamera(FileFormat_Enum.JPEG, uuid);
                        }
                        else if (Device.RuntimePlatform == "iOS")
                        {
                            DependencyService.Get<ImagePicker>().BringUpCamera();
                        }
                    });
                }
            });

            // Each byte array sent under "ImageSelected" leads to one upload, one url_array entry
            // and one thumbnail.
            MessagingCenter.Subscribe<byte[]>(this, "ImageSelected", (args) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    MemoryStream ms = new MemoryStream(args);

                    // The returned id is appended to blobImgURI to form the image URL used for
                    // both the thumbnail and the attachment.
                    var uuId = await BlobContainer.Instance.UploadFileAsync(ms);


                    var url = Constants.blobImgURI + uuId;

                    lbl_loading.Text = AppResources.imageupload_uploading;

                    // The attachment entry is added only after the upload has returned; its tag is
                    // always empty.
                    JObject obj = new JObject();
                    obj.Add("url", Constants.blobImgURI + uuId);
                    obj.Add("tag", "");
                    url_array.Add(obj);


                    var stackLayout = new StackLayout { Spacing = 0 };
                    var image = new Frame { Padding = 5, BorderColor = Color.FromHex("#393f4d"), Content = new Image { HeightRequest = 50, Source = url } };
                    var removeButton = new Button { Text = AppResources.btn_Remove, TextColor = Color.Red, HorizontalOptions = LayoutOptions.Center, BackgroundColor = Color.White };
                    removeButton.Clicked += Button_Remove_Clicked;

                    stackLayout.Children.Add(image);
                    stackLayout.Children.Add(removeButton);

                    // Position comes from the current child count: row = count / 3, and count % 3
                    // picks the column, 0 → column 0 with a new row, 1 → column 2, 2 → column 1.
                    // For example, with 4 children already present the new one goes to row 1,
                    // column 2.
                    if ((image_grid.Children.Count) % 3 == 0)
                    {
                        image_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        image_grid.Children.Add(stackLayout, 0, (image_grid.Children.Count) / 3);
                    }
                    else if ((image_grid.Children.Count) % 3 == 1)
                    {
                        image_grid.Children.Add(stackLayout, 2, (image_grid.Children.Count) / 3);
                    }
                    else if ((image_grid.Children.Count) % 3 == 2)
                    {
                        image_grid.Children.Add(stackLayout, 1, (image_grid.Children.Count) / 3);
                    }

                    // Resets the label for the next upload.
                    lbl_loading.Text = "Loading...";
                });
            });

            indicatorLayout.IsVisible = false;

        }

        /// <summary>
        /// The caption label is shown only while the issue field holds text.
        /// </summary>
        void Handle_Issue_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {

            if (issues.Text.Length > 0)
                lbl_issues.IsVisible = true;
            else
                lbl_issues.IsVisible = false;
        }

        /// <summary>
        /// Same visibility rule for the suggestion field and its caption.
        /// </summary>
        void Handle_Feature_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {

            if (features.Text.Length > 0)
                lbl_feature.IsVisible = true;
            else
                lbl_feature.IsVisible = false;
        }

        void Button_Remove_Clicked(object sender, EventArgs e)
        {
            // The sender's parent is the StackLayout built during upload, holding the thumbnail
            // frame and this button.
            var stackLayout = (StackLayout)((Button)sender).Parent;

            // This index is also the image's position in url_array, since both collections are
            // appended together.
            var child_index = image_grid.Children.IndexOf(stackLayout);

            image_grid.Children.Remove(stackLayout);


            url_array.RemoveAt(child_index);

            // This is a copy of the remaining children, and the grid is emptied before the loop
            // re-adds each child with a new row and column. Row
            // definitions are cleared first so that only one row exists per three images.
            var children = new List<View>(image_grid.Children);
            image_grid.Children.Clear();
            image_grid.RowDefinitions.Clear();

            // Re-places the survivors with the same row and column rule used on upload. For
            // example, removing the first of three images puts the old second at row 0, column 0
            // and the old third at row 0, column 2.
            for (int i = 0; i < children.Count; i++)
            {
                if (i % 3 == 0)
                {
                    image_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    image_grid.Children.Add(children[i], 0, i / 3);
                }
                else if (i % 3 == 1)
                {
                    image_grid.Children.Add(children[i], 2, i / 3);
                }
                else if (i % 3 == 2)
                {
                    image_grid.Children.Add(children[i], 1, i / 3);
                }
            }
        }

        /// <summary>
        /// Opens the list of earlier feedback.
        /// </summary>
        void Handle_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new PastFeedback());
        }

        async void btnSendFeedback(object sender, EventArgs e)
        {
            try
            {
                // At least one of the two fields needs non-whitespace text; the other may be
                // empty.
                if (!string.IsNullOrWhiteSpace(issues.Text) || !string.IsNullOrWhiteSpace(features.Text))
                {
                    await CallSendFeedback();
                }
                else
                {
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_feedback_validation, AppResources.alert_ok);
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Shows the indicators, posts the feedback JSON and reacts to the response code. The
        /// indicators are hidden again after both the success and the error paths.
        /// </summary>
        public async Task CallSendFeedback()
        {
            indicatorLayout.IsVisible = true;
            actIndicator2.IsVisible = true;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    String contentType = "application/json";
                    var jsonObject = new JObject();
                    jsonObject.Add("jwtToken", Settings.SessionId);
                    // A tapped agency's caregiverId takes precedence; without one, the logged-in
                    // employee's UUID is sent.
                    if (!string.IsNullOrWhiteSpace(uuid))
                    {
                        jsonObject.Add("clientUUID", uuid);
                    }
                    else
                    {
                        jsonObject.Add("clientUUID", Utils.Settings.EmployeUUID);
                    }
                    jsonObject.Add("likes", "");
                    jsonObject.Add("feedbackBy", "byApp");
                    // clientName is filled from the stored mobile phone setting.
                    jsonObject.Add("clientName", Utils.Settings.MobilePhone);
                    jsonObject.Add("issue", issues.Text);
                    jsonObject.Add("suggest", features.Text);
                    // The live url_array is added, so every image still listed at send time is
                    // included.
                    jsonObject.Add("attachment", url_array);

                    HttpResponseMessage result = await httpClient.PostAsync(Constants.baseUrl + Constants.addFeedback,
                         new StringContent(jsonObject.ToString(), Encoding.UTF8, contentType));
                    // Throws on a non-2xx status, which sends control to the catch block: the
                    // exception is tracked and an error alert is shown.
                    result.EnsureSuccessStatusCode();

                    var resultContent = await result.Content.ReadAsStringAsync();
                    var response_data = JsonConvert.DeserializeObject<JsonResponseFeedbackData>(resultContent);

                    // "102" is treated as success and takes the user back to a fresh HomePage. Any
                    // other code shows the error alert and leaves the form filled so it can be
                    // sent again.
                    if (response_data.ResponseCode.Equals("102"))
                    {

                        await DisplayAlert(AppResources.alert_message, AppResources.alert_feedback_success, AppResources.alert_ok);

                        Application.Current.MainPage = new NavigationPage(new HomePage())
                        { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_feedback_error, AppResources.alert_ok);

                    }
                }

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "Feedback"));

                await DisplayAlert(AppResources.alert_error, AppResources.alert_feedback_error, AppResources.alert_ok);
            }
            indicatorLayout.IsVisible = false;
            actIndicator2.IsVisible = false;
        }


        /// <summary>
        /// Loads the agencies for the stored email and builds one tappable frame per agency inside
        /// stackContacts. The request carries an empty jwtToken.
        /// </summary>
        public async Task getAgencyList()
        {
            indicatorLayout.IsVisible = true;
            actIndicator2.IsVisible = true;
            try
            {

                using (var httpClient = new HttpClient())
                {
                    String contentType = "application/json";
                    var jsonObject = new JObject();
                    jsonObject.Add("jwtToken", "");
                    jsonObject.Add("email", CareWorker.Utils.Settings.Email);

                    HttpResponseMessage result = await httpClient.PostAsync(Constants.baseUrl + Constants.getCallAgencyList,
                                     new StringContent(jsonObject.ToString(), Encoding.UTF8, contentType));
                    result.EnsureSuccessStatusCode();

                    var resultContent = await result.Content.ReadAsStringAsync();
                    var response_data = JsonConvert.DeserializeObject<JsonResponseAgencyData>(resultContent);

                    // The contact section is made visible only on code "102"; for other codes this
                    // call adds nothing to the page.
                    if (response_data.ResponseCode == "102")
                    {
                        stackContacts.IsVisible = true;
                        contact_View.IsVisible = true;
                        foreach (var list in response_data.list)
                        {

                            AgencyContactList res = new AgencyContactList();
                            res.companyName = list.companyName;
                            res.caregiverId = list.caregiverId;
                            listContacts.Add(res);

                            // ClassId holds the company name, which frame_Tapped uses as the key
                            // back into listContacts.
                            Frame frameDev = new Frame
                            {
                                BorderColor = Color.FromHex("#393f4d"),
                                Padding = 10,
                                HasShadow = false,
                                Margin = 10,
                                ClassId = list.companyName
                            };

                            var stackFrame1 = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical
                            };
                            var lblFrameStack = new Label
                            {
                                Text = list.companyName,
                                VerticalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 20,
                                Margin = new Thickness(6, 1, 0, 0)
                            };
                            stackFrame1.Children.Add(lblFrameStack);
                            frameDev.Content = stackFrame1;
                            stackContacts.Children.Add(frameDev);

                            // Each frame gets its own recognizer, all wired to the same
                            // frame_Tapped handler.
                            var tapReg = new TapGestureRecognizer();
                            tapReg.Tapped += frame_Tapped;
                            frameDev.GestureRecognizers.Add(tapReg);
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception in Call Agency List WS", new Segment.Model.Properties()
                            .Add("User Email", CareWorker.Utils.Settings.Email)
                            .Add("Exception", ex.StackTrace)
                            .Add("Exception Message", ex.Message));
            }
            indicatorLayout.IsVisible = false;
            actIndicator2.IsVisible = false;
        }

        /// <summary>
        /// Hides the contact list after a tap, so one agency is chosen per visit to this page, and
        /// stores that agency's caregiverId in uuid.
        /// </summary>
        private void frame_Tapped(object sender, EventArgs e)
        {
            try
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Click on agency list for feedback", new Segment.Model.Properties()
                            .Add("User Email", CareWorker.Utils.Settings.Email));
                actIndicator2.IsVisible = false;
                indicatorLayout.IsVisible = false;
                stackContacts.IsVisible = false;
                contact_View.IsVisible = false;
                var uuu = (Frame)sender;
                var companyId = uuu.ClassId;

                // The loop does not break, so if two agencies share a company name, the last one's
                // caregiverId is the one kept.
                foreach (AgencyContactList res in listContacts)
                {
                    if (res.companyName.Equals(companyId))
                    {
                        uuid = res.caregiverId;
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                            .Add("Exception ", ex.StackTrace)
                            .Add("Exception Message ", ex.Message)
                            .Add("Exception Class ", "CallAgency"));
            }

        }
    }
}
