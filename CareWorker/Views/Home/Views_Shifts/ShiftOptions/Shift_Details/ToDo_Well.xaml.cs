/*
 * Builds a care-task checklist for one shift. The caregiver answers each task Yes or No, and the
 * answers are saved online or to the local database. The constructor draws the client header, then
 * loads tasks from the plan-of-care web service or from the offline store. Both paths frame
 * ordinary tasks by subcategory, put PRN tasks in a Yes-only frame, and then call
 * CallGetSelectedTask to colour earlier answers. Yes calls CallServiceYesNo at once, while No
 * first asks for a reason in an overlay. Each answer lands in selectedTaskList, which the Save
 * button sends or stores.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using CareWorker.Data;
using CareWorker.Models.OtherModels;
using Segment;
using Segment.Model;
using CareWorker.Interfaces;
using CareWorker.Utils;
using System.Linq;
using CareWorker.LocalDB;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToDo_Well : ContentPage
    {
        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List. Every request, header label
        /// and saved record reads the shift through it, so it must stay a valid index for as long
        /// as the page is open.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Helper that builds the reason radio grid in the constructor.
        /// </summary>
        AddElements addElements = new AddElements();
        /// <summary>
        /// Question text of entries with type "I" from the online plan-of-care response; the
        /// offline load never fills it.
        /// </summary>
        List<string> listInst = new List<string>();
        List<ClockInTaskModel2> listTask = new List<ClockInTaskModel2>();
        /// <summary>
        /// strStatus is "yes" or "no", set by btnYes or OnOKButtonClicked just before
        /// CallServiceYesNo reads it. strReason is the text of the last tapped reason row.
        /// noClicked is the question id of the No button that opened the reason overlay, held until
        /// OK is pressed.
        /// </summary>
        string strStatus = "", strReason = "",noClicked="";
        /// <summary>
        /// Parallel lists filled by CallGetSelectedTask, where the same position in both describes
        /// one earlier answer. The names are matched against question label text, not against ids.
        /// </summary>
        List<string> doneActivityName = new List<string>(), doneActivityStatus = new List<string>();
        /// <summary>
        /// The No button waiting for a reason; OnOKButtonClicked passes it to CallServiceYesNo so
        /// that this button is the one recoloured.
        /// </summary>
        Button btnNoClicked;
        String btnId = "";
        /// <summary>
        /// Reason texts given to the radio group in the overlay; a tapped row's label text becomes
        /// strReason and is sent as the activity reason.
        /// </summary>
        List<string> strRadioList = new List<string>();
        /// <summary>
        /// Answers waiting to be saved, kept to one entry per question id by CallServiceYesNo. The
        /// offline branch of CallGetSelectedTask replaces this list with the one last saved locally
        /// for the appointment.
        /// </summary>
        List<GetActivityTaskList> selectedTaskList = new List<GetActivityTaskList>();
        /// <summary>
        /// Parallel lists where PRN_Tasks[i] is the question text and PRN_TasksQueID[i] its id. The
        /// text list tells CallGetSelectedTask which rows lack a No button, and the id list marks
        /// answers as PRN.
        /// </summary>
        List<string> PRN_Tasks = new List<string>(),PRN_TasksQueID=new List<string>();
        /// <summary>
        /// One recogniser shared by every reason row, so the handler tells rows apart only by its
        /// sender.
        /// </summary>
        TapGestureRecognizer tappedRadio;
        /// <summary>
        /// Holds one Frame per subcategory in first-seen order, followed by the PRN frame. This
        /// order must match existingSub, because an index into existingSub is used to find a
        /// subcategory's frame here.
        /// </summary>
        StackLayout parentTaskStack = new StackLayout { Padding = 10, };
        /// <summary>
        /// Added to the page only after tasks have loaded, and its Clicked handler is attached at
        /// that point, not here.
        /// </summary>
        Button btnSaveTask = new Button { Text = CareWorker.Resources.AppResources.btn_Save, VerticalOptions = LayoutOptions.EndAndExpand, Padding = 10, Margin = 10, BackgroundColor = Color.FromHex("#393f4d"), TextColor = Color.White };
        /// <summary>
        /// Set in the parameterised constructor before any load starts; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private DBConnection dbOffline;
        /// <summary>
        /// One stack per question row: Children[0] is the question Label and Children[1] the
        /// horizontal Yes/No row, with each button inside its own StackLayout. CallGetSelectedTask
        /// casts according to this shape.
        /// </summary>
        List<StackLayout> taskStack = new List<StackLayout>();
        /// <summary>
        /// Subcategory ids in the order their frames were created, so existingSub.IndexOf(id) is
        /// also that frame's position in parentTaskStack; -1 tells the layout methods to start a
        /// new frame.
        /// </summary>
        List<string> existingSub = new List<string>();

        /// <summary>
        /// Builds only the XAML: no header, tasks, reasons or database handle, and indexValue stays
        /// 0.
        /// </summary>
        public ToDo_Well()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Draws the client header, starts the task load for the shift at indexValue and fills the
        /// reason overlay. Any exception in these steps skips the ones after it and is only tracked
        /// to Segment.
        /// </summary>
        public ToDo_Well(int indexValue)
        {
            // Sets the title of the back button shown on pages pushed from this one.
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
            this.indexValue = indexValue;
            
            try
            {
                // Both header branches build the same two-column grid, with the round photo in
                // column 0 and name, times and an empty horizontal stack in column 1. Facility
                // shifts also hide stackClockOut and centre the text, while the other branch fills
                // the width.
                if (Options_Screen.isFacilityShift)
                {
                    clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) });
                    clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    clientDetails.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    stackClockOut.IsVisible = false;
                    // Start and end strings are parsed and shown in 12-hour form, so under an
                    // en-US culture a start of 14:05 reads "02:05 PM". A string that cannot be
                    // parsed throws and ends in the constructor's catch.
                    Label shift_Timing = new Label { Text = " From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") + " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt") };
                    shift_Timing.TextColor = Color.Black;
                    shift_Timing.FontSize = 15;
                    Label clientName = new Label
                    {
                        Text = Shift_Summaries.shiftDetails_List[indexValue].careClientName
                    };
                    clientName.FontAttributes = FontAttributes.Bold;
                    clientName.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    clientName.FontSize = 20;
                    String imgUrl = "";
                    if (!String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                        imgUrl = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    else
                        imgUrl = "sample_User.png";
                    // A blank URL falls back to "sample_User.png". Because new Uri rejects that
                    // relative name with UriFormatException, the catch turns it into a file image
                    // source, while a full http URL loads the photo from the web.
                    ImageSource src = "sample_User.png";
                    try
                    {
                        src = ImageSource.FromUri(new Uri(imgUrl));
                    }
                    catch (Exception ex)
                    {
                        src = "sample_User.png";
                    }
                    // A 100 by 100 frame with corner radius 50 and clipping makes the photo appear
                    // as a circle.
                    Frame frm = new Frame { HeightRequest = 100, WidthRequest = 100, CornerRadius = 50, HorizontalOptions = LayoutOptions.Center, Padding = 0, IsClippedToBounds = true };
                    Image img = new Image
                    {
                        Source = src,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };
                    frm.Content = img;
                    StackLayout stk = new StackLayout();
                    StackLayout global = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                    StackLayout stkWell = new StackLayout { Orientation = StackOrientation.Horizontal };
                    global.Children.Add(clientName);
                    global.Children.Add(shift_Timing);
                    global.Children.Add(stkWell);
                    clientDetails.Children.Add(global, 1, 0);
                    clientDetails.Children.Add(frm, 0, 0);
                    clientDetails.IsVisible = true;
                    bg_Image.IsVisible = false;
                }
                if (!Options_Screen.isFacilityShift)
                {
                    clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) });
                    clientDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    clientDetails.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    Label shift_Timing = new Label { Text = " From " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime).ToString("hh:mm tt") + " To " + DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime).ToString("hh:mm tt") };
                    shift_Timing.TextColor = Color.Black;
                    shift_Timing.FontSize = 15;
                    Label clientName = new Label
                    {
                        Text = Shift_Summaries.shiftDetails_List[indexValue].careClientName
                    };
                    clientName.FontAttributes = FontAttributes.Bold;

                    clientName.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    clientName.FontSize = 20;
                    String imgUrl = "";
                    if (!String.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
                        imgUrl = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
                    else
                        imgUrl = "sample_User.png";
                    ImageSource src = "sample_User.png";
                    try
                    {
                        src = ImageSource.FromUri(new Uri(imgUrl));
                    }
                    catch (Exception ex)
                    {
                        src = "sample_User.png";
                    }
                    Frame frm = new Frame { HeightRequest = 100, WidthRequest = 100, CornerRadius = 50, HorizontalOptions = LayoutOptions.Center, Padding = 0, IsClippedToBounds = true };
                    Image img = new Image
                    {
                        Source = src,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };
                    frm.Content = img;
                    StackLayout stk = new StackLayout();
                    StackLayout global = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                    StackLayout stkWell = new StackLayout { Orientation = StackOrientation.Horizontal };
                    global.Children.Add(clientName);
                    global.Children.Add(shift_Timing);
                    global.Children.Add(stkWell);
                    clientDetails.Children.Add(global, 1, 0);
                    clientDetails.Children.Add(frm, 0, 0);
                    clientDetails.IsVisible = true;
                    bg_Image.IsVisible = false;
                }
                

                // Must be assigned before the load below, because CallTaskOffline reads tasks
                // through it.
                dbOffline = DBConnection.DefaultManager;
                // Records a screen view in Segment under the employee's id.
                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Task Yes No Screen", new Properties() {
                    { "type", "Caregiver" }
                });

                // The badge with Settings.badgeCount goes on the second toolbar item; the guard
                // skips it only when the page has no toolbar items at all.
                if (this.ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(
                        this, this.ToolbarItems[1], Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
                tappedRadio = new TapGestureRecognizer();
                tappedRadio.Tapped += TappedRadio_Tapped;
                // The data source is chosen once, here. CallServiceGetData is not awaited and
                // CallTaskOffline is async void, so the reason list below is built while tasks may
                // still be loading, and each load handles its own exceptions.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    CallServiceGetData();
                }
                else
                    CallTaskOffline();
                // Facility shifts get one extra reason, placed first in the list.
                if (Options_Screen.isFacilityShift)
                    strRadioList.Add("Client cancel facility shift");

                strRadioList.Add("Client refused");
                strRadioList.Add("Done prior to shift started");
                strRadioList.Add("Family assisted with task");
                strRadioList.Add("Medical emergency");
                strRadioList.Add("Needed supplies to perform task");
                strRadioList.Add("No opportunity to assist ");
                strRadioList.Add("No transportation available");
                strRadioList.Add("Not due today");
                
                // TappedRadio_Tapped casts each child of this grid to a StackLayout holding an
                // Image then a Label, so the grid built here must keep that shape.
                Grid grdReason = addElements.createRadioGroup(strRadioList, tappedRadio,"");
                grdReason.Margin = 5;
                stackRadioNew.Children.Add(grdReason);
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }

        }

        /// <summary>
        /// Handler for every non-PRN No button. It stores the button and its ClassId, which is the
        /// question id, then opens the reason overlay. Nothing is recorded until OnOKButtonClicked
        /// runs, and the overlay's Cancel closes it without recording an answer.
        /// </summary>
        void btnCancel(object sender, EventArgs e)
        {
            try
            {
                btnNoClicked = (Button)sender;
                Button btn = (Button)sender;
                noClicked = btn.ClassId;
                btnId = btn.ClassId;
                overlay.IsVisible = true;
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }

        /// <summary>
        /// Opens the notification list on top of this page.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }

        /// <summary>
        /// Selects a reason row. Tapping the checked row unchecks it; tapping any other row checks
        /// it and unchecks every other row in the grid, so at most one row shows as checked.
        /// </summary>
        void TappedRadio_Tapped(object sender, EventArgs e)
        {
            try
            {
                StackLayout selected = (StackLayout)sender;
                Grid grd = (Grid)selected.Parent;
                // The tapped row's position in the grid is used both to read its image and label
                // and to decide which row stays checked in the loop.
                int positionIndex = grd.Children.IndexOf(selected);
                Image img = (Image)((StackLayout)grd.Children[positionIndex]).Children[0];
                Label reason = (Label)((StackLayout)(grd.Children[positionIndex])).Children[1];
                strReason = reason.Text.ToString();
                // A file image source prints as "File: " followed by its name, which is how a
                // checked row is recognised.
                if (img.Source.ToString().Equals("File: checked_radio.png"))
                {
                    img.Source = "radio_unchecked.png";
                }
                else
                {
                    for (int i = 0; i < grd.Children.Count; i++)
                    {
                        Image img1 = (Image)((StackLayout)grd.Children[i]).Children[0];
                        if (i == positionIndex)
                            img1.Source = "checked_radio.png";
                        else
                            img1.Source = "radio_unchecked.png";
                    }
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }


        /// <summary>
        /// Opens OtherComments for this shift, also passing the facility shift id when this is a
        /// facility shift.
        /// </summary>
        void ClockoutClicked(object sender, EventArgs eventArgs)
        {
            try
            {
                if (Options_Screen.isFacilityShift)
                    Navigation.PushAsync(new OtherComments(Options_Screen.fac_shiftId, indexValue));
                else
                    Navigation.PushAsync(new OtherComments(indexValue));
            }
            catch (Exception ex)
            {
                ex.GetBaseException();
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }

        /// <summary>
        /// Replaces the app's main page with a new navigation page rooted at HomePage, which drops
        /// this page and the whole back stack.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                App.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White,
                };
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }

        /// <summary>
        /// Pushes HomeWellness for the same shift index on top of this page, so Back returns here.
        /// </summary>
        void OnCancel(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new HomeWellness(indexValue));
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }

        /// <summary>
        /// OK button of the reason overlay. It hides the overlay and marks the pending answer "no".
        /// If strReason is still empty, an alert is shown and nothing is recorded; otherwise the
        /// question id and No button stored by btnCancel are passed on. Neither DisplayAlert nor
        /// CallServiceYesNo is awaited.
        /// </summary>
        void OnOKButtonClicked(object sender, EventArgs args)
        {
           overlay.IsVisible = false;
            strStatus = "no";
            try
            {
                if (strReason.Equals(""))
                    DisplayAlert(CareWorker.Resources.AppResources.alert_alert, CareWorker.Resources.AppResources.alert_todowell_reasonError, CareWorker.Resources.AppResources.alert_ok);
                else
                    CallServiceYesNo(noClicked, btnNoClicked);
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }
        }
        void OnCancelButtonClicked(object sender, EventArgs args)
        {
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Handler for every Yes button, PRN rows included. The button's ClassId is the question
        /// id, and the status must be "yes" before CallServiceYesNo reads it.
        /// </summary>
        void btnYes(object sender, EventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                strStatus = "yes";
                btnId = btn.ClassId;
                CallServiceYesNo(btn.ClassId, btn);
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }

        }

        /// <summary>
        /// Offline load: reads the stored tasks for this appointment and builds the same layout as
        /// CallServiceGetData. Only rows of type "T" are shown. A row with a non-blank Prn goes to
        /// the PRN lists, and every other row is placed by subcategory through createLayoutOffline.
        /// </summary>
        private async void CallTaskOffline()
        {
            try
            {
                // Tasks are looked up by the appointment id of this shift.
                var tasksUpdated = await dbOffline.GetYesNoTasks(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);

                List<LocalDB.Tables.YesNoTask> tasksList = tasksUpdated.ToList();
                int count = tasksList.Count;
                // Exceptions thrown while laying out tasks stop at this inner try's empty catch
                // and are not tracked; only a failed database read reaches the outer catch.
                try
                {
                    for (int i = 0; i < tasksList.Count; i++)
                    {
                        if (tasksList[i].Type.Equals("T"))
                        {
                            if (!String.IsNullOrWhiteSpace(tasksList[i].Prn))
                            {
                                PRN_Tasks.Add(tasksList[i].Questions);
                                PRN_TasksQueID.Add(tasksList[i].QueId);
                            }
                            else
                            {
                                // Rows are placed in arrival order, so a subcategory's frame sits
                                // where its first task appeared and later tasks of that
                                // subcategory join it.
                                int index = existingSub.IndexOf(tasksList[i].SubCatId);
                                await createLayoutOffline(tasksList[i], index);
                            }
                        }
                    }

                    // The PRN frame is built only when there are PRN tasks. It is added after all
                    // subcategory frames, so it comes last in parentTaskStack and does not shift
                    // the frame indexes kept in existingSub. Each PRN row gets only a Yes button.
                    if (PRN_Tasks.Count > 0)
                    {
                        Frame frm_main = new Frame
                        {
                            HasShadow = false,
                            OutlineColor = Color.FromHex("#393f4d"),
                            Margin = new Thickness(0, 0, 0, 10),
                        };
                        StackLayout globalTY = new StackLayout();
                        Label lblTitle = new Label { Text = CareWorker.Resources.AppResources.lbl_PRN, TextColor = Color.FromHex("#393f4d"), FontAttributes = FontAttributes.Bold };
                        lblTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                        globalTY.Children.Add(lblTitle);
                        for (int i = 0; i < PRN_Tasks.Count; i++)
                        {
                            StackLayout parentTV = new StackLayout { Margin = 3 };
                            globalTY.Children.Add(parentTV);
                            StackLayout stk = new StackLayout() { Margin = 5 };
                            parentTV.Children.Add(stk);
                            Label lbl = new Label
                            {
                                Text = PRN_Tasks[i],
                                Margin = 5,
                                FontSize = 15,
                            };
                            stk.Children.Add(lbl);
                            StackLayout stkViewYN = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal

                            };
                            stk.Children.Add(stkViewYN);
                            StackLayout stkYes = new StackLayout();
                            Button btnYes = new Button
                            {
                                Text = CareWorker.Resources.AppResources.btn_Yes,
                                ClassId = PRN_TasksQueID[i],
                                WidthRequest = 100,
                                HeightRequest = 40,
                                TextColor = Color.FromHex("#468705"),
                                BackgroundColor = Color.FromHex("#def7c5"),
                            };


                            btnYes.Clicked += this.btnYes;
                            stkYes.Children.Add(btnYes);

                            stkViewYN.Children.Add(stkYes);

                            // Registered in taskStack with the same label-then-row shape, so
                            // CallGetSelectedTask can colour its Yes button.
                            taskStack.Add(stk);
                        }
                        frm_main.Content = globalTY;
                        parentTaskStack.Children.Add(frm_main);
                    }

                    // The spinner is hidden here, and CallGetSelectedTask shows it again while it
                    // runs.
                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                    // The scroll view and save button are added only once tasks are laid out; Save
                    // is wired up only here and in CallServiceGetData.
                    parentRoot.Children.Add(new ScrollView { Content = parentTaskStack });
                    parentRoot.Children.Add(btnSaveTask);
                    btnSaveTask.Clicked += btnTaskSave_Clicked;
                    // Earlier answers are applied only after taskStack is complete, because the
                    // colouring walks that list.
                    await CallGetSelectedTask();
                }
                catch (Exception ex)
                {

                }
                tasksList = null;
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }

        }

        /// <summary>
        /// Adds one question row whose Yes and No buttons both carry the question id in ClassId.
        /// isExist is the subcategory's position in existingSub: below zero creates a new titled
        /// frame and registers the id, otherwise the row joins the content stack of frame isExist.
        /// For subcategory ids A, B, A the calls get -1, -1 and 0, giving frames A and B, with A
        /// holding two rows. The method has no await, so it runs synchronously.
        /// </summary>
        public async Task createLayoutOffline(LocalDB.Tables.YesNoTask task, int isExist)
        {
            try
            {
                if (isExist < 0)
                {
                    existingSub.Add(task.SubCatId);
                    Frame frm = new Frame
                    {
                        HasShadow = false,
                        BorderColor = Color.FromHex("#393f4d"),
                        Margin = new Thickness(0, 0, 0, 10),
                    };
                    StackLayout globalTY = new StackLayout();
                    Label lblTitle = new Label { Text = task.SubCategory, TextColor = Color.FromHex("#393f4d"), FontAttributes = FontAttributes.Bold };
                    lblTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                    globalTY.Children.Add(lblTitle);
                    StackLayout parentTV = new StackLayout { Margin = 3 };
                    globalTY.Children.Add(parentTV);
                    StackLayout stk = new StackLayout() { Margin = 5 };
                    parentTV.Children.Add(stk);
                    Label lbl = new Label
                    {
                        Text = task.Questions,
                        ClassId = task.QueId,
                        Margin = 5,
                        FontSize = 15,
                    };
                    stk.Children.Add(lbl);
                    StackLayout stkViewYN = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal

                    };
                    stk.Children.Add(stkViewYN);

                    StackLayout stkYes = new StackLayout();
                    Button btnYes = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_Yes,
                        ClassId = task.QueId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.FromHex("#468705"),
                        BackgroundColor = Color.FromHex("#def7c5"),

                    };


                    btnYes.Clicked += this.btnYes;
                    stkYes.Children.Add(btnYes);
                    stkViewYN.Children.Add(stkYes);
                    StackLayout stkNo = new StackLayout();
                    Button btnNo = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_No,
                        ClassId = task.QueId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.OrangeRed,
                        BackgroundColor = Color.FromHex("#FFE7F4"),

                    };

                    btnNo.Clicked += btnCancel;
                    stkNo.Children.Add(btnNo);

                    stkViewYN.Children.Add(stkNo);

                    frm.Content = globalTY;
                    parentTaskStack.Children.Add(frm);
                    taskStack.Add(stk);
                }
                else
                {
                    // The cast requires parentTaskStack.Children[isExist] to be a Frame whose
                    // content is a StackLayout. This holds because the PRN frame is added only
                    // after all subcategory rows.
                    StackLayout parentStk = (StackLayout)((Frame)parentTaskStack.Children[isExist]).Content;
                    StackLayout stk = new StackLayout() { Margin = 3 };
                    parentStk.Children.Add(stk);
                    StackLayout stkParent = new StackLayout { Margin = 5 };
                    Label lbl = new Label
                    {
                        Text = task.Questions,
                        ClassId = task.QueId,
                        Margin = 5,
                        FontSize = 15,
                    };
                    stkParent.Children.Add(lbl);
                    StackLayout stkViewYN = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal

                    };
                    stkParent.Children.Add(stkViewYN);
                    StackLayout stkYes = new StackLayout();
                    Button btnYes = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_Yes,
                        ClassId = task.QueId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.FromHex("#468705"),
                        BackgroundColor = Color.FromHex("#def7c5"),

                    };

                    btnYes.Clicked += this.btnYes;
                    stkYes.Children.Add(btnYes);
                    stkViewYN.Children.Add(stkYes);
                    StackLayout stkNo = new StackLayout();
                    Button btnNo = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_No,
                        ClassId = task.QueId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.OrangeRed,
                        BackgroundColor = Color.FromHex("#FFE7F4"),

                    };

                    btnNo.Clicked += btnCancel;
                    stkNo.Children.Add(btnNo);
                    stkViewYN.Children.Add(stkNo);
                    stk.Children.Add(stkParent);
                    // Only the inner stack holding label and buttons goes into taskStack, matching
                    // the shape registered in the new-frame branch.
                    taskStack.Add(stkParent);

                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Exception", new Properties()
                               {
                                     { "Exception ", ex.StackTrace},
                                     { "Exception Message ", ex.Message},
                                     {"Exception Class ","ToDo_Well" }
                               });
            }


        }

        /// <summary>
        /// Save: sends every answer in selectedTaskList for this appointment, or stores them
        /// locally when there is no internet. An empty list only shows an alert. Online, a 2xx
        /// reply shows the saved message whatever its response code, and a non-2xx reply shows
        /// nothing. The spinner is hidden at the end on every path, including exceptions.
        /// </summary>
        private async void btnTaskSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                Segment.Analytics.Client.Track(Settings.EmployeUUID,
                               "Save Task Clicked", new Properties()
                               {
                                     {"User Email", Settings.Email },
                                     {"AppointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId }
                               });
                if (selectedTaskList.Count > 0)
                {
                    // Request body: the pending answers plus appointment, location, caregiver and
                    // client ids from the shift, and the session token as jwtToken.
                    // clientIdentifier is sent empty.
                    ReqJson_TaskYesNo tasks = new ReqJson_TaskYesNo();
                    tasks.activityList = selectedTaskList;
                    tasks.appointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    tasks.clientLocationId = Shift_Summaries.shiftDetails_List[indexValue].clientLocation;
                    tasks.employeeId = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID;
                    tasks.clientIdentifier = "";
                    tasks.clientId = Shift_Summaries.shiftDetails_List[indexValue].uuid;
                    tasks.jwtToken = Settings.SessionId;
                    if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            var jsonConvert = "application/json";
                            var json = JsonConvert.SerializeObject(tasks);
                            // The serialised request is posted as UTF-8 JSON to the base URL plus
                            // the add-all-selected-task path.
                            var response = await client.PostAsync(Constants.baseUrl + Constants.addAllSelectedTask,
                                new StringContent(json, Encoding.UTF8, jsonConvert));

                            if (response.IsSuccessStatusCode)
                            {
                                response.EnsureSuccessStatusCode();
                                var responseString = await response.Content.ReadAsStringAsync();
                                var Response = JsonConvert.DeserializeObject<JsonResponseTask>(responseString);
                                String responsecode = Response.responseCode;
                                Analytics.Client.Track(Settings.EmployeUUID, "Response",
                                new Properties()
                                {
                                    {"Response Code ",Response.responseCode},
                                    {"Response Message ",Response.responseMessage},
                                    {"Response WS ",Constants.addAllSelectedTask },
                                });
                                if (responsecode.Equals("102"))
                                {
                                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_feedingrecords_saveSuccess, CareWorker.Resources.AppResources.alert_ok);

                                }
                                else
                                {
                                    await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_feedingrecords_saveSuccess, CareWorker.Resources.AppResources.alert_ok);
                                }
                                indicatorLayout.IsVisible = false;
                                actIndicator2.IsRunning = false;
                                actIndicator2.IsVisible = false;
                            }
                        }
                    }
                    else
                    {
                        // Offline, one SelectedTask row keeps the same ids and the answer list. On
                        // a later offline visit, CallGetSelectedTask reads the first such row for
                        // the appointment back into selectedTaskList.
                        LocalDB.Tables.SelectedTask selectedTask = new LocalDB.Tables.SelectedTask()
                        {
                            AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                            EmployeeId = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID,
                            SessionId = Settings.SessionId,
                            ClientLocationId = Shift_Summaries.shiftDetails_List[indexValue].clientLocation,
                            ClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                            ClientIdentifier = "",
                            Notes = "",
                            ListTaskYesNo = tasks.activityList,
                        };
                        await dbOffline.AddYesNoSelectedTask(selectedTask);
                        await DisplayAlert(CareWorker.Resources.AppResources.alert_message, CareWorker.Resources.AppResources.alert_feedingrecords_saveSuccess, CareWorker.Resources.AppResources.alert_ok);

                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsRunning = false;
                        actIndicator2.IsVisible = false;
                    }
                }
                else
                {
                    await DisplayAlert(CareWorker.Resources.AppResources.alert_alert, "Please complete your all tasks.", CareWorker.Resources.AppResources.alert_ok);
                }
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties()
                                    {
                                          {"Exception ", ex.StackTrace},
                                          {"Exception Message ", ex.Message},
                                          {"Exception Function ", "btnTaskSave_Clicked" },
                                    });
            }
        }

        /// <summary>
        /// Online load: posts caregiver, session, patient and appointment ids as form data to the
        /// plan-of-care service, or to the facility one for facility shifts. A non-2xx status
        /// throws into the catch. A response code other than "102" lays out nothing and adds no
        /// save button. Otherwise entries are sorted by type as in CallTaskOffline, and the text of
        /// type "I" entries is also kept in listInst.
        /// </summary>
        public async Task CallServiceGetData()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                using (HttpClient client = new HttpClient())
                {
                    var content = new FormUrlEncodedContent(new[]
                     {
                        new KeyValuePair<string, string>("caregiverUUID",Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string, string>("sessionId", Settings.SessionId),
                        new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                        new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId)
                    });
                    String wstoExecute = Constants.getPlanofCareApt;


                    if (Options_Screen.isFacilityShift)
                        wstoExecute = Constants.getFacilityPOCare;

                    var result = await client.PostAsync(Constants.baseUrl + wstoExecute, content);
                    result.EnsureSuccessStatusCode();

                    var responseString = await result.Content.ReadAsStringAsync();
                    var Response = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(responseString);
                    String responsecode = Response.ResponseCode;
                    Analytics.Client.Track(Settings.EmployeUUID, "Response of WS " + wstoExecute,
                    new Properties()
                    {
                        {"User Email", Settings.Email},
                        {"Response Message",Response.ResponseMessage},
                        { "Response Code",Response.ResponseCode}
                    });
                    if (responsecode.Equals("102"))
                    {
                        // Entries are handled in response order, so frames appear in the order
                        // their first task arrives. Each createLayout call is awaited, keeping
                        // existingSub and parentTaskStack in step.
                        for (int i = 0; i < Response.servicesListBOList.Length; i++)
                        {
                            if (Response.servicesListBOList[i].type.Equals("I"))
                            {
                                listInst.Add(Response.servicesListBOList[i].questions.ToString());
                            }
                            else if (Response.servicesListBOList[i].type.Equals("T"))
                            {
                                if (!String.IsNullOrWhiteSpace(Response.servicesListBOList[i].PRN))
                                {
                                    PRN_Tasks.Add(Response.servicesListBOList[i].questions);
                                    PRN_TasksQueID.Add(Response.servicesListBOList[i].queId);
                                }
                                else
                                {
                                    int index = existingSub.IndexOf(Response.servicesListBOList[i].subCatId);
                                    await createLayout(Response.servicesListBOList[i], index);
                                }

                            }
                        }
                        // Same PRN frame as the offline path: appended last, Yes buttons only, and
                        // each row registered in taskStack.
                        if (PRN_Tasks.Count > 0)
                        {
                            Frame frm_main = new Frame
                            {
                                HasShadow = false,
                                OutlineColor = Color.FromHex("#393f4d"),                              
                                Margin = new Thickness(0, 0, 0, 10),
                            };
                            StackLayout globalTY = new StackLayout();
                            Label lblTitle = new Label { Text = CareWorker.Resources.AppResources.lbl_PRN, TextColor = Color.FromHex("#393f4d"), FontAttributes = FontAttributes.Bold };
                            lblTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                            globalTY.Children.Add(lblTitle);
                            for (int i = 0; i < PRN_Tasks.Count; i++)
                            {
                                StackLayout stk = new StackLayout() { Margin = 3 };
                                globalTY.Children.Add(stk);
                                StackLayout stk_Parent = new StackLayout { Margin = 5 };
                                stk.Children.Add(stk_Parent);
                                Label lbl = new Label
                                {
                                    Text = PRN_Tasks[i],
                                    Margin = 5,
                                    FontSize = 15,
                                };
                                stk_Parent.Children.Add(lbl);
                                StackLayout stk2new = new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal

                                };
                                stk_Parent.Children.Add(stk2new);

                                StackLayout stkYes = new StackLayout { };
                                Button btnYes = new Button
                                {
                                    Text = CareWorker.Resources.AppResources.btn_Yes,
                                    ClassId = PRN_TasksQueID[i],
                                    WidthRequest = 100,
                                    HeightRequest = 40,
                                    TextColor = Color.FromHex("#468705"),
                                    BackgroundColor = Color.FromHex("#def7c5"),
                                };
                                btnYes.Clicked += this.btnYes;
                                stkYes.Children.Add(btnYes);
                                stk2new.Children.Add(stkYes);

                                taskStack.Add(stk_Parent);
                            }
                            frm_main.Content = globalTY;
                            parentTaskStack.Children.Add(frm_main);
                        }

                        parentRoot.Children.Add(new ScrollView { Content = parentTaskStack });
                        parentRoot.Children.Add(btnSaveTask);
                        btnSaveTask.Clicked += btnTaskSave_Clicked;
                        await CallGetSelectedTask();
                    }
                    indicatorLayout.IsVisible = false;
                    actIndicator2.IsRunning = false;
                    actIndicator2.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
                          "Exception", new Properties()
                          {
                                {"Exception ", ex.StackTrace},
                                {"Exception Message ", ex.Message},
                                {"Exception Class ","ToDo_Well" }
                          });
            }


        }

        /// <summary>
        /// Online counterpart of createLayoutOffline, reading the lower-case fields of
        /// ClockInTaskModel. The frame lookup by isExist and the row shape registered in taskStack
        /// are the same in both, so the two methods must change together.
        /// </summary>
        public async Task createLayout(ClockInTaskModel task, int isExist)
        {
            try
            {
                if (isExist < 0)
                {
                    existingSub.Add(task.subCatId);
                    Frame frm = new Frame
                    {
                        HasShadow = false,
                        BorderColor = Color.FromHex("#393f4d"),
                        Margin = new Thickness(0, 0, 0, 10),
                    };
                    StackLayout globalTY = new StackLayout();
                    Label lblTitle = new Label { Text = task.subCategory, TextColor = Color.FromHex("#393f4d"), FontAttributes = FontAttributes.Bold };
                    lblTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                    globalTY.Children.Add(lblTitle);
                    StackLayout stk = new StackLayout() { Margin = 3 };
                    globalTY.Children.Add(stk);
                    StackLayout stk_Parent = new StackLayout { Margin = 5 };
                    stk.Children.Add(stk_Parent);
                    Label lbl = new Label
                    {
                        Text = task.questions,
                        ClassId = task.queId,
                        Margin = 5,
                        FontSize = 15,
                    };
                    stk_Parent.Children.Add(lbl);
                    StackLayout stk2new = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal

                    };
                    stk_Parent.Children.Add(stk2new);

                    StackLayout stkYes = new StackLayout();
                    Button btnYes = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_Yes,
                        ClassId = task.queId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.FromHex("#468705"),
                        BackgroundColor = Color.FromHex("#def7c5"),
                    };

                    btnYes.Clicked += this.btnYes;
                    stkYes.Children.Add(btnYes);
                    stk2new.Children.Add(stkYes);
                    StackLayout stkNo = new StackLayout();
                    Button btnNo = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_No,
                        ClassId = task.queId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.OrangeRed,
                        BackgroundColor = Color.FromHex("#FFE7F4"),
                    };

             
                    btnNo.Clicked += btnCancel;
                    stkNo.Children.Add(btnNo);

                    stk2new.Children.Add(stkNo);

                    frm.Content = globalTY;
                    parentTaskStack.Children.Add(frm);
                    taskStack.Add(stk_Parent);
                }
                else
                {
                    // isExist comes from existingSub, whose order matches the frames already in
                    // parentTaskStack.
                    StackLayout parentStk = (StackLayout)((Frame)parentTaskStack.Children[isExist]).Content;
                    StackLayout stk = new StackLayout() { Margin = 3 };
                    parentStk.Children.Add(stk);
                    StackLayout stk_Parent = new StackLayout { Margin = 5 };
                    Label lbl = new Label
                    {
                        Text = task.questions,
                        ClassId = task.queId,
                        Margin = 5,
                        FontSize = 15,
                    };
                    stk_Parent.Children.Add(lbl);
                    StackLayout stk2new = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal

                    };
                    stk_Parent.Children.Add(stk2new);

                    StackLayout stkYes = new StackLayout();
                    Button btnYes = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_Yes,
                        ClassId = task.queId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.FromHex("#468705"),
                        BackgroundColor = Color.FromHex("#def7c5"),
                    };

                    btnYes.Clicked += this.btnYes;
                    stkYes.Children.Add(btnYes);
                    stk2new.Children.Add(stkYes);

                    StackLayout stkNo = new StackLayout();
                    Button btnNo = new Button
                    {
                        Text = CareWorker.Resources.AppResources.btn_No,
                        ClassId = task.queId,
                        WidthRequest = 100,
                        HeightRequest = 40,
                        TextColor = Color.OrangeRed,
                        BackgroundColor = Color.FromHex("#FFE7F4"),
                    };

                   
                    btnNo.Clicked += btnCancel;
                    stkNo.Children.Add(btnNo);
                    stk2new.Children.Add(stkNo);
                    stk.Children.Add(stk_Parent);
                    taskStack.Add(stk_Parent);
                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
                          "Exception", new Properties()
                          {
                                {"Exception ", ex.StackTrace},
                                {"Exception Message ", ex.Message},
                                {"Exception Class ","ToDo_Well" }
                          });
            }


        }

        /// <summary>
        /// Colours the buttons of questions already answered. Online, it posts the session token,
        /// client id and appointment id and reads the first care log's activity list. Offline, it
        /// takes the first locally saved record for the appointment, adopts its answer list as
        /// selectedTaskList and looks up each activity's name. A row whose label text appears in
        /// doneActivityName gets its Yes button filled green for "yes", and otherwise its No button
        /// filled red.
        /// </summary>
        public async Task CallGetSelectedTask()
        {
            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsRunning = true;
                actIndicator2.IsVisible = true;
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    using (HttpClient client = new HttpClient())
                    {
                        var content = new FormUrlEncodedContent(new[]
                        {
                        new KeyValuePair<string, string>("jwtToken",Settings.SessionId),
                        new KeyValuePair<string, string>("clientUUID",Shift_Summaries.shiftDetails_List[indexValue].uuid),
                        new KeyValuePair<string, string>("appointmentIds", Shift_Summaries.shiftDetails_List[indexValue].appointmentId )
                    });
                        // The appointment id is sent under the plural key "appointmentIds".
                        var result = await client.PostAsync(Constants.baseUrl + Constants.getSelectedCareTask, content);
                        result.EnsureSuccessStatusCode();

                        var responseString = await result.Content.ReadAsStringAsync();
                        var Response = JsonConvert.DeserializeObject<JsonResponseGetClockStatus>(responseString);
                        String responsecode = Response.ResponseCode;
                        Analytics.Client.Track(Settings.EmployeUUID, "Response of WS " + Constants.getSelectedCareTask,
                        new Properties()
                        {
                            {"User Email", Settings.Email},
                            {"Response Message",Response.ResponseMessage},
                            { "Response Code",Response.ResponseCode}
                        });
                        if (responsecode.Equals("102"))
                        {
                            // Only careLogList[0] is read; an empty or missing log list throws
                            // into the catch.
                            for (int i = 0; i < Response.careLogList[0].activityList.Length; i++)
                            {
                                doneActivityName.Add(Response.careLogList[0].activityList[i].activityName);
                                doneActivityStatus.Add(Response.careLogList[0].activityList[i].activityStatus);
                            }
                            for (int i = 0; i < taskStack.Count; i++)
                            {
                                StackLayout parent_stk1 = taskStack[i];
                                Label lbl = (Label)parent_stk1.Children[0];
                                // With names ["Bath", "Meal"] and statuses ["yes", "no"], a row
                                // labelled "Meal" gets exists = 1 and status "no", so its No
                                // button turns red unless "Meal" is a PRN task. Duplicate names
                                // resolve to their first match.
                                int exists = doneActivityName.IndexOf(lbl.Text);
                                if (exists >= 0)
                                {
                                    StackLayout stk = (StackLayout)parent_stk1.Children[1];
                                    Button YesOrNo = (Button)(((StackLayout)stk.Children[0]).Children[0]);
                                    if (doneActivityStatus[exists].Equals("yes"))
                                    {
                                        YesOrNo.BackgroundColor = Color.FromHex("#468705");
                                        YesOrNo.TextColor = Color.White;
                                    }
                                    else
                                    {
                                        // PRN rows have only a Yes button, so a non-"yes" PRN
                                        // answer is left uncoloured instead of reading a second
                                        // child that does not exist.
                                        if (PRN_Tasks.IndexOf(lbl.Text) < 0)
                                        {
                                            Button YesOrNo1 = (Button)(((StackLayout)stk.Children[1]).Children[0]);
                                            YesOrNo1.BackgroundColor = Color.OrangeRed;
                                            YesOrNo1.TextColor = Color.White;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    var selectedTasksAll = await dbOffline.GetSelectedTasks(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                    List<LocalDB.Tables.SelectedTask> allTasksList = selectedTasksAll.ToList();
                    // Only the first saved record is used. Its list object becomes
                    // selectedTaskList, so new answers are added to it and a later Save writes
                    // them together with the earlier ones.
                    if(allTasksList.ToList().Count > 0)
                    {
                        List<GetActivityTaskList> listAllTasks = allTasksList.ToList()[0].ListTaskYesNo;
                        selectedTaskList = listAllTasks;
                        if (listAllTasks.Count>0)
                        {
                            for(int i = 0; i < listAllTasks.Count; i++)
                            {
                                // Saved answers hold only activity ids, so each name is looked up
                                // in the local database to compare with the label text.
                                var actdesc = await dbOffline.GetActivityTaskName(listAllTasks[i].activityId);
                                doneActivityName.Add(actdesc);
                                doneActivityStatus.Add(listAllTasks[i].activityStatus);
                            }
                            for (int i = 0; i < taskStack.Count; i++)
                            {
                                StackLayout parent_stk1 = taskStack[i];
                                Label lbl = (Label)parent_stk1.Children[0];
                                int exists = doneActivityName.IndexOf(lbl.Text);
                                if (exists >= 0)
                                {
                                    StackLayout stk = (StackLayout)parent_stk1.Children[1];
                                    Button YesOrNo = (Button)(((StackLayout)stk.Children[0]).Children[0]);
                                    if (doneActivityStatus[exists].Equals("yes"))
                                    {
                                        YesOrNo.BackgroundColor = Color.FromHex("#468705");
                                        YesOrNo.TextColor = Color.White;
                                    }
                                    else
                                    {
                                        if (PRN_Tasks.IndexOf(lbl.Text) < 0)
                                        {
                                            Button YesOrNo1 = (Button)(((StackLayout)stk.Children[1]).Children[0]);
                                            YesOrNo1.BackgroundColor = Color.OrangeRed;
                                            YesOrNo1.TextColor = Color.White;
                                        }
                                    }
                                }
                            }
                        }
                        listAllTasks = null;
                    }
                   
                }
                indicatorLayout.IsVisible = false;
                actIndicator2.IsRunning = false;
                actIndicator2.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
                          "Exception", new Properties()
                          {
                                {"Exception ", ex.StackTrace},
                                {"Exception Message ", ex.Message},
                                {"Exception Class ","ToDo_Well" }
                          });
            }
        }

        /// <summary>
        /// Recolours the clicked button, resets its partner in the same row and records the answer;
        /// nothing is sent to a server here. btn.Parent is the small stack around the button, and
        /// that stack's parent is the horizontal Yes/No row.
        /// </summary>
        public async Task CallServiceYesNo(String quesId, Button btn)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Button" + btn.Text.ToString() + " Clicked",
               new Properties()
               {
                    {"User Email", Settings.Email},
                    {"Id",quesId}
               });
                StackLayout stk_ = (StackLayout)btn.Parent.Parent;
                if (btn.Text.Equals(CareWorker.Resources.AppResources.btn_Yes))
                {
                    btn.TextColor = Color.White;
                    btn.BackgroundColor = Color.FromHex("#468705");
                    // A PRN row has no second child, so this index throws and the empty catch
                    // leaves the Yes colouring in place.
                    try
                    {
                        Button btn2 = (Button)((StackLayout)stk_.Children[1]).Children[0];
                        btn2.TextColor = Color.OrangeRed;
                        btn2.BackgroundColor = Color.FromHex("#FFE7F4");
                    }
                    catch (Exception ex) { };
                }
                else
                {
                    // Any button other than Yes is treated as No: it turns red, and the Yes button
                    // goes back to its default light green.
                    btn.TextColor = Color.White;
                    btn.BackgroundColor = Color.OrangeRed;
                    Button btn1 = (Button)((StackLayout)stk_.Children[0]).Children[0];
                    btn1.TextColor = Color.FromHex("#468705");
                    btn1.BackgroundColor = Color.FromHex("#def7c5");
                }


                // activityId is the question id taken from the clicked button's ClassId.
                GetActivityTaskList request_AddTask = new GetActivityTaskList();
                request_AddTask.activityId = quesId;
                request_AddTask.activityStatus = strStatus;
                // strReason is also page-wide and never cleared, so only a "no" carries it.
                if (strStatus.Equals("no") && !String.IsNullOrWhiteSpace(strReason))
                    request_AddTask.activityReason = strReason;
                else                   
                    request_AddTask.activityReason = "";
                // isPRN is set only for PRN question ids and otherwise keeps the model's default.
                if (PRN_TasksQueID.IndexOf(quesId) >= 0)
                    request_AddTask.isPRN = "yes";
                // Clicking Yes then No on question "7" removes the "yes" entry and appends one
                // with status "no", so the latest answer wins. Only the first matching entry is
                // removed.
                List<GetActivityTaskList> differenceQuery = selectedTaskList.Where(arg => arg.activityId.Equals(request_AddTask.activityId)).ToList();
                if (differenceQuery.Count > 0)
                {
                    selectedTaskList.Remove(differenceQuery[0]);
                }
                selectedTaskList.Add(request_AddTask);
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID,
                          "Exception", new Properties()
                          {
                                {"Exception ", ex.StackTrace},
                                {"Exception Message ", ex.Message},
                                {"Exception Class ","ToDo_Well" }
                          });
            }


        }
        /// <summary>
        /// Deserialisation target for both the plan-of-care and the selected-task replies.
        /// CallServiceGetData reads servicesListBOList, CallGetSelectedTask reads careLogList, and
        /// both treat ResponseCode "102" as success.
        /// </summary>
        public class JsonResponseGetClockStatus
        {
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            public String checkOutTime { get; set; }
            public ClockInTaskModel[] servicesListBOList { get; set; }
            public ClockInTask[] careLogList { get; set; }
            public ClockInTaskModel2[] servicesListTask2 { get; set; }
        }
        /// <summary>
        /// One care log entry; CallGetSelectedTask reads activityName and activityStatus from the
        /// ClockInTaskModel items in activityList.
        /// </summary>
        public class ClockInTask
        {
            public string createdOn { get; set; }
            public ClockInTaskModel[] activityList { get; set; }
        }

        /// <summary>
        /// Question text, id and type; the page's listTask field is declared with this type.
        /// </summary>
        public class ClockInTaskModel2
        {
            public string questions { get; set; }
            public string queId { get; set; }
            public string type { get; set; }
        }
    }
}
