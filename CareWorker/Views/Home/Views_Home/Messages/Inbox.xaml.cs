/*
 * Shows the signed-in user's inbox and lets them open, mark as read or delete messages. Each time
 * the page appears, it posts the user's email, a box type and the session token to a messages
 * endpoint, formats the returned list for display and binds it to the list view. Opening an unread
 * message first calls a read-status service, which lowers the badge counter before the detail page
 * is pushed. Tapping a message image toggles it in two parallel selection lists that drive a
 * toolbar delete action; deleting posts the selection as JSON and reloads the list. The overlay,
 * activity indicator and loading label together act as a shared busy state, and exceptions are
 * sent to Segment analytics instead of being rethrown.
 */
using CareWorker.Data;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using Newtonsoft.Json;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Home.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inbox : ContentPage
    {
        StackLayout entity;
        /// <summary>
        /// Keeps its value between loop iterations in Call_GetInbox_Messages. An entry with a blank
        /// createdOn therefore shows the date of the entry before it, or the DateTime default if it
        /// is the first entry.
        /// </summary>
        DateTime createdDate;
        HashSet<string> hash;
        /// <summary>
        /// Gets each message's read state on every load and a message id on every stack tap. No
        /// method in this class clears it.
        /// </summary>
        public List<string> isViewList;
        /// <summary>
        /// Message ids in server order. msg_Image_Tapped uses a position in this list as a position
        /// in inbox_msg_lists, so both lists must be rebuilt from the same response.
        /// </summary>
        public List<string> messageID_List;
        public List<Delete_Msg_Model> list_delete_msg;
        /// <summary>
        /// Message models from the last successful load. Every tap handler finds its message here
        /// by messageId.
        /// </summary>
        public List<JsonResponse_InboxMsgList> inbox_msg_lists;
        /// <summary>
        /// Parallel to delete_msgfromIdentifier: position i in one list pairs with position i in
        /// the other. Delete_Tool_Activated joins them by index, and msg_Image_Tapped removes from
        /// both at the same position.
        /// </summary>
        public List<string> delete_msgId;
        public List<string> delete_msgfromIdentifier;
        /// <summary>
        /// Created once and reused. It is added to the toolbar when the first message is selected,
        /// and removed when the selection empties, after a successful delete and at the start of
        /// each reload.
        /// </summary>
        ToolbarItem delete_Tool;
        /// <summary>
        /// Sets up the empty collections and the delete toolbar item before the XAML loads. Any
        /// failure is only tracked, so the page can still be built without a working layout.
        /// </summary>
        public Inbox()
        {
            hash = new HashSet<string>();
            isViewList = new List<string>();
            messageID_List = new List<string>();
            list_delete_msg = new List<Delete_Msg_Model>();
            inbox_msg_lists = new List<JsonResponse_InboxMsgList>();
            delete_msgId = new List<string>();
            delete_msgfromIdentifier = new List<string>();
            delete_Tool = new ToolbarItem
            {
                Text = "Delete",
                IconImageSource = "delete_white.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1
            };
            try
            {
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();

                // The handler is attached once here, so adding and removing the toolbar item later
                // never attaches it twice.
                delete_Tool.Clicked += Delete_Tool_Activated;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }
        /// <summary>
        /// Reloads the inbox on every appearance, including a return from the detail or compose
        /// page, so read states and deletions show up. The load is not awaited, so the screen event
        /// is tracked as soon as the request starts.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                Call_GetInbox_Messages();

                Analytics.Client.Screen(Settings.EmployeUUID, "Message Inbox Screen", new Properties() {
                      {"type", "Caregiver App" }
                    });
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }


        /// <summary>
        /// Loads the inbox and binds it to the list. The busy state is shown for the request and
        /// hidden on every path. A success code with items fills the list; an empty list or any
        /// other code shows the failure alert.
        /// </summary>
        public async Task Call_GetInbox_Messages()
        {
            try
            {
                overlay.IsVisible = true;
                activity_indicator.IsRunning = true; activity_indicator.IsVisible = true;
                loadingLabel.IsVisible = true;
                // A reload drops any pending delete selection, and the toolbar item is removed to
                // match it.
                delete_msgId.Clear();
                delete_msgfromIdentifier.Clear();
                messageID_List.Clear();
                ToolbarItems.Remove(delete_Tool);
                using (var httpclient = new HttpClient())
                {
                    var content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("emailId", Settings.Email),
                        new KeyValuePair<string, string>("boxType", "Inbox"),
                        new KeyValuePair<string, string>("jwtToken",Settings.SessionId),
                    });
                    // The request is form-url-encoded. The session token travels as a form field,
                    // not as a header.
                    var result = await httpclient.PostAsync(Constants.baseUrl + Constants.showInboxOutboxMsgs, content);

                    // Throws on a non-success HTTP status, which sends control to the catch below
                    // and its failure alert.
                    result.EnsureSuccessStatusCode();

                    var response = JsonConvert.DeserializeObject<JsonResponse_InboxMsg>
                        (await result.Content.ReadAsStringAsync());

                    Analytics.Client.Track(Settings.EmployeUUID, "Response of Inbox WS " + Constants.showInboxOutboxMsgs, new Properties(){
                    {"User Email", Settings.Email},
                    {"Response Code", response.ResponseCode},
                    {"Response Message",response.ResponseMessage }
                });
                    // A response with no code makes the Equals call below throw, which is also
                    // handled by the catch.
                    var responseCode = response.ResponseCode;
                    overlay.IsVisible = false;
                    activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                    // Only "102" counts as success here and in the other service calls in this
                    // class.
                    if (responseCode.Equals("102"))
                    {
                        inbox_msg_lists = response.messageList.ToList();
                        for (int i = 0; i < response.messageList.Length; i++)
                        {
                            messageID_List.Add(response.messageList[i].messageId);
                            isViewList.Add(response.messageList[i].isView);
                            // DateTime.Parse uses the current culture. A string that cannot be
                            // parsed throws and stops the whole load.
                            if (!string.IsNullOrWhiteSpace(response.messageList[i].createdOn))
                            {
                                createdDate = DateTime.Parse(response.messageList[i].createdOn);
                            }
                            // Overwrites createdOn with display text: abbreviated month, two-digit
                            // day and four-digit year.
                            response.messageList[i].createdOn = createdDate.ToString("MMM dd, yyyy");
                            // A null isView throws here. Any value other than "Read", including
                            // "Unread", gets the second background.
                            if (response.messageList[i].isView.Equals("Read"))
                            {
                                response.messageList[i].bgColor = "#fff";
                            }
                            else
                            {
                                response.messageList[i].bgColor = "#dee0e2";
                            }
                        }
                        // An empty list hides the list view and shows the failure alert, the same
                        // alert used for errors.
                        if (response.messageList.Length > 0)
                        {
                            messagesListInbox.IsVisible = true;
                            messagesListInbox.ItemsSource = response.messageList;
                        }
                        else
                        {
                            messagesListInbox.IsVisible = false;
                            await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_failed, CareWorker.Resources.AppResources.alert_ok);
                        }


                    }
                    else
                    {
                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_failed, CareWorker.Resources.AppResources.alert_ok);

                        overlay.IsVisible = false;
                        activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                        loadingLabel.IsVisible = false;
                        // Separators are hidden so the list area stays blank after a failed load.
                        messagesListInbox.SeparatorVisibility = SeparatorVisibility.None;
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, status, parsing and binding errors all end here: they are tracked, the
                // busy state is cleared and the failure alert is shown.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
                overlay.IsVisible = false;
                activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                loadingLabel.IsVisible = false;
                await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_failed, CareWorker.Resources.AppResources.alert_ok);
            }
        }

        /// <summary>
        /// Marks the message at index in inbox_msg_lists as read and then opens it. The caller must
        /// pass a valid index. The message's patientIdentifier is sent as the toIdentifier. On a
        /// non-success code the server's own message is shown and no navigation happens.
        /// </summary>
        public async Task CallServiceReadUnReadAsync(int index)
        {
            try
            {
                overlay.IsVisible = true;
                activity_indicator.IsRunning = true; activity_indicator.IsVisible = true;
                loadingLabel.IsVisible = true;
                using (var httpclient = new HttpClient())
                {
                    var content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("fromIdentifier", inbox_msg_lists[index].fromIdentifier),
                    new KeyValuePair<string, string>("messageId", inbox_msg_lists[index].messageId),
                    new KeyValuePair<string, string>("toIdentifier", inbox_msg_lists[index].patientIdentifier),
                        new KeyValuePair<string, string>("jwtToken",Settings.SessionId),
                    });

                    // PostAsync Communication Service
                    var result = await httpclient.PostAsync(Constants.baseUrl + Constants.messageStatus, content);

                    // ensuring results are fetched
                    result.EnsureSuccessStatusCode();

                    var response = JsonConvert.DeserializeObject<JsonResponse_InboxMsg>
                        (await result.Content.ReadAsStringAsync());
                    var responseCode = response.ResponseCode;
                    overlay.IsVisible = false;
                    activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                    if (responseCode.Equals("102"))
                    {
                        //set unreadPushMsg count
                        if (Settings.messageBadge > 0)
                        {
                            Settings.messageBadge--;
                        }

                        // The pushed model keeps its old isView value. The read state only
                        // refreshes when OnAppearing reloads the list after the user comes back.
                        await this.Navigation.PushAsync(new Inbox_Details(inbox_msg_lists[index]));

                    }
                    else
                    {

                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, response.ResponseMessage, CareWorker.Resources.AppResources.alert_ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
                overlay.IsVisible = false;
                activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                loadingLabel.IsVisible = false;
                await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_failed, CareWorker.Resources.AppResources.alert_ok);
            }
        }


        /// <summary>
        /// Opens the message whose id is in the button's ClassId. If no message matches, index
        /// stays 0 and the first message opens. For example, an unknown id with three messages
        /// loaded opens message 0. With no messages loaded, the index lookup throws and the inner
        /// catch shows the failure alert.
        /// </summary>
        void btnView(object sender, EventArgs e)
        {
            try
            {
                Button payBtn = (Button)sender;
                string selected_msg_id = payBtn.ClassId;
                int index = 0;
                var matchingobjects = inbox_msg_lists.Where(item => item.messageId.Equals(selected_msg_id));
                if (matchingobjects.Count() > 0)
                {
                    index = inbox_msg_lists.IndexOf(matchingobjects.ElementAt(0));
                }
                try
                {
                    // Only "Unread" goes through the read-status service. Every other value opens
                    // the detail page directly. Neither async call is awaited, so their later
                    // errors are not caught here.
                    if (inbox_msg_lists[index].isView.Equals("Unread"))
                    {
                        //set message as read status
                        CallServiceReadUnReadAsync(index);

                    }
                    else
                    {
                        this.Navigation.PushAsync(new Inbox_Details(inbox_msg_lists[index]));

                    }
                }
                catch (Exception ee)
                {
                    var toThrow = ee.GetBaseException();
                    DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_failed, CareWorker.Resources.AppResources.alert_ok);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }

        /// <summary>
        /// Does the same lookup as btnView, but for a tapped row whose ClassId holds the message
        /// id. It awaits the read-status call or the navigation.
        /// </summary>
        async void OnStackClicked(object sender, EventArgs e)
        {
            try
            {
                entity = (StackLayout)sender;
                isViewList.Add(entity.ClassId);
                string selected_msg_id = entity.ClassId;
                // The row turns white before the read-status call, so it looks read even if that
                // call then fails.
                entity.BackgroundColor = Color.White;
                int index = 0;
                var matchingobjects = inbox_msg_lists.Where(item => item.messageId.Equals(selected_msg_id));
                if (matchingobjects.Count() > 0)
                {
                    index = inbox_msg_lists.IndexOf(matchingobjects.ElementAt(0));
                }
                try
                {
                    // The "Read" branch and the fallback branch do the same thing, so only
                    // "Unread" changes the flow.
                    if (inbox_msg_lists[index].isView.Equals("Unread"))
                    {
                        //set message as read status
                        await CallServiceReadUnReadAsync(index);
                    }
                    else if (inbox_msg_lists[index].isView.Equals("Read"))
                    {
                        await this.Navigation.PushAsync(new Inbox_Details(inbox_msg_lists[index]));
                    }
                    else
                    {
                        await this.Navigation.PushAsync(new Inbox_Details(inbox_msg_lists[index]));
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the read-status call or navigation are swallowed here, with no
                    // alert and no tracking.
                    var toThrow = ex.GetBaseException();
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }

        /// <summary>
        /// Opens the compose page on top of the inbox. The inbox reloads through OnAppearing when
        /// the user returns.
        /// </summary>
        async private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                await this.Navigation.PushAsync(new Compose());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }

        /// <summary>
        /// Converts the selected item to a string and does nothing else with it. A null selection
        /// throws, and the exception is tracked.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem.ToString();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }
        /// <summary>
        /// Toggles a message in the delete selection. The image's ClassId holds the message id. A
        /// selected image is detected when its source's string form contains the checked-icon file
        /// name. Deselecting restores the message's logo at 60×60; selecting shows the checked icon
        /// at 30×30. An image with no source is always treated as unselected.
        /// </summary>
        private void msg_Image_Tapped(object sender, EventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                string messageId = img.ClassId;
                // An id that is not in messageID_List gives -1, so the inbox_msg_lists lookup
                // throws and the error is only tracked.
                int index = messageID_List.IndexOf(messageId);
                if (img.Source != null)
                {
                    var val = img.Source;
                    if (img.Source.ToString().Contains("msg_delte_checked"))
                    {
                        img.Source = inbox_msg_lists[index].logoImage;

                        img.HeightRequest = 60;
                        img.WidthRequest = 60;

                        // The position must be read before Remove so the matching identifier can
                        // be removed at the same place. For example, with selection [A, B, C],
                        // deselecting B gives position 1, and both lists drop element 1.
                        int position = delete_msgId.IndexOf(messageId);
                        delete_msgId.Remove(messageId);
                        // The toolbar item is removed only when the last selected message is
                        // deselected.
                        if (delete_msgId.Count <= 0)
                        {
                            ToolbarItems.Remove(delete_Tool);
                        }
                        delete_msgfromIdentifier.RemoveAt(position);

                    }
                    else
                    {
                        img.HeightRequest = 30;
                        img.WidthRequest = 30;
                        img.Source = "msg_delte_checked.png";
                        // The toolbar item is added only when the selection was empty before this
                        // tap, so it appears once however many messages are selected.
                        if (delete_msgId.Count <= 0)
                        {
                            // add delete option in toolbar for selecting single or multiple records
                            ToolbarItems.Add(delete_Tool);
                        }
                        // The patientIdentifier is stored here, and Delete_Tool_Activated later
                        // sends it as fromIdentifier.
                        delete_msgfromIdentifier.Add(inbox_msg_lists[index].patientIdentifier);
                        delete_msgId.Add(messageId);
                    }
                }
                else
                {
                    img.HeightRequest = 30;
                    img.WidthRequest = 30;
                    img.Source = "msg_delte_checked.png";
                    if (delete_msgId.Count <= 0)
                    {
                        // add delete option in toolbar for selecting single or multiple records
                        ToolbarItems.Add(delete_Tool);
                    }
                    delete_msgfromIdentifier.Add(inbox_msg_lists[index].patientIdentifier);
                    delete_msgId.Add(messageId);
                }
            }

            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
            }
        }
        /// <summary>
        /// Deletes the selected messages. It pairs each selected id with its stored identifier,
        /// sends them as one JSON body, then reloads the inbox. The busy state is shown before the
        /// check for an empty selection.
        /// </summary>
        private async void Delete_Tool_Activated(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            activity_indicator.IsRunning = true; activity_indicator.IsVisible = true;
            loadingLabel.IsVisible = true;
            {
                try
                {
                    if (delete_msgId.Count <= 0)
                    {
                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_deleteValidation, CareWorker.Resources.AppResources.alert_ok);
                    }
                    else
                    {
                        List<Delete_Msg_Model> delete_list = new List<Delete_Msg_Model>();
                        // Joins the two parallel lists by position. For example, ids [A, B] and
                        // identifiers [x, y] become the pairs (A, x) and (B, y).
                        for (int i = 0; i < delete_msgId.Count; i++)
                        {
                            Delete_Msg_Model deleteObj = new Delete_Msg_Model();
                            deleteObj.messageId = delete_msgId[i];
                            deleteObj.fromIdentifier = delete_msgfromIdentifier[i];
                            delete_list.Add(deleteObj);
                        }

                        // Json.NET serializes this with its default settings: a type field plus an
                        // array of id and identifier pairs.
                        Json_Delete_Model json_delete = new Json_Delete_Model()
                        {
                            type = "inbox",
                            messageIdList = delete_list.ToArray()
                        };

                        string postContentType = "application/json";
                        string strpostdata = (JsonConvert.SerializeObject(json_delete));

                        using (HttpClient httpclient = new HttpClient())

                        {
                            {
                                // PostAsync Communication Service
                                var result = await httpclient.PostAsync(Constants.baseUrl + Constants.deleteMessages,
                                    new StringContent(strpostdata, Encoding.UTF8, postContentType));
                                // A non-success HTTP status throws, which skips the reload and
                                // goes to the catch.
                                result.EnsureSuccessStatusCode();
                                var response = JsonConvert.DeserializeObject<JsonResponse_InboxMsg>
                                    (await result.Content.ReadAsStringAsync());
                                // On a non-success code no alert is shown, and the toolbar item
                                // stays until the reload removes it.
                                if (response.ResponseCode.Equals("102"))
                                {
                                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_deleteSuccess, CareWorker.Resources.AppResources.alert_ok);

                                    //remove delete icon from toolbar
                                    ToolbarItems.Remove(delete_Tool);
                                }
                                // The busy state is cleared and the list reloads whatever the code
                                // was. The reload also clears both selection lists. It is not
                                // awaited, so this handler ends while the request is still
                                // running.
                                overlay.IsVisible = false;
                                activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                                loadingLabel.IsVisible = false;

                                // call inbox /outbox service
                                Call_GetInbox_Messages();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // This covers serialization, network and status errors: they are tracked, the
                    // busy state is cleared and the failure alert is shown, but the selection is
                    // kept.
                    Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "SendMessages_Form"}
             });
                    overlay.IsVisible = false;
                    activity_indicator.IsRunning = false; activity_indicator.IsVisible = false;
                    loadingLabel.IsVisible = false;
                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_inbox_failed, CareWorker.Resources.AppResources.alert_ok);
                }
            }
        }
    }
}
