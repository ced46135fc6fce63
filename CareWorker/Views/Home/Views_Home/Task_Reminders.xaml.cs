/*
 * Fetches the user's task reminders from a web service and shows one card for each, where the user
 * can mark the task done or not done. The constructor builds a scrolling stack that holds two
 * grids: r1 for tasks with no status and r2 for tasks that already have one. It then starts
 * GetReminders, which posts the stored email and session token and adds a card with a yes image
 * and a no image for each task. Every tappable image shares one TapGestureRecognizer, so taps go
 * to Update_Tapped. A yes tap posts a completed status at once, while a no tap stores both images
 * in the static fields and shows the overlay, whose OK button sends the incomplete status with the
 * entered reason. During each request the page content is swapped for the activity indicator and
 * is rebuilt around root afterwards.
 */
using System;
using System.Threading.Tasks;
using CareWorker.Models.RequestJSON;
using Newtonsoft.Json;
using Segment.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Collections.Generic;
using CareWorker.Models.ResponseJSON;
using System.Linq;
using CareWorker.Interfaces;
using CareWorker.Data;
using CareWorker.Resources;
using Segment;

namespace CareWorker.Views.Home.Views_Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Task_Reminders : ContentPage
    {
        /// <summary>
        /// Outlives every content swap: after each request, root is wrapped in a new ScrollView and
        /// set as Content again.
        /// </summary>
        StackLayout root;
        ActivityIndicator activityIndicator;
        Grid r1;
        Grid r2;
        /// <summary>
        /// Set by Update_Tapped when a no image is tapped and read by OnOKButtonClicked: i1 is the
        /// tapped image and i2 its sibling in the same grid. Being static, they are shared by every
        /// instance of the page.
        /// </summary>
        public static Image i1, i2;
        /// <summary>
        /// One recognizer serves every image, and UpdateStatus moves it from the tapped image to
        /// its sibling, so in an answered card only the image not yet chosen responds.
        /// </summary>
        TapGestureRecognizer update;
        public Task_Reminders()
        {
            InitializeComponent();

            try
            {
                root = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 20, 20, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                activityIndicator = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

                // Rows in these grids are assigned by the position counters in GetReminders, one
                // card per row.
                r1 = new Grid();
                r2 = new Grid();
                update = new TapGestureRecognizer();

                update.Tapped += Update_Tapped;
                Content = new ScrollView { Content = root };

                root.Children.Add(r1);
                root.Children.Add(r2);

                // GetReminders is async void, so the constructor carries on before the reminders
                // arrive, and the content set just above is immediately replaced by the indicator.
                GetReminders();

                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Call Reminders Screen", new Properties() { { "type", "Caregiver" } });

                if (ToolbarItems.Count > 0)
                {
                    // The badge goes on the second toolbar item and shows the stored badge count.
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }

            }
            catch (Exception ex)
            {
                // Errors are only reported to analytics with stack trace, message and class name;
                // the user sees nothing.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }
        /// <summary>
        /// The sender is one image inside a card's grid. Its sibling is found by child index: if
        /// the tapped image is child 0, the other is child 1, otherwise child 0.
        /// </summary>
        async void Update_Tapped(object sender, EventArgs e)
        {
            try
            {
                var prim = (Image)sender;
                var g = (Grid)prim.Parent;

                var parent = (StackLayout)g.Parent;

                Image i;

                if (g.Children.IndexOf(prim) == 0)
                {
                    i = (Image)g.Children[1];
                }
                else
                {
                    i = (Image)g.Children[0];
                }

                // The action depends on the text form of the file image source. An image whose
                // source is neither plain yes nor plain no, such as an already selected one, does
                // nothing.
                if (prim.Source.ToString().Equals("File: taskyes.png"))
                {
                    // Completing needs no reason, so the status is sent straight away.
                    await UpdateStatus(0, prim, i);
                }
                else if (prim.Source.ToString().Equals("File: taskno.png"))
                {
                    // Marking as not done needs a reason first, so the pair is kept for
                    // OnOKButtonClicked and the overlay replaces the whole page content.
                    i1 = prim;
                    i2 = i;
                    Content = overlay;
                    overlay.IsVisible = true;
                }




            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }
        /// <summary>
        /// A d of 0 marks the task completed, and any other value marks it incomplete. img is the
        /// tapped image and other its sibling. For example, with d 0, img becomes
        /// task_select_yes.png, other goes back to taskno.png, and the recognizer moves to other,
        /// so the user can still switch to no later.
        /// </summary>
        public async Task UpdateStatus(int d, Image img, Image other)
        {

            try
            {
                Content = activityIndicator;
                activityIndicator.IsRunning = true;
                activityIndicator.IsVisible = true;

                // For a completed task the reason is posted as an empty string.
                string s1 = "", s2 = "", reason = "", status = "";

                if (d == 0)
                {
                    s1 = "task_select_yes.png";
                    s2 = "taskno.png";
                    status = "Completed";
                }
                else
                {
                    s1 = "tasknot.png";
                    s2 = "taskyes.png";
                    status = "Incompleted";

                    if (EnteredRecord.Text != null)
                    {
                        reason = EnteredRecord.Text;
                    }
                } 

                using (var cl = new HttpClient())
                {
                    // img.ClassId holds the taskId that GetReminders gave both images, so it
                    // identifies the task on the server.
                    var content = new FormUrlEncodedContent(new[]
                    {
                   new KeyValuePair<string,string>("id",img.ClassId),
                   new KeyValuePair<string,string>("jwtToken",Utils.Settings.SessionId),
                   new KeyValuePair<string,string>("reason",reason),
                   new KeyValuePair<string,string>("taskStatus",status)

                });
                    var res = await cl.PostAsync(Constants.baseUrl + Constants.addRemindersTask, content);
                    // A non-success HTTP status throws here. The catch below then puts the
                    // list back as the page content.
                    res.EnsureSuccessStatusCode();

                    // The reply is read with the same response type as the list call; only its
                    // code and message are used here.
                    Json_Response_GetReminders data = JsonConvert.DeserializeObject<Json_Response_GetReminders>(await res.Content.ReadAsStringAsync());

                    string rCode = data.responseCode;

                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Response of WS" + Constants.addRemindersTask, new Segment.Model.Properties() { { "User Email", Utils.Settings.Email }, { "Response Message", data.responseMessage }, { "Response Code", data.responseCode } });

                    // Only code 102 changes the card. Any other code leaves the images as they
                    // were and shows no message.
                    if (rCode == "102")
                    {
                        img.Source = s1;
                        other.Source = s2;
                        // Removing before adding moves the single shared recognizer rather than
                        // leaving it on both images.
                        img.GestureRecognizers.Remove(update);
                        other.GestureRecognizers.Add(update);
                    }
                }
               
                Content = new ScrollView { Content = root };
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                // The list is restored even on failure, so the page never stays stuck on the
                // indicator.
                Content = new ScrollView { Content = root };
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }
        /// <summary>
        /// UpdateStatus is not awaited. It runs until its first await, having already shown the
        /// indicator, then returns here, and the line below puts the list back while the post is
        /// still pending. When the post finishes, UpdateStatus sets the list again. Errors inside
        /// UpdateStatus are caught there, not by this catch.
        /// </summary>
        private void OnOKButtonClicked(object sender, EventArgs args)
        {
            try
            {
                overlay.IsVisible = false;
                UpdateStatus(1, i1, i2);
                Content = new ScrollView { Content = root };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }

        /// <summary>
        /// Hides the overlay and shows the list without posting anything. i1 and i2 keep their
        /// values until the next no tap.
        /// </summary>
        private async void OnCancelButtonClicked(object sender, EventArgs args)
        {
            try
            {
                overlay.IsVisible = false;
                Content = new ScrollView { Content = root };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }
        private void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // The push is not awaited, so this catch only sees errors raised before the
                // navigation starts.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replaces the whole main page with a fresh navigation stack rooted at HomePage,
                // using the same bar colours as the fallback in GetReminders.
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }
        }

        /// <summary>
        /// Posts the email and token, and on code 102 builds one card per task. Any other code
        /// shows an alert and sends the user back to HomePage.
        /// </summary>
        public async void GetReminders()
        {
            try
            {
                Content = activityIndicator;
                activityIndicator.IsRunning = true;
                activityIndicator.IsVisible = true;
                using (var cl = new HttpClient())
                {
                    var content = new FormUrlEncodedContent(new[]
                    {
                   new KeyValuePair<string,string>("emailId",Utils.Settings.Email), new KeyValuePair<string,string>("jwtToken",Utils.Settings.SessionId)
                });
                    var res = await cl.PostAsync(Constants.baseUrl + Constants.getRemindersTask, content);
                    res.EnsureSuccessStatusCode();

                    Json_Response_GetReminders data = JsonConvert.DeserializeObject<Json_Response_GetReminders>(await res.Content.ReadAsStringAsync());

                    string rCode = data.responseCode;

                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Response of WS" + Constants.getRemindersTask, new Segment.Model.Properties() { { "User Email", Utils.Settings.Email }, { "Response Message", data.responseMessage }, { "Response Code", data.responseCode } });

                    if (rCode == "102")
                    {
                        // Sorted by createdOn, largest first, so cards are added in that order
                        // within each grid.
                        data.dataList = data.dataList.OrderByDescending(o => o.createdOn).ToArray();

                        // Each grid keeps its own row counter. For example, statuses null,
                        // "completed", null put two cards in r1 at rows 0 and 1 and one in r2 at
                        // row 0.
                        int positionR1 = 0, positionR2 = 0;
                        

                        foreach (JsonTaskReminder cm in data.dataList)
                        {
                            StackLayout s1 = new StackLayout();

                            Grid grid1 = new Grid();
                            grid1.RowDefinitions.Add(new RowDefinition
                            {
                                Height = new GridLength(45)
                            });

                            // These locals hide the static i1 and i2 fields; both images carry the
                            // taskId in ClassId for UpdateStatus to send.
                            Image i1 = new Image
                            {
                                Source = "taskyes.png",
                                ClassId = cm.taskId

                            };

                            Image i2 = new Image
                            {
                                Source = "taskno.png",
                                ClassId = cm.taskId
                            };

                            Label eid = new Label
                            {
                                Text = cm.taskName,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = Color.Black,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                            };

                            Label ag = new Label
                            {
                                Text = AppResources.taskreminders_postedby + " - " + cm.agencyName,
                                TextColor = Color.Black,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                            };

                            Label dt = new Label
                            {
                                Text = AppResources.taskreminders_on +" "+ DateTime.Parse(cm.createdOn).ToString("MM-dd-yyyy h:mm tt"),
                                TextColor = Color.Black,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                            };


                            s1.Children.Add(eid);
                            s1.Children.Add(ag);
                            s1.Children.Add(dt);
                            s1.Children.Add(grid1);
                            // i2 is added first, so the no image is child 0 and the yes image
                            // child 1; Update_Tapped only needs the two to be siblings.
                            grid1.Children.Add(i2, 1, 0);
                            grid1.Children.Add(i1, 0, 0);



                            Frame frame = new Frame
                            {
                                Content = s1,
                                HasShadow = false

                            };

                            frame.BorderColor = Color.FromHex("#218fcc");

                            frame.Margin = new Thickness(0, 0, 0, 10);

                            try
                            {
                                // A null status leaves both images tappable and puts the card in
                                // r1. Only an exact lowercase "completed" shows yes as chosen; any
                                // other text, including "Completed" as posted by UpdateStatus, is
                                // shown as not done. Both of those cases go to r2, with only the
                                // unchosen image tappable.
                                if (cm.taskStatus == null)
                                {
                                    i1.GestureRecognizers.Add(update);
                                    i2.GestureRecognizers.Add(update);
                                    r1.Children.Add(frame, 0, positionR1);
                                    positionR1++;
                                }
                                else if (cm.taskStatus.Equals("completed"))
                                {
                                    i1.Source = "task_select_yes.png";
                                    i2.GestureRecognizers.Add(update);
                                    r2.Children.Add(frame, 0, positionR2);
                                    positionR2++;
                                }
                                else
                                {
                                    i2.Source = "tasknot.png";
                                    i1.GestureRecognizers.Add(update);
                                    r2.Children.Add(frame, 0, positionR2);
                                    positionR2++;
                                }
                            }
                            catch (Exception f)
                            {
                                f.ToString();
                                // A failure placing one card is logged, and the loop moves on to
                                // the next task.
                                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception in WS " + Constants.getRemindersTask, new Segment.Model.Properties() { { "User Email", Utils.Settings.Email }, { "Exception Message", f.Message }, { "Exception Code", f.StackTrace } });
                            }


                        }

                        



                    }
                    else
                    {
                        // Reached for any code other than 102, including an empty list if the
                        // server reports it that way; the page is then replaced by HomePage.
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_taskreminders_notFound, AppResources.alert_ok);
                        Application.Current.MainPage = new NavigationPage(new HomePage())
                        {
                            BarBackgroundColor = Color.FromHex("#393f4d"),
                            BarTextColor = Color.White
                        };

                    }
                }
              
                // Restores the list even after the redirect above, so this page's content is ready
                // if it is shown again.
                Content = new ScrollView { Content = root };
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;

            }
            catch (Exception ex)
            {
                Content = new ScrollView { Content = root };
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", GetType().Name } });

            }

        }
    }
}
