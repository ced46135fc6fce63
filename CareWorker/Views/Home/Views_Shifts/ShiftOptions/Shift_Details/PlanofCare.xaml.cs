/*
 * Builds a read-only care-plan page for one shift, the entry at indexValue in
 * Shift_Summaries.shiftDetails_List. With internet access it posts the shift identifiers to the
 * server and renders the returned items. Without it, the same items are read from the local
 * database. Both paths run the same grouping: items of type "T" become task cards under root_Task,
 * other items become instruction cards under root_Instruct, and each card gathers every item
 * sharing a subCatId. Items with a non-blank PRN are collected into one trailing PRN card under
 * root_Task. Analytics events record the screen view, the server response and any caught
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CareWorker.Interfaces;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanofCare : ContentPage
    {
        /// <summary>
        /// Position of this shift in Shift_Summaries.shiftDetails_List; every lookup of caregiver,
        /// patient and appointment identifiers goes through it.
        /// </summary>
        private int indexValue;
        /// <summary>
        /// Local database handle, set in the data constructor and used only by the offline path.
        /// </summary>
        private LocalDB.DBConnection dbOffline;
        /// <summary>
        /// Holds the task section: child 0 is the section header label, and each later child is one
        /// subcategory Frame in first-seen order. Hidden until at least one task or PRN item
        /// arrives, so an empty section takes no space.
        /// </summary>
        private StackLayout root_Task = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, IsVisible = false };
        private StackLayout root_Instruct = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, IsVisible = false };
        /// <summary>
        /// Page body, wrapped in a ScrollView. It holds root_Task, then root_Instruct, then the
        /// optional overall notes frame, in that order.
        /// </summary>
        private StackLayout root = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(20, 20, 20, 0), VerticalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// Spinner that temporarily replaces the whole page Content while the online request runs.
        /// </summary>
        private ActivityIndicator activityIndicator = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
        public static int z;
        public static string[] existingId;
        /// <summary>
        /// Builds only the XAML part, with no content, data or analytics; the page shows nothing
        /// from this file when created this way.
        /// </summary>
        public PlanofCare()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets up the layout tree and picks a data source before the page is shown. Neither loader
        /// is awaited, so the constructor returns while loading continues; each loader catches its
        /// own exceptions.
        /// </summary>
        public PlanofCare(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            try
            {
                dbOffline = LocalDB.DBConnection.DefaultManager;
                // Adding the task section first and the instruction section second fixes the
                // on-screen order: tasks above instructions.
                root.Children.Add(root_Task);
                root.Children.Add(root_Instruct);
                // Sets the scrollable content now, so the offline path, which never swaps Content,
                // already has its sections in place.
                Content = new ScrollView { Content = root };
                // Only NetworkAccess.Internet counts as online; constrained, local or unknown
                // access all fall through to the offline database.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    GetCarePlan();
                }
                else
                {
                    CallTaskOffline();
                }
                // Reports the screen view against the employee UUID, tagged with the app type.
                Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Plan of Care Screen", new Segment.Model.Properties()
                {
                    {"type", "Caregiver App" },
                });
                // Puts the badge count from Settings on the toolbar item at index 1, the second
                // item. The check only confirms the collection is not empty.
                if (this.ToolbarItems.Count > 0)
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems[1], Settings.badgeCount.ToString() ?? "",
                       Color.Red, Color.White);
                }

            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "PlanofCare" } });
            }
        }
        /// <summary>
        /// Replaces the application's MainPage with a fresh NavigationPage rooted at HomePage. This
        /// discards the current navigation stack rather than popping back to it.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // The bar colours are set here because a new NavigationPage is built on each
                // click.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
            }
            catch (Exception b)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", b.StackTrace }, { "Exception Message ", b.Message }, { "Exception Class ", "PlanofCare" } });
            }
        }
        /// <summary>
        /// Fetches the plan from the server and builds the cards. Any exception, including a failed
        /// HTTP status or a JSON error, lands in the catch. The catch restores the scroll view and
        /// logs, so the page never stays on the spinner.
        /// </summary>
        public async Task GetCarePlan()
        {
            try
            {
                // The spinner replaces the page content while loading. The ScrollView is put back
                // at the end of the try block, or in the catch if an exception occurs.
                Content = activityIndicator;
                activityIndicator.IsRunning = true;
                activityIndicator.IsVisible = true;
                using (var client = new System.Net.Http.HttpClient())
                {
                    // Form-encoded body with four fields: caregiver UUID and appointment id from
                    // the shift entry, the stored session id, and patientId taken from the shift
                    // entry's uuid.
                    var request = new System.Net.Http.FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("caregiverUUID",
                        Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                        new KeyValuePair<string, string>("sessionId",
                        Settings.SessionId),
                        new KeyValuePair<string, string>("patientId",
                        Shift_Summaries.shiftDetails_List[indexValue].uuid),
                        new KeyValuePair<string, string>("appointmentId",
                        Shift_Summaries.shiftDetails_List[indexValue].appointmentId)});
                    string url = Data.Constants.getPlanofCareApt;
                    // Facility shifts use a separate endpoint. The request body and response
                    // handling are the same for both.
                    if (Options_Screen.isFacilityShift)
                    {
                        url = Data.Constants.getFacilityPOCare;
                    }
                    var response = await client.PostAsync(Data.Constants.baseUrl + url, request);
                    response.EnsureSuccessStatusCode();
                    // Deserialises into JsonResponseGet, nested below. A null servicesListBOList
                    // makes the foreach throw, which the catch handles, leaving only the already
                    // added headers.
                    var q = JsonConvert.DeserializeObject<JsonResponseGet>(await
                   response.Content.ReadAsStringAsync());
                    string qList = q.responseCode;
                    Segment.Analytics.Client.Track(Settings.EmployeUUID, "Plan of Care Response " + url, new Segment.Model.Properties()
                    { {"User Email", Settings.Email },
                        { "Response Message", q.responseMessage },{"Response Code",q.responseCode },
                    });
                    // These lists stay null unless the response code is "102". They are only
                    // touched inside that branch.
                    List<string> id = null;
                    List<string> instId = null;
                    List<string> prnId = null;
                    // "102" is the only response code treated as success. Any other code shows an
                    // error alert and pops this page.
                    if (qList == "102")
                    {
                        id = new List<string>();
                        instId = new List<string>();
                        prnId = new List<string>();
                        // The section headers start hidden in the online path. They become visible
                        // only when a matching non-PRN item is seen, so a section with only PRN
                        // items shows its cards without the task heading.
                        Label taskNameLbl = new Label
                        {
                            Text = AppResources.lbl_CareTask,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.FromHex("#393f4d"),
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 2,
                            IsVisible = false
                        };
                        // The font is bumped once more after construction. Section headers end up
                        // three points above Small, one point larger than the +2 card headers.
                        taskNameLbl.FontSize = taskNameLbl.FontSize + 1;
                        root_Task.Children.Add(taskNameLbl);
                        Label taskDetailsLbl = new Label
                        {
                            Text = AppResources.lbl_CareDetails,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.FromHex("#393f4d"),
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 2,
                            IsVisible = false
                        };
                        taskDetailsLbl.FontSize = taskDetailsLbl.FontSize + 1;
                        root_Instruct.Children.Add(taskDetailsLbl);
                        // Items are handled in server order. The first item of each subCatId fixes
                        // that card's position and header text.
                        foreach (Json_GetCarePlan description in q.servicesListBOList)
                        {
                            // An exact, case-sensitive "T" marks a task. Every other type value,
                            // including an empty one, goes to the instruction section.
                            if (description.type.Equals("T"))
                            {
                                // Any non-blank PRN value pulls the item out of subcategory
                                // grouping. Only its question text is kept, for the PRN card built
                                // after the loop.
                                if (!string.IsNullOrWhiteSpace(description.PRN))
                                {
                                    prnId.Add(description.questions);
                                }
                                else
                                {
                                    // Only non-PRN tasks reveal the task header label.
                                    taskNameLbl.IsVisible = true;
                                    root_Task.IsVisible = true;
                                    // The position in id mirrors the card position in root_Task,
                                    // offset by one for the header label at child 0. Example:
                                    // subCatIds A, B, A give id = [A, B] and children [header,
                                    // frameA, frameB]. The third item finds idx 0 and edits child
                                    // 1, frameA.
                                    int idx = id.IndexOf(description.subCatId);
                                    if (description.subCategory.Equals("SLEEP"))
                                        description.subCategory.CompareTo(description.subCatId);
                                    // A new subCatId starts a card with a bold subcategory header,
                                    // then the question. The notes line is added only when this
                                    // first item has notes.
                                    if (idx < 0)
                                    {
                                        id.Add(description.subCatId);
                                        Frame frame = new Frame
                                        {
                                            HasShadow = false,
                                            OutlineColor = Color.FromHex("#218fcc"),
                                            Margin = new Thickness(0, 0, 0, 10)
                                        };
                                        StackLayout cpStackLayout = new StackLayout();
                                        Label cpHeader = new Label
                                        {
                                            Text = description.subCategory,
                                            FontAttributes = FontAttributes.Bold,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                                        };
                                        Label cpDescription = new Label
                                        {
                                            Text = description.questions,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                            Margin = new Thickness(10, 0, 10, 0)
                                        };
                                        cpStackLayout.Children.Add(cpHeader);
                                        cpStackLayout.Children.Add(cpDescription);
                                        // The notes label is prefixed with the localised notes
                                        // caption. When present it sits last in the card, which
                                        // the merge branch below relies on.
                                        if (!string.IsNullOrWhiteSpace(description.notes))
                                        {
                                            Label cpNotes = new Label
                                            {
                                                Text = AppResources.lbl_Notes + description.notes,
                                                TextColor = Color.Black,
                                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                                Margin = new Thickness(10, 0, 10, 0)
                                            };
                                            cpStackLayout.Children.Add(cpNotes);
                                        }
                                        frame.Content = cpStackLayout;
                                        root_Task.Children.Add(frame);
                                    }
                                    else
                                    {
                                        // Merges into an existing card. The idx + 1 mapping holds
                                        // during the loop because only subcategory frames are
                                        // appended to root_Task until the PRN card is added after
                                        // the loop.
                                        StackLayout cpStack = (StackLayout)((Frame)root_Task.Children[idx + 1]).Content;
                                        Label description1 = new Label
                                        {
                                            Text = description.questions,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                            Margin = new Thickness(10, 0, 10, 0)
                                        };
                                        if (!string.IsNullOrWhiteSpace(description.notes))
                                        {
                                            // When the incoming item has notes, the card's last
                                            // label is lifted off, the new question appended, and
                                            // that label put back. The last line stays last.
                                            Label notesLbl = (Label)cpStack.Children[cpStack.Children.Count - 1];
                                            cpStack.Children.Remove(notesLbl);
                                            cpStack.Children.Add(description1);
                                            cpStack.Children.Add(notesLbl);
                                        }
                                        else
                                        {
                                            cpStack.Children.Add(description1);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-task items always reveal the instruction header and section.
                                // PRN is not checked here, so PRN instructions are grouped like
                                // any other instruction.
                                taskDetailsLbl.IsVisible = true;
                                root_Instruct.IsVisible = true;
                                // Same position mapping as for tasks, but kept in instId against
                                // root_Instruct, so task and instruction subcategories never
                                // collide even when they share a subCatId.
                                int idx = instId.IndexOf(description.subCatId);
                                if (description.subCategory.Equals("SLEEP"))
                                    description.subCategory.CompareTo(description.subCatId);
                                if (idx < 0)
                                {
                                    instId.Add(description.subCatId);
                                    Frame frame = new Frame
                                    {
                                        HasShadow = false,
                                        OutlineColor = Color.FromHex("#218fcc"),
                                        Margin = new Thickness(0, 0, 0, 10)
                                    };
                                    StackLayout cpStackLayout = new StackLayout();
                                    Label cpHeader = new Label
                                    {
                                        Text = description.subCategory,
                                        FontAttributes = FontAttributes.Bold,
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                                    };
                                    Label cpDescription = new Label
                                    {
                                        Text = description.questions,
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                        Margin = new Thickness(10, 0, 10, 0)
                                    };
                                    cpStackLayout.Children.Add(cpHeader);
                                    cpStackLayout.Children.Add(cpDescription);
                                    if (!string.IsNullOrWhiteSpace(description.notes))
                                    {
                                        Label cpNotes = new Label
                                        {
                                            Text = AppResources.lbl_Notes + description.notes,
                                            TextColor = Color.Black,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                            Margin = new Thickness(10, 0, 10, 0)
                                        };
                                        cpStackLayout.Children.Add(cpNotes);
                                    }
                                    frame.Content = cpStackLayout;
                                    root_Instruct.Children.Add(frame);
                                }
                                else
                                {
                                    // Child idx + 1 of root_Instruct is the frame for this
                                    // subCatId, skipping the header label at child 0.
                                    StackLayout cpStack = (StackLayout)((Frame)root_Instruct.Children[idx + 1]).Content;
                                    Label description1 = new Label
                                    {
                                        Text = description.questions,
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                        Margin = new Thickness(10, 0, 10, 0)
                                    };
                                    if (!string.IsNullOrWhiteSpace(description.notes))
                                    {
                                        Label notesLbl = (Label)cpStack.Children[cpStack.Children.Count - 1];
                                        cpStack.Children.Remove(notesLbl);
                                        cpStack.Children.Add(description1);
                                        cpStack.Children.Add(notesLbl);
                                    }
                                    else
                                    {
                                        cpStack.Children.Add(description1);
                                    }
                                }
                            }
                        }
                        // The PRN card is built only when at least one PRN task was seen. It gets
                        // a fixed localised header and one label per collected question, in
                        // arrival order.
                        if (prnId.Count > 0)
                        {
                            Frame prnFrame = new Frame
                            {
                                HasShadow = false,
                                OutlineColor = Color.FromHex("#218fcc"),
                                Margin = new Thickness(0, 0, 0, 10)
                            };
                            StackLayout cpStackLayout = new StackLayout();
                            Label cpHeader = new Label
                            {
                                Text = AppResources.lbl_PRN,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                            };
                            cpStackLayout.Children.Add(cpHeader);
                            // Each PRN entry keeps only its question text, so duplicate questions
                            // show as duplicate lines.
                            for (int i = 0; i < prnId.Count; i++)
                            {
                                Label preLbl = new Label
                                {
                                    Text = prnId[i],
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                    Margin = new Thickness(10, 0, 10, 0)
                                };
                                cpStackLayout.Children.Add(preLbl);
                            }
                            prnFrame.Content = cpStackLayout;
                            // Appended after all subcategory frames, so the PRN card is always
                            // last in the task section. The section is made visible even if no
                            // ordinary task turned it on.
                            root_Task.Children.Add(prnFrame);
                            root_Task.IsVisible = true;
                        }
                        // The response-level notes, separate from per-item notes, get their own
                        // card when non-blank.
                        if (!string.IsNullOrWhiteSpace(q.notes))
                        {
                            Frame frame = new Frame
                            {
                                HasShadow = false,
                                OutlineColor = Color.FromHex("#218fcc"),
                                Margin = new Thickness(0, 0, 0, 10)
                            };
                            StackLayout cpStackLayout = new StackLayout();
                            Label cpHeader = new Label
                            {
                                Text = AppResources.lbl_Notes1,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                            };
                            Label cpDescription = new Label
                            {
                                Text = q.notes,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                Margin = new Thickness(10, 0, 10, 0)
                            };
                            cpStackLayout.Children.Add(cpHeader);
                            cpStackLayout.Children.Add(cpDescription);
                            frame.Content = cpStackLayout;
                            // Added directly to root, after both sections, so the overall notes
                            // always appear at the bottom of the page.
                            root.Children.Add(frame);
                        }
                    }
                    else
                    {
                        // On a non-success code the user is alerted and the page popped. Execution
                        // then continues to the Content restore below.
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_careplanError, AppResources.alert_ok);
                        await Navigation.PopAsync();
                    }
                }
                // Content is restored here, or in the catch below when an exception occurs.
                Content = new ScrollView { Content = root };
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
            catch (Exception e)
            {
                // Mirrors the normal ending so the spinner is removed and the sections already
                // added are shown after a failure.
                Content = new ScrollView { Content = root };
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "PlanofCare" } });
            }
        }

        /// <summary>
        /// Offline counterpart of GetCarePlan. It reads the stored clock-in tasks for this
        /// appointment and builds the same card layout. It shows no spinner, sends no analytics
        /// response event and builds no overall notes card. Being async void, its errors go only to
        /// its own catch.
        /// </summary>
        private async void CallTaskOffline()
        {
            try
            {
                // Keyed only by appointment id, unlike the online request, which also sends
                // caregiver, patient and session.
                var result = await dbOffline.GetClockInTask(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                List<Clockin_CareTask> clockinTask = result.ToList();
                List<string> id = new List<string>();
                List<string> instId = new List<string>();
                List<string> prnId = new List<string>();
                // Unlike the online path, these headers are visible from the start. Each one
                // appears only when its section is switched on by the first matching item.
                Label taskNameLbl = new Label
                {
                    Text = AppResources.lbl_CareTask,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#393f4d"),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 2
                };
                taskNameLbl.FontSize = taskNameLbl.FontSize + 1;
                root_Task.Children.Add(taskNameLbl);
                Label taskDetailsLbl = new Label
                {
                    Text = AppResources.lbl_CareDetails,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#393f4d"),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 2,
                };
                taskDetailsLbl.FontSize = taskDetailsLbl.FontSize + 1;
                root_Instruct.Children.Add(taskDetailsLbl);
                // Grouping, ordering and the idx + 1 card mapping are identical to the online
                // loop. Only the source type (Clockin_CareTask with capitalised properties)
                // differs.
                foreach (Clockin_CareTask description in clockinTask)
                {
                    if (description.Type.Equals("T"))
                    {
                        if (!string.IsNullOrWhiteSpace(description.PRN))
                        {
                            prnId.Add(description.Questions);
                        }
                        else
                        {
                            // Here the section is revealed directly; the header label needs no
                            // separate switch because it was never hidden.
                            root_Task.IsVisible = true;
                            int idx = id.IndexOf(description.SubCatId);
                            if (description.SubCategory.Equals("SLEEP"))
                                description.SubCategory.CompareTo(description.SubCatId);
                            if (idx < 0)
                            {
                                id.Add(description.SubCatId);
                                Frame frame = new Frame
                                {
                                    HasShadow = false,
                                    OutlineColor = Color.FromHex("#218fcc"),
                                    Margin = new Thickness(0, 0, 0, 10)
                                };
                                StackLayout cpStackLayout = new StackLayout();
                                Label cpHeader = new Label
                                {
                                    Text = description.SubCategory,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                                };
                                Label cpDescription = new Label
                                {
                                    Text = description.Questions,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                    Margin = new Thickness(10, 0, 10, 0)
                                };
                                cpStackLayout.Children.Add(cpHeader);
                                cpStackLayout.Children.Add(cpDescription);
                                if (!string.IsNullOrWhiteSpace(description.Notes))
                                {
                                    Label cpNotes = new Label
                                    {
                                        Text = AppResources.lbl_Notes + description.Notes,
                                        TextColor = Color.Black,
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                        Margin = new Thickness(10, 0, 10, 0)
                                    };
                                    cpStackLayout.Children.Add(cpNotes);
                                }
                                frame.Content = cpStackLayout;
                                root_Task.Children.Add(frame);
                            }
                            else
                            {
                                // Child 0 of root_Task is the header label, so subCatId position
                                // idx maps to child idx + 1.
                                StackLayout cpStack = (StackLayout)((Frame)root_Task.Children[idx + 1]).Content;
                                Label description1 = new Label
                                {
                                    Text = description.Questions,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                    Margin = new Thickness(10, 0, 10, 0)
                                };
                                if (!string.IsNullOrWhiteSpace(description.Notes))
                                {
                                    // Keeps the last label of the card at the bottom by removing
                                    // it, adding the new question, and re-adding it.
                                    Label notesLbl = (Label)cpStack.Children[cpStack.Children.Count - 1];
                                    cpStack.Children.Remove(notesLbl);
                                    cpStack.Children.Add(description1);
                                    cpStack.Children.Add(notesLbl);
                                }
                                else
                                {
                                    cpStack.Children.Add(description1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any type other than "T" reveals the instruction section, with no PRN
                        // check, as in the online path.
                        root_Instruct.IsVisible = true;
                        int idx = instId.IndexOf(description.SubCatId);
                        if (description.SubCategory.Equals("SLEEP"))
                            description.SubCategory.CompareTo(description.SubCatId);
                        if (idx < 0)
                        {
                            instId.Add(description.SubCatId);
                            Frame frame = new Frame
                            {
                                HasShadow = false,
                                OutlineColor = Color.FromHex("#218fcc"),
                                Margin = new Thickness(0, 0, 0, 10)
                            };
                            StackLayout cpStackLayout = new StackLayout();
                            Label cpHeader = new Label
                            {
                                Text = description.SubCategory,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                            };
                            Label cpDescription = new Label
                            {
                                Text = description.Questions,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                Margin = new Thickness(10, 0, 10, 0)
                            };
                            cpStackLayout.Children.Add(cpHeader);
                            cpStackLayout.Children.Add(cpDescription);
                            if (!string.IsNullOrWhiteSpace(description.Notes))
                            {
                                Label cpNotes = new Label
                                {
                                    Text = AppResources.lbl_Notes + description.Notes,
                                    TextColor = Color.Black,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                    Margin = new Thickness(10, 0, 10, 0)
                                };
                                cpStackLayout.Children.Add(cpNotes);
                            }
                            frame.Content = cpStackLayout;
                            root_Instruct.Children.Add(frame);
                        }
                        else
                        {
                            // The lookup in instId maps to child idx + 1 of root_Instruct, past
                            // its header label.
                            StackLayout cpStack = (StackLayout)((Frame)root_Instruct.Children[idx + 1]).Content;
                            Label description1 = new Label
                            {
                                Text = description.Questions,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                Margin = new Thickness(10, 0, 10, 0)
                            };
                            if (!string.IsNullOrWhiteSpace(description.Notes))
                            {
                                Label notesLbl = (Label)cpStack.Children[cpStack.Children.Count - 1];
                                cpStack.Children.Remove(notesLbl);
                                cpStack.Children.Add(description1);
                                cpStack.Children.Add(notesLbl);
                            }
                            else
                            {
                                cpStack.Children.Add(description1);
                            }
                        }
                    }
                }
                // Built after the loop, like the online PRN card, so the subcategory index mapping
                // stays valid while items are merged.
                if (prnId.Count > 0)
                {
                    Frame frame = new Frame
                    {
                        HasShadow = false,
                        OutlineColor = Color.FromHex("#218fcc"),
                        Margin = new Thickness(0, 0, 0, 10)
                    };
                    StackLayout cpStackLayout = new StackLayout();
                    Label cpHeader = new Label
                    {
                        Text = AppResources.lbl_PRN,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))+2
                    };
                    cpStackLayout.Children.Add(cpHeader);
                    for (int i = 0; i < prnId.Count; i++)
                    {
                        Label preLbl = new Label
                        {
                            Text = prnId[i],
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            Margin = new Thickness(10, 0, 10, 0)
                        };
                        cpStackLayout.Children.Add(preLbl);
                    }
                    frame.Content = cpStackLayout;
                    // Appending last puts PRN below every task subcategory card. Setting
                    // visibility covers the case where every task was PRN.
                    root_Task.Children.Add(frame);
                    root_Task.IsVisible = true;
                }
            }
            catch (Exception e)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", e.StackTrace }, { "Exception Message ", e.Message }, { "Exception Class ", "PlanofCare" } });
            }
        }
        /// <summary>
        /// Shape of the care-plan response body, filled by Json.NET from the server JSON.
        /// </summary>
        public class JsonResponseGet
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            /// <summary>
            /// Care-plan items in server order; each one's type, PRN, subCatId, subCategory,
            /// questions and notes drive the grouping above.
            /// </summary>
            public Json_GetCarePlan[] servicesListBOList { get; set; }
            /// <summary>
            /// Plan-wide notes, shown as a separate card at the page bottom when non-blank.
            /// </summary>
            public string notes { get; set; }
        }
        /// <summary>
        /// Opens the notification form on top of this page within the current navigation stack.
        /// </summary>
        private void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                // The push is not awaited, so the handler returns as soon as navigation starts.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception b)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", b.StackTrace }, { "Exception Message ", b.Message }, { "Exception Class ", "PlanofCare" } });
            }
        }
    }
}
