/*
 * Shows the signed-in user's sent messages and lets them open or delete them. CallSMSAsync posts a
 * form request, formats each returned message's date and background color, and binds the array to
 * messagesList; OnAppearing runs it every time the page is shown. Tapping a row or a button finds
 * the message by the sender's ClassId in outbox_msg_lists and pushes Outbox_Details. Tapping a
 * message image toggles it in two index-aligned selection lists. The delete toolbar item sends the
 * selected pairs as JSON and then reloads, which clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Data;
using Newtonsoft.Json;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Home.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Outbox : ContentPage
    {
        /// <summary>
        /// Copy of the last loaded message array, used to look up a message by messageId or by its
        /// position in messageID_List; replaced on each successful load.
        /// </summary>
        private List<JsonResponse_Outbox_List> outbox_msg_lists = new List<JsonResponse_Outbox_List>();
        public List<Delete_Msg_Model> list_delete_msg = new List<Delete_Msg_Model>();
        /// <summary>
        /// Selected message ids, in the order they were checked; Delete_Tool_Activated pairs entry
        /// i here with entry i of delete_msgfromIdentifier.
        /// </summary>
        public List<string> delete_msgId = new List<string>();
        public List<string> delete_msgfromIdentifier = new List<string>();
        /// <summary>
        /// Message ids in server order, so an id's index here is also its index in
        /// outbox_msg_lists.
        /// </summary>
        public List<string> messageID_List = new List<string>();
        /// <summary>
        /// One reused toolbar item: added when the first message is checked and removed when the
        /// last is unchecked, after a delete or on reload; its Activated handler is attached once
        /// in the constructor.
        /// </summary>
        ToolbarItem delete_Tool = new ToolbarItem
        {
            Text = "Delete",
            IconImageSource = "delete_white.png",
            Order = ToolbarItemOrder.Primary,
            Priority = 1,
        };
        /// <summary>
        /// Reloads on every appearance, so coming back from Outbox_Details refreshes the list;
        /// CallSMSAsync is not awaited and handles its own exceptions, so this catch only sees
        /// synchronous failures.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                Segment.Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Message Outbox Screen", new Segment.Model.Properties { { "type", "Caregiver App" } });
                CallSMSAsync();
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "SendMsg_Form" } });
            }
        }
        public Outbox()
        {
            InitializeComponent();
            delete_Tool.Activated += Delete_Tool_Activated;
            NavigationPage.SetBackButtonTitle(this, "Back");
        }

        /// <summary>
        /// Uses the stored email and session token, swaps the page content to the spinner while the
        /// request runs, and only binds the list when the response code is "102"; any other code,
        /// an empty list or an exception ends in the same failure alert.
        /// </summary>
        public async Task CallSMSAsync()
        {
            try
            {
                // The reloaded list shows unchecked images, so old selections are dropped here;
                // otherwise a later delete could include messages that no longer look checked.
                delete_msgId.Clear();
                delete_msgfromIdentifier.Clear();
                messageID_List.Clear();
                ToolbarItems.Remove(delete_Tool);
                // The spinner replaces the whole content; parentStack is restored after the
                // response is parsed or in the catch below.
                Content = activity_indicator;
                activity_indicator.IsRunning = true;
                activity_indicator.IsVisible = true;
                int i = 0;
                using (HttpClient httpClient = new HttpClient())
                {
                    var values = new List<KeyValuePair<string, string>>
                                       {
                                           new KeyValuePair<string, string>("emailId", Utils.Settings.Email),
                                           new KeyValuePair<string, string>("boxType", "Outbox"),
                                           new KeyValuePair<string, string>("jwtToken",Utils.Settings.SessionId)
                                       };

                    var content = new FormUrlEncodedContent(values);
                    var response = await httpClient.PostAsync(Constants.baseUrl + Constants.showInboxOutboxMsgs, content);
                    // A non-success HTTP status throws here and goes to the catch, which restores
                    // parentStack and shows the failure alert.
                    response.EnsureSuccessStatusCode();
                    var userJson = await response.Content.ReadAsStringAsync();
                    var user = JsonConvert.DeserializeObject<JsonResponseOutbox>(userJson);
                    var Server_response_code = user.ResponseCode;
                    activity_indicator.IsVisible = false;
                    activity_indicator.IsRunning = false;
                    Content = parentStack;
                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID,"Response of Outbox WS "+ Constants.showInboxOutboxMsgs, new Segment.Model.Properties { { "User Email",Utils.Settings.Email },  { "Response Code", user.ResponseCode }, { "Response Message", user.ResponseMessage } });
                    if (Server_response_code.Equals("102"))
                    {


                        // A null messageList throws here and ends in the outer catch with the
                        // failure alert.
                        outbox_msg_lists = user.messageList.ToList();


                        foreach (var item in user.messageList)
                        {


                            // Added in server order, keeping positions in messageID_List equal to
                            // positions in outbox_msg_lists.
                            messageID_List.Add(item.messageId);
                            i = i + 1;
                        }
                        // Failures here are swallowed, so one date that DateTime.Parse cannot read
                        // stops formatting for that and later items, but the list is still bound
                        // below.
                        try
                        {
                            for (int j = 0; j < user.messageList.Length; j++)
                            {
                                if (!string.IsNullOrWhiteSpace(user.messageList[j].createdOn))
                                {
                                    // Parsed with the current culture and rewritten as abbreviated
                                    // month name, two-digit day, comma and four-digit year.
                                    user.messageList[j].createdOn = DateTime.Parse(user.messageList[j].createdOn).ToString("MMM dd, yyyy");
                                }
                                // Only the exact value "Read" gets the white background; any other
                                // non-blank value gets grey, and a blank or null isView leaves
                                // bgColor unchanged.
                                if (!string.IsNullOrWhiteSpace(user.messageList[j].isView))
                                {
                                    if (user.messageList[j].isView.Equals("Read"))
                                    {
                                        user.messageList[j].bgColor = "#fff";
                                    }
                                    else
                                    {
                                        user.messageList[j].bgColor = "#dee0e2";
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                        // An empty list hides the ListView and shows the same alert as a failed
                        // request.
                        if (user.messageList.Length != 0)
                        {
                            messagesList.IsVisible = true;
                            messagesList.ItemsSource = user.messageList;
                        }
                        else
                        {
                            messagesList.IsVisible = false;
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_inbox_failed, AppResources.alert_ok);
                        }
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_inbox_failed, AppResources.alert_ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "SendMsg_Form" } });
                activity_indicator.IsVisible = false;
                activity_indicator.IsRunning = false;
                Content = parentStack;
                await DisplayAlert(AppResources.alert_message, AppResources.alert_inbox_failed, AppResources.alert_ok);
            }
        }
        /// <summary>
        /// The tapped layout's ClassId is compared with messageId; if nothing matches, aptIndex
        /// stays 0 and the first message opens, and with an empty list the indexing throws into the
        /// catch.
        /// </summary>
        async void OnStackClicked(object sender, EventArgs e)
        {
            try
            {
                var message_stackLayout = (StackLayout)sender;
                // Sets the background to white, the same color the load gives to read messages.
                message_stackLayout.BackgroundColor = Color.White;
                string selected_msg_id = message_stackLayout.ClassId;
                int aptIndex = 0;
                var get_msg_model_data = outbox_msg_lists.Where(item => item.messageId.Equals(selected_msg_id));
                if (get_msg_model_data.Count() > 0)
                {
                    aptIndex = outbox_msg_lists.IndexOf(get_msg_model_data.ElementAt(0));
                }
                await Navigation.PushAsync(new Outbox_Details(outbox_msg_lists[aptIndex]));
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "SendMsg_Form" } });
            }
        }

        /// <summary>
        /// Same lookup as OnStackClicked, driven by a button's ClassId; here the push is not
        /// awaited.
        /// </summary>
        void btnView(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;

                string selected_msg_id = btn.ClassId;
                int aptIndex = 0;
                var get_msg_model_data = outbox_msg_lists.Where(item => item.messageId.Equals(selected_msg_id));
                if (get_msg_model_data.Count() > 0)
                {
                    aptIndex = outbox_msg_lists.IndexOf(get_msg_model_data.ElementAt(0));
                }
                Navigation.PushAsync(new Outbox_Details(outbox_msg_lists[aptIndex]));
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "SendMsg_Form" } });
            }
        }

        /// <summary>
        /// Toggles one message in or out of the delete selection; the current image source tells
        /// which state it is in.
        /// </summary>
        void msg_Image_Tapped(object sender, EventArgs e)
        {
            try
            {
                var message_image = (Image)sender;
                var selected_msgId = message_image.ClassId;

                // An id not found gives -1, and the indexing below then throws into the catch,
                // leaving the selection unchanged.
                var SelectAll_Image_Position = messageID_List.IndexOf(selected_msgId);

                if (message_image.Source != null)
                {
                    // A source that names the checked icon means the message is selected, so this
                    // branch unchecks it and puts back its 60x60 logo.
                    if (message_image.Source.ToString().Contains("msg_delte_checked"))
                    {
                        message_image.Source = outbox_msg_lists[SelectAll_Image_Position].logoImage;
                        message_image.HeightRequest = 60;
                        message_image.WidthRequest = 60;
                        // The position is read before Remove so that RemoveAt below takes the
                        // identifier that was added with this id.
                        int position = delete_msgId.IndexOf(selected_msgId);
                        delete_msgId.Remove(selected_msgId);
                        // Checked after the removal, so the toolbar item goes away when the last
                        // selected message is unchecked.
                        if (delete_msgId.Count <= 0)
                        {
                            ToolbarItems.Remove(delete_Tool);
                        }
                        // The identifier at the id's position goes with it, so the two lists stay
                        // index-aligned.
                        delete_msgfromIdentifier.RemoveAt(position);
                    }
                    else
                    {
                        message_image.HeightRequest = 30;
                        message_image.WidthRequest = 30;
                        message_image.Source = "msg_delte_checked.png";
                        // Checked before the add, so the toolbar item appears on the first
                        // selection only and is never added twice.
                        if (delete_msgId.Count <= 0)
                        {
                            ToolbarItems.Add(delete_Tool);
                        }
                        delete_msgfromIdentifier.Add(outbox_msg_lists[SelectAll_Image_Position].patientIdentifier);
                        delete_msgId.Add(selected_msgId);
                    }

                }
                else
                {
                    // A null image source counts as unchecked and is selected the same way as the
                    // branch above.
                    message_image.HeightRequest = 30;
                    message_image.WidthRequest = 30;
                    message_image.Source = "msg_delte_checked.png";
                    if (delete_msgId.Count <= 0)
                    {
                        ToolbarItems.Add(delete_Tool);
                    }
                    delete_msgfromIdentifier.Add(outbox_msg_lists[SelectAll_Image_Position].patientIdentifier);
                    delete_msgId.Add(selected_msgId);
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "SendMsg_Form" } });
            }
        }

        /// <summary>
        /// Builds one Delete_Msg_Model per selected id, paired by index with its identifier; for
        /// example ids [a, b] and identifiers [p, q] become (a, p) and (b, q). Sends them as JSON
        /// with type "outbox".
        /// </summary>
        private async void Delete_Tool_Activated(object sender, EventArgs e)
        {
            Content = activity_indicator;
            activity_indicator.IsRunning = true;
            activity_indicator.IsVisible = true;

            try
            {
                // With nothing selected, only a validation alert is shown and no request is made.
                if (delete_msgId.Count > 0)
                {
                    List<Delete_Msg_Model> delete_messages = new List<Delete_Msg_Model>();
                    for (int i = 0; i < delete_msgId.Count; i++)
                    {
                        Delete_Msg_Model model = new Delete_Msg_Model();
                        model.messageId = delete_msgId[i];
                        model.fromIdentifier = delete_msgfromIdentifier[i];
                        delete_messages.Add(model);
                    }
                    Json_Delete_Model model_delete = new Json_Delete_Model();
                    model_delete.type = "outbox";
                    model_delete.messageIdList = delete_messages.ToArray();
                    var contentType = "application/json";
                    var deletejson = JsonConvert.SerializeObject(model_delete);
                    var response = new HttpResponseMessage();
                    using (HttpClient httpClientt = new HttpClient())
                    {
                        response = await httpClientt.PostAsync(Constants.baseUrl + Constants.deleteMessages, new StringContent(deletejson, Encoding.UTF8, contentType));
                    }
                    // A non-success status throws into the catch, which restores parentStack,
                    // shows the failure alert and keeps the current selection.
                    response.EnsureSuccessStatusCode();
                    var res = await response.Content.ReadAsStringAsync();
                    var user = JsonConvert.DeserializeObject<JsonResponseOutbox>(res);
                    // Only code "102" shows the success alert; any other code goes on to reload
                    // without a message.
                    if (user.ResponseCode.Equals("102"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_inbox_deleteSuccess, AppResources.alert_ok);
                        ToolbarItems.Remove(delete_Tool);
                    }
                    activity_indicator.IsVisible = false;
                    activity_indicator.IsRunning = false;
                    Content = parentStack;
                    // The reload clears the selection lists and the toolbar item, whether or not
                    // the delete reported success.
                    CallSMSAsync();
                }
                else
                {
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_inbox_deleteValidation, AppResources.alert_ok);
                    return;
                }
            }
            catch (Exception ex)
            {
                activity_indicator.IsVisible = false;
                activity_indicator.IsRunning = false;
                Content = parentStack;
                await DisplayAlert(AppResources.alert_message, AppResources.alert_inbox_failed, AppResources.alert_ok);
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "SendMsg_Form" } });
            }
        }
    }
}
