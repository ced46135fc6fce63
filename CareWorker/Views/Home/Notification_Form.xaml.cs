/*
 * Shows the caregiver's stored notifications in a list built in code, newest first, and lets the
 * user delete them one at a time or all at once. The constructor wires two shared tap recognizers
 * and starts getNotificationListAsync. That method reads the local database, builds one bordered
 * frame per notification inside grid1, resets the badge counters and makes stack1 the page
 * content. DeleteTap_Tapped and DeleteAll_Tapped then remove entries from the database and from
 * that visual tree, relying on the exact nesting the loader built. Exceptions in the constructor,
 * the loader and the three event handlers are sent to Segment as an "Exception" track event
 * instead of being rethrown.
 */
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Resources;
using CareWorker.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notification_Form : ContentPage
    {
        /// <summary>
        /// Notifications as loaded, sorted newest first. This is null until the loader assigns it,
        /// and single deletes never remove entries from it, so its count stays at the loaded value
        /// until delete-all clears it.
        /// </summary>
        List<NotificationTable> lt;
        /// <summary>
        /// Holds one row per notification, and each card frame is placed at column 0, row i.
        /// </summary>
        Grid grid1;
        /// <summary>
        /// Root layout that the loader assigns as the page Content, replacing whatever the XAML
        /// created.
        /// </summary>
        StackLayout stack1;
        DBConnection manager;
        private string date = "", latestDate = "";
        /// <summary>
        /// One recognizer is shared by every delete image, and the handler tells the images apart
        /// by sender and ClassId.
        /// </summary>
        TapGestureRecognizer deleteTap;
        TapGestureRecognizer deleteAll;
        public Notification_Form()
        {
            grid1 = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            stack1 = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            deleteTap = new TapGestureRecognizer();
            deleteAll = new TapGestureRecognizer();
            try
            {
                Segment.Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Notification Screen Called", new Segment.Model.Properties(){
                     {"type", "Caregiver"}
                });
                deleteTap.Tapped += DeleteTap_Tapped;

                deleteAll.Tapped += DeleteAll_Tapped;
                // Runs before the loader replaces Content, so the XAML layout shows only until
                // stack1 is assigned.
                InitializeComponent();

                manager = DBConnection.DefaultManager;
                // Not awaited, so the constructor returns once the loader reaches its first await.
                // Any later error is caught by the loader's own handler, not by the catch below.
                getNotificationListAsync();
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {"Exception ", e.StackTrace},
                {"Exception Message ", e.Message},
                {"Exception Class ", "Notification_Form"}
            });
            }

        }

        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replaces the main page with a fresh navigation stack rooted at HomePage rather
                // than popping, so this page and its history are discarded.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {"Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "Notification_Form"}
            });
            }
        }

        protected override void OnAppearing()
        {
            // Toolbar items are kept only when the agency is connected, the email is verified and
            // an agency has been entered; otherwise all of them are removed.
            if (Settings.isAgencyConnected && Settings.isEmailVerified && Settings.hasEnteredAgency)
            {

            }
            else
            {
                ToolbarItems.Clear();
            }
        }

        private async Task getNotificationListAsync()
        {
            try
            {
                ObservableCollection<NotificationTable> ntList = await manager.GetNotificationAsync();
                lt = ntList.ToList();
                // NotifDate is a string, as the parse below shows, so this descending order
                // compares text, not dates.
                lt = lt.OrderByDescending(o => o.NotifDate).ToList();
                for (int i = 0; i < lt.Count; i++)
                {
                    Frame _cv = new Frame
                    {
                        BackgroundColor = Color.White,
                        HasShadow = false,
                        CornerRadius = 0,
                        BorderColor = Color.Black,
                        Margin = new Thickness(5),
                    };

                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    StackLayout _s = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                    };

                    StackLayout _sLbl = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Start,
                    };

                    Label _lbl1 = new Label
                    {
                        TextColor = Color.Black,
                    };
                    _lbl1.LineBreakMode = LineBreakMode.WordWrap;
                    _lbl1.HorizontalOptions = LayoutOptions.Fill;
                    FormattedString fs = new FormattedString();

                    fs.Spans.Add(new Span { Text = lt[i].Alert, ForegroundColor = Color.Black, FontSize = 18 });

                    try
                    {
                        // If NotifDate fails to parse, the exception is swallowed and the card
                        // shows only the alert text. A parsed time of 14:05 renders through "hh:mm
                        // tt" as "02:05 PM".
                        fs.Spans.Add(new Span { Text = "\n" + DateTime.Parse(lt[i].NotifDate).ToString("MM-dd-yyyy hh:mm tt"), ForegroundColor = Color.Black, FontSize = 13 });
                    }
                    catch (Exception e)
                    {
                    }
                    _lbl1.FormattedText = fs;

                    StackLayout _sDel = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                    };

                    // ClassId carries the notification Id, which DeleteTap_Tapped passes to the
                    // database.
                    Image _imgDel = new Image { Source = "delete.png", HeightRequest = 20, WidthRequest = 20, ClassId = lt[i].Id };
                    _imgDel.GestureRecognizers.Add(deleteTap);
                    _imgDel.HorizontalOptions = LayoutOptions.End;
                    // The nesting Frame > _s > _sDel > _imgDel is what DeleteTap_Tapped walks back
                    // up through Parent, so changing it breaks those casts.
                    _sLbl.Children.Add(_lbl1);
                    _s.Children.Add(_sLbl);
                    _sDel.Children.Add(_imgDel);
                    _s.Children.Add(_sDel);
                    _cv.Content = _s;
                    grid1.Children.Add(_cv, 0, i);
                }
                // The badge counters reset only after the loop finishes. If GetNotificationAsync
                // or card building throws first, they keep their values.
                Settings.badgeCount = 0;
                App.bagdgeNo = 0;
                // An empty list gets a single not-found card in row 0, and the grid is added
                // without a scroll view or a delete-all button.
                if (lt.Count == 0)
                {
                    Frame _cv = new Frame
                    {
                        BackgroundColor = Color.White,
                        HasShadow = false,
                        CornerRadius = 0,
                        BorderColor = Color.Black,
                        Margin = new Thickness(5),
                    };

                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    StackLayout _s = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                    };

                    Label _lbl1 = new Label
                    {
                        TextColor = Color.Black,
                        FontSize = 18
                    };
                    _lbl1.LineBreakMode = LineBreakMode.WordWrap;
                    _lbl1.Text = AppResources.notification_noFound;

                    _s.Children.Add(_lbl1);
                    _cv.Content = _s;
                    grid1.Children.Add(_cv, 0, 0);
                    stack1.Children.Add(grid1);
                }
                else
                {
                    Frame _btnFrame = new Frame
                    {
                        HasShadow = false,
                        CornerRadius = 10,
                        Padding = 0,
                        Margin = new Thickness(5),
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.FromHex("#af553b"),
                    };
                    // The whole rounded frame is the tap target for deleting everything.
                    _btnFrame.GestureRecognizers.Add(deleteAll);

                    StackLayout _s1 = new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#af553b"),
                        VerticalOptions = LayoutOptions.Fill,
                        Margin = 0
                    };
                    StackLayout _sFrame = new StackLayout()
                    {
                        BackgroundColor = Color.FromHex("#e87256"),
                        Margin = 0
                    };
                    StackLayout _s6 = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0
                    };
                    // The button's visible content is _s6, which ends up holding only the label.
                    _btnFrame.Content = _s6;
                    Image image = new Image { Source = "delete_white.png", HeightRequest = 25, WidthRequest = 25, Margin = 10 };
                    _s1.Children.Add(image);
                    Label _lbl = new Label
                    {
                        Text = AppResources.notification_deleteAll,
                        TextColor = Color.White,
                        FontSize = 15,
                        Margin = 10,
                    };
                    _sFrame.Children.Add(_lbl);
                    _s6.Children.Add(_lbl);
                    // The grid sits inside a ScrollView so a long list scrolls while the
                    // delete-all button stays below it.
                    stack1.Children.Add(new ScrollView() { Content = grid1 });
                    stack1.Children.Add(_btnFrame);
                }
                Content = stack1;
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {"Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "Notification_Form"}
            });
                var excc = ex.GetBaseException();

            }
        }

        async void DeleteAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                // If lt is still null because loading failed or has not finished, Count throws and
                // the catch below tracks it.
                if (lt.Count > 0)
                {
                    if (await DisplayAlert(AppResources.alert_message, AppResources.alert_notification_deleteConfirm, AppResources.alert_yes, AppResources.alert_no))
                    {
                        // lt is cleared before the database call. If DeleteAllNotifications
                        // throws, the cards stay on screen, but the next tap shows the not-found
                        // alert.
                        lt.Clear();
                        await manager.DeleteAllNotifications();
                        // Clearing stack1 drops both the scroll view and the button; grid1 keeps
                        // its frames but is no longer displayed.
                        stack1.Children.Clear();
                        Frame _cv = new Frame
                        {
                            BackgroundColor = Color.LightSkyBlue,
                            HasShadow = false,
                            CornerRadius = 0,
                            OutlineColor = Color.White,
                            Margin = new Thickness(5),
                        };

                        StackLayout _s = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Fill,
                        };

                        Label _lbl1 = new Label
                        {
                            TextColor = Color.Black,
                            FontSize = 20
                        };
                        _lbl1.LineBreakMode = LineBreakMode.WordWrap;
                        _lbl1.Text = AppResources.notification_noFound;

                        _s.Children.Add(_lbl1);
                        _cv.Content = _s;
                        stack1.Children.Add(_cv);
                    }
                }
                else
                {
                    // Reached when lt was empty at load time or has already been cleared by an
                    // earlier delete-all.
                    await DisplayAlert(AppResources.alert_message, AppResources.notification_noFound, AppResources.alert_ok);
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {"Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "Notification_Form"}
                });
            }
        }

        private async void DeleteTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender is one of the delete images, since the shared recognizer is attached
                // only to those.
                var img = (Image)sender;

                // img.Parent is _sDel, its parent is the row layout _s, and that layout's parent
                // is the card Frame.
                StackLayout s = (StackLayout)((StackLayout)img.Parent).Parent;
                Frame f = (Frame)s.Parent;
                // The notification Id was stored in ClassId when the card was built.
                var getId = img.ClassId;

                // The database delete is awaited before the frame is removed, so if it throws the
                // card stays visible.
                await manager.DeleteSingleNotifications(getId);

                // Only the frame is removed: its row definition remains, so the other frames keep
                // their row indices, and lt still contains the entry.
                grid1.Children.Remove(f);
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties(){
                {"Exception ", ex.StackTrace},
                {"Exception Message ", ex.Message},
                {"Exception Class ", "Notification_Form"}
            });
            }
        }
    }
}
