/*
 * Shows the care plan for a shift as a page built entirely in code, for either a regular shift
 * (chosen by an index into Shift_Summaries.shiftDetails_List) or a facility shift (chosen by a
 * facility shift id). The parameterized constructors set up the layouts and then start GetCarePlan
 * without awaiting it. GetCarePlan uses the static Options_Screen.isFacilityShift flag and the
 * current network state to pick one of four sources: the server by HTTP POST, or the local
 * DBConnection store when offline. The chosen data is turned into framed cards inside the shared
 * root stack. A facility shift gets one header per client, followed by that client's task and
 * instruction sections. While loading, the page content is swapped for an activity indicator and
 * then restored to a ScrollView around root. Every exception is reported to the Segment analytics
 * client instead of being rethrown, so a failure leaves a partly built page rather than a crash.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Linq;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Threading.Tasks;
using CareWorker.LocalDB;
using CareWorker.Models.ResponseJSON;
using CareWorker.LocalDB.Tables;
using CareWorker.Data;
using CareWorker.Resources;
using CareWorker.Utils;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Options_CarePlan : ContentPage
    {
        /// <summary>
        /// Position of the regular shift in Shift_Summaries.shiftDetails_List. Only the int
        /// constructor sets it; otherwise it keeps the default 0, and the regular branch of
        /// GetCarePlan would then read the first entry of that list.
        /// </summary>
        int indexValue;
        /// <summary>
        /// Facility shift id, sent to the server or used for the local client lookup in the
        /// facility branch. It stays empty unless the string constructor is used.
        /// </summary>
        string fac_ShiftId = "";
        /// <summary>
        /// Local database manager used by every offline branch. It is assigned in both
        /// parameterized constructors before GetCarePlan runs; the parameterless constructor leaves
        /// it null.
        /// </summary>
        DBConnection dbOffline;
        /// <summary>
        /// root is the page's outer column. root_Task and root_Instruct start hidden and are shown
        /// only once an item is placed in them. The facility and offline branches replace them with
        /// new stacks, so after a multi-client load these fields point at the last client's
        /// sections.
        /// </summary>
        StackLayout root_Task, root_Instruct, root;
        /// <summary>
        /// Shown as the whole page content while GetCarePlan runs, then hidden again when the
        /// ScrollView is restored.
        /// </summary>
        ActivityIndicator activityIndicator;
        /// <summary>
        /// Builds the same layouts as the other constructors and loads the XAML. It does not set
        /// Content, open the database or load any data, so the page shows only what the XAML
        /// declares.
        /// </summary>
        public Options_CarePlan()
        {
            root_Task = new StackLayout()
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root_Instruct = new StackLayout()
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 20, 20, 10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            InitializeComponent();
        }
        /// <summary>
        /// Being static, this array is shared by every instance of the page rather than held per
        /// page.
        /// </summary>
        public static string[] existingId;
        /// <summary>
        /// Regular-shift entry point. It stores the index into Shift_Summaries.shiftDetails_List,
        /// logs the screen, puts the two section stacks into root, and starts loading the care
        /// plan.
        /// </summary>
        public Options_CarePlan(int indexValue)
        {
            root_Task = new StackLayout()
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root_Instruct = new StackLayout()
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 20, 20, 10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            InitializeComponent();
            // Set after InitializeComponent but before GetCarePlan, because the regular branch
            // reads indexValue to pick the shift's caregiver, patient and appointment ids.
            this.indexValue = indexValue;

            try
            {
                // Records a screen view in Segment for the signed-in employee, tagged with
                // ShiftType Regular so it can be told apart from the facility entry point.
                Segment.Analytics.Client.Screen(Utils.Settings.EmployeUUID, "HomeCare_CarePlan Screen Called", new Segment.Model.Properties()
                {
                     { "type","Caregiver App" },
                     { "ShiftType","Regular" },
                });

                // The regular online branch writes into these constructor-made stacks without
                // creating new ones. Adding them to root here is what makes its cards appear on
                // the page.
                root.Children.Add(root_Task);
                root.Children.Add(root_Instruct);

                // Must be assigned before GetCarePlan, since its offline branches call
                // GetClientsList and GetClockInTask on this object.
                dbOffline = DBConnection.DefaultManager;

                // Initial content. GetCarePlan replaces it at once with the activity indicator and
                // puts a new ScrollView around root back when it finishes.
                Content = new ScrollView { Content = root };

                // The returned Task is not awaited. GetCarePlan runs synchronously up to its first
                // await (the HTTP post or database query), then control comes back here; the rest
                // of the build finishes later. Its errors are caught inside GetCarePlan, not by
                // this try.
                GetCarePlan();

                // Only pages whose XAML declares a toolbar item get a badge. The first item is
                // given the current badgeCount in white on red through the platform badge service.
                if (ToolbarItems.Count > 0)
                {
                    var tool = DependencyService.Get<Interfaces.IToolbarItemBadgeService>();
                    tool.SetBadge(this, ToolbarItems[0], Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                     { "Exception ",ex.StackTrace},
                    { "Exception Message ",  ex.Message},
                    { "Exception Class ", "HomeCare_CarePlan" },
                });
            }
        }

        /// <summary>
        /// Facility-shift entry point. Unlike the int constructor, it does not add root_Task and
        /// root_Instruct to root, because the facility branches create and add a pair of section
        /// stacks per client. indexValue stays 0.
        /// </summary>
        public Options_CarePlan(string fac_ShiftId)
        {
            root_Task = new StackLayout()
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root_Instruct = new StackLayout()
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 20, 20, 10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            InitializeComponent();
            this.fac_ShiftId = fac_ShiftId;

            try
            {
                // Same screen event as the regular constructor but tagged ShiftType Facility.
                Segment.Analytics.Client.Screen(Utils.Settings.EmployeUUID, "HomeCare_CarePlan Screen Called", new Segment.Model.Properties()
                {
                     { "type","Caregiver App" },
                     { "ShiftType","Facility" },
                });

                dbOffline = DBConnection.DefaultManager;

                Content = new ScrollView { Content = root };

                // Started without awaiting, as in the regular constructor. The constructor
                // continues from the first await inside GetCarePlan, and the list fills in
                // afterwards.
                GetCarePlan();

                if (ToolbarItems.Count > 0)
                {
                    var tool = DependencyService.Get<Interfaces.IToolbarItemBadgeService>();
                    tool.SetBadge(this, ToolbarItems[0], Utils.Settings.badgeCount.ToString() ?? "", Color.Red, Color.White);
                }
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                     { "Exception ",ex.StackTrace},
                    { "Exception Message ",  ex.Message},
                    { "Exception Class ", "HomeCare_CarePlan" },
                });
            }
        }

        /// <summary>
        /// Leaves the care plan by replacing the application's MainPage with a new NavigationPage
        /// rooted at HomePage. The whole current navigation stack is dropped, not popped.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            try
            {
                var navigationPage = new NavigationPage(new HomePage());
                // The new navigation bar gets a dark background with white title text, set before
                // it becomes MainPage so it appears styled at once.
                navigationPage.BarBackgroundColor = Color.FromHex("#393f4d");
                navigationPage.BarTextColor = Color.White;
                Xamarin.Forms.Application.Current.MainPage = navigationPage;
            }
            catch (Exception e1)
            {
                // Navigation failures are only reported to Segment; the user stays on this page.
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                     { "Exception ",e1.StackTrace},
                    { "Exception Message ",  e1.Message},
                    { "Exception Class ", "HomeCare_CarePlan" },
                    { "Line No",  "144"},
                });
            }
        }

        /// <summary>
        /// Builds the care plan UI. Options_Screen.isFacilityShift picks facility or regular, and
        /// network access picks server or local store. Each path groups task items of type "T" into
        /// cards per sub-category in root_Task and puts every other item type into root_Instruct
        /// the same way. PRN task items are gathered into one card, and plan notes get a card of
        /// their own. The inner catch logs errors and falls through, so the indicator is always
        /// swapped back for whatever was built.
        /// </summary>
        public async Task GetCarePlan()
        {
            try
            {
                try
                {
                    // Replacing Content with the indicator hides root while it is being filled.
                    // The two flags start the spinner, which is stopped at the end.
                    Content = activityIndicator;
                    activityIndicator.IsRunning = true;
                    activityIndicator.IsVisible = true;

                    // One HttpClient serves this call and is disposed when the using block ends,
                    // which also encloses the offline branches that never use it.
                    using (var client = new HttpClient())
                    {
                        // The static flag, not the constructor used, decides the branch. The
                        // facility branch reads fac_ShiftId and the regular branch reads
                        // indexValue, so the flag must match how the page was created.
                        if (Options_Screen.isFacilityShift)
                        {
                            // Only NetworkAccess.Internet goes to the server. Every other state,
                            // such as constrained, local-only, none or unknown, falls to the local
                            // database.
                            var network = Connectivity.NetworkAccess;
                           
                            if (network.Equals(NetworkAccess.Internet))
                            {
                                var mediaType = "application/json";
                                // Request body is a JSON object with a single facilityShiftId
                                // property, posted as UTF-8 application/json.
                                var fac = new JObject();
                                fac.Add("facilityShiftId", fac_ShiftId);
                                var response = await client.PostAsync(Constants.baseUrl + Constants.getAllFacilityClients, new StringContent(fac.ToString(), Encoding.UTF8, mediaType));
                                // A non-success HTTP status throws here. The inner catch logs it
                                // and nothing for this shift is rendered, but the indicator is
                                // still replaced by root.
                                response.EnsureSuccessStatusCode();
                                string result = await response.Content.ReadAsStringAsync();
                                // Deserialized into the client-list response model. A null result
                                // or null list would throw on the next lines and end in the same
                                // inner catch.
                                JsonResponse_ClientModel data = JsonConvert.DeserializeObject<JsonResponse_ClientModel>(result);
                                // Only response code "102" renders clients. Any other code leaves
                                // the facility page empty, with no alert and no navigation, unlike
                                // the regular branch below.
                                if (data.ResponseCode.Equals("102"))
                                {

                                    // Sorted by the startTime string, not by parsed time, so the
                                    // order is chronological only when every value uses the same
                                    // sortable format. For example, "2021-05-01T09:00" sorts
                                    // before "2021-05-01T13:30".
                                    data.list = data.list.OrderBy(o => o.startTime).ToArray();
                                    foreach (var item in data.list)
                                    {
                                        // Each client starts with a header grid tagged with the
                                        // appointment id through ClassId. It comes before that
                                        // client's task and instruction sections in root.
                                        var outerGrid = new Xamarin.Forms.Grid();
                                        // Every use of item goes through a cast to
                                        // ShiftDetailsModel. An element of another type throws
                                        // InvalidCastException, which stops the loop in the inner
                                        // catch with earlier clients already shown.
                                        outerGrid.ClassId = ((ShiftDetailsModel)item).appointmentId;
                                        // Two star columns with weights 2 and 1, so the name and
                                        // time column gets two thirds of the width and the photo
                                        // one third.
                                        outerGrid.ColumnDefinitions.Add(
                                                new Xamarin.Forms.ColumnDefinition
                                                {
                                                    Width = new Xamarin.Forms.GridLength(2, Xamarin.Forms.GridUnitType.Star)
                                                });
                                        outerGrid.ColumnDefinitions.Add(
                                             new Xamarin.Forms.ColumnDefinition
                                             {
                                                 Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star)
                                             });
                                        // A single star row holds both columns, so the name block
                                        // and the photo share one line.
                                        outerGrid.RowDefinitions.Add(
                                            new Xamarin.Forms.RowDefinition
                                            {
                                                Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star)
                                            });

                                        // DateTime.Parse uses the current culture, and "hh:mm tt"
                                        // gives 12-hour time. For example, a start of 14:05 and an
                                        // end of 16:00 render as " From 02:05 PM To 04:00 PM". An
                                        // unparseable value throws FormatException and ends the
                                        // loop.
                                        var timelbl = new Label
                                        {
                                            Text = " From " + System.DateTime.Parse(((ShiftDetailsModel)item).startTime).ToString("hh:mm tt") + " To " + System.DateTime.Parse(((ShiftDetailsModel)item).endTime).ToString("hh:mm tt"),
                                            TextColor = Color.Black,
                                            FontSize = 12,
                                            ClassId = ((ShiftDetailsModel)item).appointmentId
                                        };
                                        var lbl = new Label
                                        {
                                            Text = ((ShiftDetailsModel)item).careClientName,
                                            ClassId = ((ShiftDetailsModel)item).appointmentId,
                                            FontAttributes = FontAttributes.Bold,
                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                                        };
                                        // A blank image URL is replaced by the bundled placeholder
                                        // file name, so imgUrl is never empty below.
                                        var imgUrl = "";
                                        if (!string.IsNullOrWhiteSpace(((ShiftDetailsModel)item).imgUrl))
                                        {
                                            imgUrl = ((ShiftDetailsModel)item).imgUrl;
                                        }
                                        else
                                        {
                                            imgUrl = "sample_User.png";
                                        }
                                        // Starts as the bundled placeholder through the implicit
                                        // string-to-ImageSource conversion. It only changes if
                                        // imgUrl parses as an absolute Uri.
                                        var imgSource = (ImageSource)"sample_User.png";
                                        try
                                        {
                                            // new Uri throws UriFormatException for a relative
                                            // string such as "sample_User.png", so the placeholder
                                            // case always ends in the catch below and keeps the
                                            // file image.
                                            imgSource = ImageSource.FromUri(new Uri(imgUrl));
                                        }
                                        catch (Exception ex)
                                        {
                                            imgSource = (ImageSource)"sample_User.png";
                                        }

                                        // A 60 by 60 frame with corner radius 30 is a circle.
                                        // Clipping to bounds and zero padding crop the photo to
                                        // that circle.
                                        var innerFrame = new Frame { CornerRadius = 30, HeightRequest = 60, WidthRequest = 60, HorizontalOptions = LayoutOptions.Center, Padding = 0, IsClippedToBounds = true };
                                        var innerImg = new Image
                                        {
                                            Source = imgSource,
                                            HorizontalOptions = LayoutOptions.Center,
                                            VerticalOptions = LayoutOptions.Center
                                        };
                                        innerFrame.Content = innerImg;

                                        var innerStack = new StackLayout() { ClassId = ((ShiftDetailsModel)item).appointmentId };
                                        // subStack centers the name, time and an empty horizontal
                                        // row inside the wider left column.
                                        var subStack = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                                        var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                                        subStack.Children.Add(lbl);
                                        subStack.Children.Add(timelbl);
                                        subStack.Children.Add(stackLayout);


                                        // Grid.Children.Add(view, column, row): text goes in
                                        // column 0 and the avatar in column 1, both in row 0.
                                        outerGrid.Children.Add(subStack, 0, 0);
                                        outerGrid.Children.Add(innerFrame, 1, 0);
                                        root.Children.Add(outerGrid);

                                        // A client with a null taskList gets only its header and
                                        // no sections or notes card.
                                        if (item.taskList != null)
                                        {
                                            // A new pair of hidden section stacks is made for each
                                            // client so that its cards stay under its own header.
                                            // The fields are overwritten, and earlier pairs stay
                                            // reachable only through root.
                                            root_Task = new StackLayout()
                                            {
                                                IsVisible = false,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                VerticalOptions = LayoutOptions.FillAndExpand
                                            };
                                            root_Instruct = new StackLayout()
                                            {
                                                IsVisible = false,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                Margin = new Thickness(0, 0, 0, 10)
                                            };

                                            // Added right after the header grid, giving a root
                                            // order per client of header, tasks, instructions,
                                            // then the optional notes card.
                                            root.Children.Add(root_Task);
                                            root.Children.Add(root_Instruct);
                                            // taskSubCat and instructSubCat record sub-category
                                            // ids in the order their cards were created, so
                                            // position i matches the card at Children[i + 1] of
                                            // the section. PRNList collects PRN question texts for
                                            // one combined card.
                                            var taskSubCat = new List<string>();
                                            var instructSubCat = new List<string>();
                                            var PRNList = new List<string>();

                                            // Section heading. Its size is the medium named size
                                            // plus 2, then plus 1 more, so medium plus 3 in all,
                                            // one step larger than the card headings.
                                            var task_Label = new Label { Text = AppResources.lbl_CareTask, FontAttributes = FontAttributes.Bold };
                                            task_Label.TextColor = Color.FromHex("#393f4d");
                                            task_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                            task_Label.FontSize += 1;
                                            root_Task.Children.Add(task_Label);

                                            var instruct_Label = new Label { Text = AppResources.lbl_CareDetails, FontAttributes = FontAttributes.Bold };
                                            instruct_Label.TextColor = Color.FromHex("#393f4d");
                                            instruct_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                            instruct_Label.FontSize += 1;
                                            root_Instruct.Children.Add(instruct_Label);

                                            // Items are placed in list order. A card's question
                                            // order therefore follows the order the server sent
                                            // them in.
                                            foreach (var itemVal in item.taskList)
                                            {
                                                // String.Equals is ordinal and case-sensitive, so
                                                // only an exact "T" is a task. Every other type
                                                // value, including "t", goes to instructions, and a
                                                // null type throws NullReferenceException.
                                                if (itemVal.type.Equals("T"))
                                                {
                                                    // A non-blank PRN marks the item as as-needed. Its
                                                    // question goes to the PRN card instead of a
                                                    // sub-category card, and its notes are not shown.
                                                    if (!string.IsNullOrWhiteSpace(itemVal.PRN))
                                                    {
                                                        PRNList.Add(itemVal.questions);
                                                    }
                                                    else
                                                    {
                                                        // The tasks section becomes visible only once a
                                                        // non-PRN task arrives. A PRN-only list is made
                                                        // visible later when the PRN card is added.
                                                        root_Task.IsVisible = true;
                                                        // A result of -1 means this sub-category has no card
                                                        // yet in this client's task section.
                                                        var index = taskSubCat.IndexOf(itemVal.subCatId);
                                                        if (itemVal.subCategory.Equals("SLEEP"))
                                                        {
                                                            var sleepIndex = itemVal.subCategory.CompareTo(itemVal.subCatId);
                                                        }
                                                        // First item of a sub-category: create a framed card
                                                        // holding the bold sub-category name, the indented
                                                        // question and, if present, an indented notes label.
                                                        if (index<0)
                                                        {
                                                            taskSubCat.Add(itemVal.subCatId);
                                                            var frame = new Frame { HasShadow = false};
                                                            frame.BorderColor = Color.FromHex("#218fcc");
                                                            var stackLayout1 = new StackLayout();
                                                            var category = new Label { Text = itemVal.subCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                            var content = new Label { Text = itemVal.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                            content.Margin = new Thickness(10, 0, 10, 0);
                                                            stackLayout1.Children.Add(category);
                                                            stackLayout1.Children.Add(content);
                                                            if (!string.IsNullOrWhiteSpace(itemVal.notes))
                                                            {
                                                                // Notes text is the localized notes prefix joined
                                                                // directly to the item's notes, with no separator
                                                                // added here.
                                                                var notes = new Label { Text = AppResources.lbl_Notes + itemVal.notes };
                                                                notes.TextColor = Color.Black;
                                                                notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                                notes.Margin = new Thickness(10, 0, 10, 0);
                                                                stackLayout1.Children.Add(notes);
                                                            }
                                                            frame.Content = stackLayout1;
                                                            // Appended after the heading and the earlier cards,
                                                            // which keeps the rule that card i sits at
                                                            // Children[i + 1].
                                                            root_Task.Children.Add(frame);
                                                        }
                                                        else
                                                        {
                                                            // The + 1 skips the heading label at Children[0].
                                                            // For example, with sub-categories A, B, A, the
                                                            // third item finds A at index 0 and adds to
                                                            // Children[1]. The PRN card is added only after the
                                                            // loop, so it cannot shift these positions.
                                                            var stackLayout1 = (StackLayout)((Frame)root_Task.Children[index + 1]).Content;
                                                            var content = new Label { Text = itemVal.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                            content.Margin = new Thickness(10, 0, 10, 0);
                                                            // When this item has notes, the card's current last
                                                            // child is lifted out, the new question is appended,
                                                            // and that child is put back. The bottom element
                                                            // stays at the bottom.
                                                            if (!string.IsNullOrWhiteSpace(itemVal.notes))
                                                            {
                                                                var notes = (Label)stackLayout1.Children[stackLayout1.Children.Count - 1];
                                                                stackLayout1.Children.Remove(notes);
                                                                stackLayout1.Children.Add(content);
                                                                stackLayout1.Children.Add(notes);
                                                            }
                                                            else
                                                            {
                                                                // Without notes on this item, the question just goes
                                                                // at the end of the card.
                                                                stackLayout1.Children.Add(content);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Any non-task item makes the instructions section
                                                    // visible. It is grouped by subCatId the same way as
                                                    // tasks, but these cards get a 10-unit bottom
                                                    // margin.
                                                    root_Instruct.IsVisible = true;
                                                    var index = instructSubCat.IndexOf(itemVal.subCatId);
                                                    if (itemVal.subCategory.Equals("SLEEP"))
                                                    {
                                                        var sleepIndex = itemVal.subCategory.CompareTo(itemVal.subCatId);
                                                    }
                                                    if (index < 0)
                                                    {
                                                        instructSubCat.Add(itemVal.subCatId);
                                                        var frame = new Frame { HasShadow = false };
                                                        frame.BorderColor = Color.FromHex("#218fcc");
                                                        frame.Margin = new Thickness(0, 0, 0, 10);
                                                        var stackLayout1 = new StackLayout();
                                                        var category = new Label { Text = itemVal.subCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                        var content = new Label { Text = itemVal.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                        content.Margin = new Thickness(10, 0, 10, 0);
                                                        stackLayout1.Children.Add(category);
                                                        stackLayout1.Children.Add(content);
                                                        if (!string.IsNullOrWhiteSpace(itemVal.notes))
                                                        {
                                                            var notes = new Label { Text = AppResources.lbl_Notes + itemVal.notes };
                                                            notes.TextColor = Color.Black;
                                                            notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                            notes.Margin = new Thickness(10, 0, 10, 0);
                                                            stackLayout1.Children.Add(notes);
                                                        }
                                                        frame.Content = stackLayout1;
                                                        // Instruction cards go into root_Instruct, so
                                                        // position i in instructSubCat matches Children[i +
                                                        // 1] there.
                                                        root_Instruct.Children.Add(frame);
                                                    }
                                                    else
                                                    {
                                                        // Same heading offset as the task lookup: index 0 is
                                                        // the first instruction card at Children[1].
                                                        var stackLayout1 = (StackLayout)((Frame)root_Instruct.Children[index + 1]).Content;
                                                        var content = new Label { Text = itemVal.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                        content.Margin = new Thickness(10, 0, 10, 0);
                                                        if (!string.IsNullOrWhiteSpace(itemVal.notes))
                                                        {
                                                            var notes = (Label)stackLayout1.Children[stackLayout1.Children.Count - 1];
                                                            stackLayout1.Children.Remove(notes);
                                                            stackLayout1.Children.Add(content);
                                                            stackLayout1.Children.Add(notes);
                                                        }
                                                        else
                                                        {
                                                            stackLayout1.Children.Add(content);
                                                        }
                                                    }
                                                }
                                            }

                                            // The PRN card comes after all sub-category cards in
                                            // the tasks section. It forces the section visible
                                            // even when every task was PRN.
                                            if (PRNList.Count > 0)
                                            {
                                                var frame = new Frame { HasShadow = false};
                                                frame.BorderColor = Color.FromHex("#218fcc");
                                                frame.Margin = new Thickness(0, 0, 0, 10);
                                                var stackLayout1 = new StackLayout();
                                                var category = new Label { Text = AppResources.lbl_PRN, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                stackLayout1.Children.Add(category);
                                                // Each PRN question gets its own indented label, in
                                                // the order the items appeared.
                                                for (int id = 0; id < PRNList.Count; id++)
                                                {
                                                    var content = new Label { Text = PRNList[id], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    stackLayout1.Children.Add(content);
                                                }
                                                frame.Content = stackLayout1;
                                                root_Task.Children.Add(frame);
                                                root_Task.IsVisible = true;
                                            }
                                            // The client's free-text care plan notes become a
                                            // separate card appended to root after both sections,
                                            // so they sit below this client's instructions and
                                            // above the next client's header.
                                            if (!string.IsNullOrWhiteSpace(item.carePlanNotes))
                                            {
                                                var frame = new Frame { HasShadow = false};
                                                frame.BorderColor = Color.FromHex("#218fcc");
                                                frame.Margin = new Thickness(0, 0, 0, 10);
                                                var stackLayout1 = new StackLayout();
                                                var category = new Label { Text = AppResources.lbl_Notes1, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                var content = new Label { Text = item.carePlanNotes, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                content.Margin = new Thickness(10, 0, 10, 0);
                                                stackLayout1.Children.Add(category);
                                                stackLayout1.Children.Add(content);
                                                frame.Content = stackLayout1;
                                                root.Children.Add(frame);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Offline facility path. Clients for this facility shift come from
                                // the local store and are ordered by the StartTime string, the
                                // same lexical ordering as the online path.
                                var clientList = await dbOffline.GetClientsList(fac_ShiftId);
                                var sortedClients = clientList.ToList().OrderBy(o => o.StartTime).ToList();
                                foreach (var item in sortedClients)
                                {
                                    // The header grid is built exactly as online, but from the
                                    // local table's capitalized property names.
                                    var outerGrid = new Xamarin.Forms.Grid();
                                    outerGrid.ClassId = item.AppointmentId;
                                    outerGrid.ColumnDefinitions.Add(
                                            new Xamarin.Forms.ColumnDefinition
                                            {
                                                Width = new Xamarin.Forms.GridLength(2, Xamarin.Forms.GridUnitType.Star)
                                            });
                                    outerGrid.ColumnDefinitions.Add(
                                         new Xamarin.Forms.ColumnDefinition
                                         {
                                             Width = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star)
                                         });
                                    outerGrid.RowDefinitions.Add(
                                        new Xamarin.Forms.RowDefinition
                                        {
                                            Height = new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star)
                                        });

                                    var timelbl = new Label
                                    {
                                        Text = " From " + System.DateTime.Parse(item.StartTime).ToString("hh:mm tt") + " To " + System.DateTime.Parse(item.EndTime).ToString("hh:mm tt"),
                                        TextColor = Color.Black,
                                        FontSize = 12,
                                        ClassId = item.AppointmentId
                                    };
                                    var lbl = new Label
                                    {
                                        Text = item.CareClientName,
                                        ClassId = item.AppointmentId,
                                        FontAttributes = FontAttributes.Bold,
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                                    };
                                    // Same avatar fallback as online: a blank ImgUrl becomes the
                                    // placeholder, and any non-absolute value ends in the catch
                                    // that keeps the bundled image.
                                    var imgUrl = "";
                                    if (!string.IsNullOrWhiteSpace(item.ImgUrl))
                                    {
                                        imgUrl = item.ImgUrl;
                                    }
                                    else
                                    {
                                        imgUrl = "sample_User.png";
                                    }
                                    var imgSource = (ImageSource)"sample_User.png";
                                    try
                                    {
                                        imgSource = ImageSource.FromUri(new Uri(imgUrl));
                                    }
                                    catch (Exception ex)
                                    {
                                        imgSource = (ImageSource)"sample_User.png";
                                    }

                                    var innerFrame = new Frame { CornerRadius = 30, HeightRequest = 60, WidthRequest = 60, HorizontalOptions = LayoutOptions.Center, Padding = 0, IsClippedToBounds = true };
                                    var innerImg = new Image
                                    {
                                        Source = imgSource,
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions = LayoutOptions.Center
                                    };
                                    innerFrame.Content = innerImg;

                                    var innerStack = new StackLayout() { ClassId = item.AppointmentId };
                                    var subStack = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                                    var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

                                    subStack.Children.Add(lbl);
                                    subStack.Children.Add(timelbl);
                                    subStack.Children.Add(stackLayout);

                                    // The header goes into root before this client's task list is
                                    // queried, so a failing query leaves the header without its
                                    // sections.
                                    outerGrid.Children.Add(subStack, 0, 0);
                                    outerGrid.Children.Add(innerFrame, 1, 0);
                                    root.Children.Add(outerGrid);

                                    // Stored clock-in tasks are fetched one appointment at a time,
                                    // each awaited before the next client is built, so clients
                                    // appear strictly in sorted order.
                                    var taskList = (await dbOffline.GetClockInTask(item.AppointmentId)).ToList();
                                    // Unlike the online null check, a client with an empty list
                                    // also gets no sections. The offline path adds no care plan
                                    // notes card.
                                    if (taskList.Count > 0)
                                    {
                                        root_Task = new StackLayout()
                                        {
                                            IsVisible = false,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand
                                        };
                                        root_Instruct = new StackLayout()
                                        {
                                            IsVisible = false,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            Margin = new Thickness(0, 0, 0, 10)
                                        };

                                        root.Children.Add(root_Task);
                                        root.Children.Add(root_Instruct);
                                        // The same parallel-index bookkeeping as online: list
                                        // position i matches Children[i + 1] in the section.
                                        var taskSubCat = new List<string>();
                                        var instructSubCat = new List<string>();
                                        var PRNList = new List<string>();

                                        var task_Label = new Label { Text = AppResources.lbl_CareTask, FontAttributes = FontAttributes.Bold };
                                        task_Label.TextColor = Color.FromHex("#393f4d");
                                        task_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                        task_Label.FontSize += 1;
                                        root_Task.Children.Add(task_Label);

                                        var instruct_Label = new Label { Text = AppResources.lbl_CareDetails, FontAttributes = FontAttributes.Bold };
                                        instruct_Label.TextColor = Color.FromHex("#393f4d");
                                        instruct_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                        instruct_Label.FontSize += 1;
                                        root_Instruct.Children.Add(instruct_Label);

                                        foreach (var itemVal in taskList)
                                        {
                                            // Type uses the same exact ordinal match on "T". Any
                                            // other value is treated as an instruction.
                                            if (itemVal.Type.Equals("T"))
                                            {
                                                // A non-blank PRN sends only the question text to
                                                // the combined PRN card.
                                                if (!string.IsNullOrWhiteSpace(itemVal.PRN))
                                                {
                                                    PRNList.Add(itemVal.Questions);
                                                }
                                                else
                                                {
                                                    root_Task.IsVisible = true;
                                                    var index = taskSubCat.IndexOf(itemVal.SubCatId);
                                                    if (itemVal.SubCategory.Equals("SLEEP"))
                                                    {
                                                        var sleepIndex = itemVal.SubCategory.CompareTo(itemVal.SubCatId);
                                                    }
                                                    if (index < 0)
                                                    {
                                                        taskSubCat.Add(itemVal.SubCatId);
                                                        var frame = new Frame { HasShadow = false };
                                                        frame.BorderColor = Color.FromHex("#218fcc");
                                                        var stackLayout1 = new StackLayout();
                                                        var category = new Label { Text = itemVal.SubCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                        var content = new Label { Text = itemVal.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                        content.Margin = new Thickness(10, 0, 10, 0);
                                                        stackLayout1.Children.Add(category);
                                                        stackLayout1.Children.Add(content);
                                                        if (!string.IsNullOrWhiteSpace(itemVal.Notes))
                                                        {
                                                            var notes = new Label { Text = AppResources.lbl_Notes + itemVal.Notes };
                                                            notes.TextColor = Color.Black;
                                                            notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                            notes.Margin = new Thickness(10, 0, 10, 0);
                                                            stackLayout1.Children.Add(notes);
                                                        }
                                                        frame.Content = stackLayout1;
                                                        root_Task.Children.Add(frame);
                                                    }
                                                    else
                                                    {
                                                        // Children[index + 1] skips the section heading, so
                                                        // the first recorded sub-category maps to the first
                                                        // card.
                                                        var stackLayout1 = (StackLayout)((Frame)root_Task.Children[index + 1]).Content;
                                                        var content = new Label { Text = itemVal.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                        content.Margin = new Thickness(10, 0, 10, 0);
                                                        // An item with notes puts its question above the
                                                        // card's current last child, which is moved back to
                                                        // the end.
                                                        if (!string.IsNullOrWhiteSpace(itemVal.Notes))
                                                        {
                                                            var notes = (Label)stackLayout1.Children[stackLayout1.Children.Count - 1];
                                                            stackLayout1.Children.Remove(notes);
                                                            stackLayout1.Children.Add(content);
                                                            stackLayout1.Children.Add(notes);
                                                        }
                                                        else
                                                        {
                                                            stackLayout1.Children.Add(content);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Offline instruction items follow the same
                                                // grouping, using the instruction list's own index
                                                // space.
                                                root_Instruct.IsVisible = true;
                                                var index = instructSubCat.IndexOf(itemVal.SubCatId);
                                                if (itemVal.SubCategory.Equals("SLEEP"))
                                                {
                                                    var sleepIndex = itemVal.SubCategory.CompareTo(itemVal.SubCatId);
                                                }
                                                if (index < 0)
                                                {
                                                    instructSubCat.Add(itemVal.SubCatId);
                                                    var frame = new Frame { HasShadow = false };
                                                    frame.BorderColor = Color.FromHex("#218fcc");
                                                    frame.Margin = new Thickness(0, 0, 0, 10);
                                                    var stackLayout1 = new StackLayout();
                                                    var category = new Label { Text = itemVal.SubCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                    var content = new Label { Text = itemVal.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    stackLayout1.Children.Add(category);
                                                    stackLayout1.Children.Add(content);
                                                    if (!string.IsNullOrWhiteSpace(itemVal.Notes))
                                                    {
                                                        var notes = new Label { Text = AppResources.lbl_Notes + itemVal.Notes };
                                                        notes.TextColor = Color.Black;
                                                        notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                        notes.Margin = new Thickness(10, 0, 10, 0);
                                                        stackLayout1.Children.Add(notes);
                                                    }
                                                    frame.Content = stackLayout1;
                                                    root_Instruct.Children.Add(frame);
                                                }
                                                else
                                                {
                                                    var stackLayout1 = (StackLayout)((Frame)root_Instruct.Children[index + 1]).Content;
                                                    var content = new Label { Text = itemVal.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    if (!string.IsNullOrWhiteSpace(itemVal.Notes))
                                                    {
                                                        var notes = (Label)stackLayout1.Children[stackLayout1.Children.Count - 1];
                                                        stackLayout1.Children.Remove(notes);
                                                        stackLayout1.Children.Add(content);
                                                        stackLayout1.Children.Add(notes);
                                                    }
                                                    else
                                                    {
                                                        stackLayout1.Children.Add(content);
                                                    }
                                                }
                                            }
                                        }

                                        // The PRN card is appended last in this client's task
                                        // section and makes it visible.
                                        if (PRNList.Count > 0)
                                        {
                                            var frame = new Frame { HasShadow = false };
                                            frame.BorderColor = Color.FromHex("#218fcc");
                                            frame.Margin = new Thickness(0, 0, 0, 10);
                                            var stackLayout1 = new StackLayout();
                                            var category = new Label { Text = AppResources.lbl_PRN, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                            stackLayout1.Children.Add(category);
                                            for (int id = 0; id < PRNList.Count; id++)
                                            {
                                                var content = new Label { Text = PRNList[id], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                content.Margin = new Thickness(10, 0, 10, 0);
                                                stackLayout1.Children.Add(content);
                                            }
                                            frame.Content = stackLayout1;
                                            root_Task.Children.Add(frame);
                                            root_Task.IsVisible = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Regular shift path. Everything is read from
                            // Shift_Summaries.shiftDetails_List at indexValue, which must be
                            // populated and contain that position, or an
                            // ArgumentOutOfRangeException ends the load.
                            var network = Connectivity.NetworkAccess;
                            if (network.Equals(NetworkAccess.Internet))
                            {
                                // Form-encoded request with the shift's caregiver UUID, the
                                // current session id, the patient uuid and the appointment id.
                                var formContent = new FormUrlEncodedContent(new[]
                                        {
                                    new KeyValuePair<string, string>("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID),
                                    new KeyValuePair<string, string>("sessionId", Utils.Settings.SessionId),
                                    new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                                    new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId)});

                                var response = await client.PostAsync(Constants.baseUrl + Constants.getPlanofCareApt, formContent);
                                // A non-success status throws and is logged by the inner catch.
                                // The page then shows root with only the constructor's empty
                                // hidden sections.
                                response.EnsureSuccessStatusCode();
                                string result = await response.Content.ReadAsStringAsync();
                                JsonResponse_CarePlanModel data = JsonConvert.DeserializeObject<JsonResponse_CarePlanModel>(result);
                                string responsecode = data.responseCode;
                                // "102" is treated as success. Any other code shows an alert and
                                // leaves the page.
                                if (responsecode == "102")
                                {

                                    // This branch writes into the root_Task and root_Instruct made
                                    // in the constructor, which the int constructor already placed
                                    // in root. No new stacks are created here.
                                    var taskSubCat = new List<string>();
                                    var instructSubCat = new List<string>();

                                    var task_Label = new Label { Text = AppResources.lbl_CareTask, FontAttributes = FontAttributes.Bold };
                                    task_Label.TextColor = Color.FromHex("#393f4d");
                                    task_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                    task_Label.FontSize += 1;
                                    // Headings are added to the hidden sections. Each section
                                    // becomes visible only once an item is placed in it.
                                    root_Task.Children.Add(task_Label);

                                    var instruct_Label = new Label { Text = AppResources.lbl_CareDetails, FontAttributes = FontAttributes.Bold };
                                    instruct_Label.TextColor = Color.FromHex("#393f4d");
                                    instruct_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                    instruct_Label.FontSize += 1;
                                    root_Instruct.Children.Add(instruct_Label);

                                    var PRNList = new List<string>();

                                    // One flat service list for this appointment. A null list
                                    // throws NullReferenceException into the inner catch after the
                                    // headings were added, and both sections stay hidden.
                                    foreach (var item in data.servicesListBOList)
                                    {
                                        if (item.type.Equals("T"))
                                        {
                                            // A non-blank PRN diverts the question to the combined
                                            // PRN card and skips sub-category grouping and notes.
                                            if (!string.IsNullOrWhiteSpace(item.PRN))
                                            {
                                                PRNList.Add(item.questions);
                                            }
                                            else
                                            {
                                                root_Task.IsVisible = true;
                                                // Searched in the task list of sub-category ids. -1
                                                // means a new card is needed.
                                                var index = taskSubCat.IndexOf(item.subCatId);
                                                if (item.subCategory.Equals("SLEEP"))
                                                {
                                                    var sleepIndex = item.subCategory.CompareTo(item.subCatId);
                                                }
                                                if (index < 0)
                                                {
                                                    taskSubCat.Add(item.subCatId);
                                                    var frame = new Frame { HasShadow = false};
                                                    frame.BorderColor = Color.FromHex("#218fcc");
                                                    // Regular online task cards carry a 10-unit bottom
                                                    // margin, which the facility task cards do not set.
                                                    frame.Margin = new Thickness(0,0,0,10);
                                                    var stackLayout = new StackLayout();
                                                    var category = new Label { Text = item.subCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                    var content = new Label { Text = item.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    stackLayout.Children.Add(category);
                                                    stackLayout.Children.Add(content);
                                                    if (!string.IsNullOrWhiteSpace(item.notes))
                                                    {
                                                        var notes = new Label { Text = AppResources.lbl_Notes + item.notes };
                                                        notes.TextColor = Color.Black;
                                                        notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                        notes.Margin = new Thickness(10, 0, 10, 0);
                                                        stackLayout.Children.Add(notes);
                                                    }
                                                    frame.Content = stackLayout;
                                                    root_Task.Children.Add(frame);
                                                }
                                                else
                                                {
                                                    // Looks up the sub-category's existing card at index
                                                    // + 1, past the heading. For example, a second item
                                                    // with the first recorded subCatId lands in
                                                    // Children[1].
                                                    var stackLayout = (StackLayout)((Frame)root_Task.Children[index + 1]).Content;
                                                    var content = new Label { Text = item.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    // With notes on this item, the card's last child is
                                                    // removed, the question is appended, and that child
                                                    // is re-added so it stays at the bottom.
                                                    if (!string.IsNullOrWhiteSpace(item.notes))
                                                    {
                                                        var notes = (Label)stackLayout.Children[stackLayout.Children.Count - 1];
                                                        stackLayout.Children.Remove(notes);
                                                        stackLayout.Children.Add(content);
                                                        stackLayout.Children.Add(notes);
                                                    }
                                                    else
                                                    {
                                                        stackLayout.Children.Add(content);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Every non-"T" item is shown as an instruction and
                                            // makes that section visible.
                                            root_Instruct.IsVisible = true;
                                            var index = instructSubCat.IndexOf(item.subCatId);
                                            if (item.subCategory.Equals("SLEEP"))
                                            {
                                                var sleepIndex = item.subCategory.CompareTo(item.subCatId);
                                            }
                                            if (index < 0)
                                            {
                                                instructSubCat.Add(item.subCatId);
                                                // Border color and margin are set in the initializer
                                                // here, giving the same look as the other
                                                // instruction cards.
                                                var frame = new Frame { HasShadow = false,BorderColor = Color.FromHex("#218fcc"), Margin = new Thickness(0,0,0,10) };
                                                var stackLayout = new StackLayout();
                                                var category = new Label { Text = item.subCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                var content = new Label { Text = item.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                content.Margin = new Thickness(10, 0, 10, 0);
                                                stackLayout.Children.Add(category);
                                                stackLayout.Children.Add(content);
                                                if (!string.IsNullOrWhiteSpace(item.notes))
                                                {
                                                    var notes = new Label { Text = AppResources.lbl_Notes + item.notes };
                                                    notes.TextColor = Color.Black;
                                                    notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                    notes.Margin = new Thickness(10, 0, 10, 0);
                                                    stackLayout.Children.Add(notes);
                                                }
                                                frame.Content = stackLayout;
                                                root_Instruct.Children.Add(frame);
                                            }
                                            else
                                            {
                                                // The same heading offset applies inside
                                                // root_Instruct.
                                                var stackLayout = (StackLayout)((Frame)root_Instruct.Children[index + 1]).Content;
                                                var content = new Label { Text = item.questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                content.Margin = new Thickness(10, 0, 10, 0);
                                                if (!string.IsNullOrWhiteSpace(item.notes))
                                                {
                                                    var notes = (Label)stackLayout.Children[stackLayout.Children.Count - 1];
                                                    stackLayout.Children.Remove(notes);
                                                    stackLayout.Children.Add(content);
                                                    stackLayout.Children.Add(notes);
                                                }
                                                else
                                                {
                                                    stackLayout.Children.Add(content);
                                                }
                                            }
                                        }
                                    }
                                    // The PRN card is placed after all task sub-category cards and
                                    // forces the tasks section visible.
                                    if (PRNList.Count > 0)
                                    {
                                        var frame = new Frame { HasShadow = false };
                                        frame.BorderColor = Color.FromHex("#218fcc");
                                        frame.Margin = new Thickness(0, 0, 0, 10);
                                        var stackLayout = new StackLayout();
                                        var category = new Label { Text = AppResources.lbl_PRN, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                        stackLayout.Children.Add(category);
                                        for (int id = 0; id < PRNList.Count; id++)
                                        {
                                            var content = new Label { Text = PRNList[id], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                            content.Margin = new Thickness(10, 0, 10, 0);
                                            stackLayout.Children.Add(content);
                                        }
                                        frame.Content = stackLayout;
                                        root_Task.Children.Add(frame);
                                        root_Task.IsVisible = true;
                                    }

                                    // Plan-level notes from the response become a card appended to
                                    // root after both sections, so they appear at the bottom of
                                    // the page.
                                    if (!string.IsNullOrWhiteSpace(data.notes))
                                    {
                                        var frame = new Frame { HasShadow = false, BorderColor = Color.FromHex("#218fcc"), Margin = new Thickness(0,0,0,10) };
                                        var stackLayout = new StackLayout();
                                        var category = new Label { Text = AppResources.lbl_Notes1, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                        var content = new Label { Text = data.notes, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                        content.Margin = new Thickness(10, 0, 10, 0);
                                        stackLayout.Children.Add(category);
                                        stackLayout.Children.Add(content);
                                        frame.Content = stackLayout;
                                        root.Children.Add(frame);
                                    }
                                }
                                else
                                {
                                    // A non-"102" code shows the care plan error alert, then pops
                                    // this page. Execution then still continues to restore Content
                                    // on the popped page.
                                    await DisplayAlert(AppResources.alert_message, AppResources.alert_clockin_careplanError, AppResources.alert_ok);
                                    await Navigation.PopAsync();
                                }
                            }
                            else
                            {
                                // Offline regular path. Stored clock-in tasks for the shift's
                                // appointment are read from the local store.
                                var taskList = await dbOffline.GetClockInTask(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                                // An empty result leaves only the constructor's hidden, empty
                                // sections, so the page body is blank.
                                if (taskList.ToList().Count > 0)
                                {
                                    // New section stacks are created and added to root. The
                                    // constructor's pair stays in root but remains hidden, so only
                                    // these new ones can appear.
                                    root_Task = new StackLayout()
                                    {
                                        IsVisible = false,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand
                                    };
                                    root_Instruct = new StackLayout()
                                    {
                                        IsVisible = false,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        Margin = new Thickness(0, 0, 0, 10)
                                    };

                                    root.Children.Add(root_Task);
                                    root.Children.Add(root_Instruct);
                                    // Parallel-index bookkeeping again: position i in each list
                                    // matches Children[i + 1] of its section.
                                    var taskSubCat = new List<string>();
                                    var instructSubCat = new List<string>();
                                    var PRNList = new List<string>();

                                    var task_Label = new Label { Text = AppResources.lbl_CareTask, FontAttributes = FontAttributes.Bold };
                                    task_Label.TextColor = Color.FromHex("#393f4d");
                                    task_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                    task_Label.FontSize += 1;
                                    root_Task.Children.Add(task_Label);

                                    var instruct_Label = new Label { Text = AppResources.lbl_CareDetails, FontAttributes = FontAttributes.Bold };
                                    instruct_Label.TextColor = Color.FromHex("#393f4d");
                                    instruct_Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2;
                                    instruct_Label.FontSize += 1;
                                    root_Instruct.Children.Add(instruct_Label);


                                    foreach (var item in taskList)
                                    {
                                        // Ordinal match on "T" for tasks. Every other Type value
                                        // becomes an instruction.
                                        if (item.Type.Equals("T"))
                                        {
                                            // PRN items contribute only their question to the
                                            // combined PRN card.
                                            if (!string.IsNullOrWhiteSpace(item.PRN))
                                            {
                                                PRNList.Add(item.Questions);
                                            }
                                            else
                                            {
                                                root_Task.IsVisible = true;
                                                var index = taskSubCat.IndexOf(item.SubCatId);
                                                if (item.SubCategory.Equals("SLEEP"))
                                                {
                                                    var sleepIndex = item.SubCategory.CompareTo(item.SubCatId);
                                                }
                                                // A new sub-category gets a card with its name, its
                                                // question and optional notes. These offline task
                                                // cards have no bottom margin.
                                                if (index < 0)
                                                {
                                                    taskSubCat.Add(item.SubCatId);
                                                    var frame = new Frame { HasShadow = false };
                                                    frame.BorderColor = Color.FromHex("#218fcc");
                                                    var stackLayout = new StackLayout();
                                                    var category = new Label { Text = item.SubCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                    var content = new Label { Text = item.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    stackLayout.Children.Add(category);
                                                    stackLayout.Children.Add(content);
                                                    if (!string.IsNullOrWhiteSpace(item.Notes))
                                                    {
                                                        var notes = new Label { Text = AppResources.lbl_Notes + item.Notes };
                                                        notes.TextColor = Color.Black;
                                                        notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                        notes.Margin = new Thickness(10, 0, 10, 0);
                                                        stackLayout.Children.Add(notes);
                                                    }
                                                    frame.Content = stackLayout;
                                                    root_Task.Children.Add(frame);
                                                }
                                                else
                                                {
                                                    // An existing card is found at index + 1 because the
                                                    // heading occupies Children[0].
                                                    var stackLayout = (StackLayout)((Frame)root_Task.Children[index + 1]).Content;
                                                    var content = new Label { Text = item.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                    content.Margin = new Thickness(10, 0, 10, 0);
                                                    // The question is inserted above the card's current
                                                    // last child, which is moved to the end again.
                                                    if (!string.IsNullOrWhiteSpace(item.Notes))
                                                    {
                                                        var notes = (Label)stackLayout.Children[stackLayout.Children.Count - 1];
                                                        stackLayout.Children.Remove(notes);
                                                        stackLayout.Children.Add(content);
                                                        stackLayout.Children.Add(notes);
                                                    }
                                                    else
                                                    {
                                                        stackLayout.Children.Add(content);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Instruction items from the local store are grouped
                                            // by SubCatId like the online ones.
                                            root_Instruct.IsVisible = true;
                                            var index = instructSubCat.IndexOf(item.SubCatId);
                                            if (item.SubCategory.Equals("SLEEP"))
                                            {
                                                var sleepIndex = item.SubCategory.CompareTo(item.SubCatId);
                                            }
                                            if (index < 0)
                                            {
                                                instructSubCat.Add(item.SubCatId);
                                                var frame = new Frame { HasShadow = false };
                                                frame.BorderColor = Color.FromHex("#218fcc");
                                                frame.Margin = new Thickness(0, 0, 0, 10);
                                                var stackLayout = new StackLayout();
                                                var category = new Label { Text = item.SubCategory, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                                var content = new Label { Text = item.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                content.Margin = new Thickness(10, 0, 10, 0);
                                                stackLayout.Children.Add(category);
                                                stackLayout.Children.Add(content);
                                                if (!string.IsNullOrWhiteSpace(item.Notes))
                                                {
                                                    var notes = new Label { Text = AppResources.lbl_Notes + item.Notes };
                                                    notes.TextColor = Color.Black;
                                                    notes.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                                    notes.Margin = new Thickness(10, 0, 10, 0);
                                                    stackLayout.Children.Add(notes);
                                                }
                                                frame.Content = stackLayout;
                                                root_Instruct.Children.Add(frame);
                                            }
                                            else
                                            {
                                                // The instruction card for an already seen
                                                // sub-category is at its list position plus one.
                                                var stackLayout = (StackLayout)((Frame)root_Instruct.Children[index + 1]).Content;
                                                var content = new Label { Text = item.Questions, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                                content.Margin = new Thickness(10, 0, 10, 0);
                                                if (!string.IsNullOrWhiteSpace(item.Notes))
                                                {
                                                    var notes = (Label)stackLayout.Children[stackLayout.Children.Count - 1];
                                                    stackLayout.Children.Remove(notes);
                                                    stackLayout.Children.Add(content);
                                                    stackLayout.Children.Add(notes);
                                                }
                                                else
                                                {
                                                    stackLayout.Children.Add(content);
                                                }
                                            }
                                        }
                                    }

                                    // The PRN card closes the tasks section and makes it visible.
                                    // This offline branch adds no notes card.
                                    if (PRNList.Count > 0)
                                    {
                                        var frame = new Frame { HasShadow = false };
                                        frame.BorderColor = Color.FromHex("#218fcc");
                                        frame.Margin = new Thickness(0, 0, 0, 10);
                                        var stackLayout = new StackLayout();
                                        var category = new Label { Text = AppResources.lbl_PRN, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + 2 };
                                        stackLayout.Children.Add(category);
                                        for (int id = 0; id < PRNList.Count; id++)
                                        {
                                            var content = new Label { Text = PRNList[id], FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                                            content.Margin = new Thickness(10, 0, 10, 0);
                                            stackLayout.Children.Add(content);
                                        }
                                        frame.Content = stackLayout;
                                        root_Task.Children.Add(frame);
                                        root_Task.IsVisible = true;
                                    }
                                }
                            }

                        }
                    }
                }
                catch (Exception e1)
                {
                    Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    {
                         { "Exception ",e1.StackTrace},
                        { "Exception Message ",  e1.Message},
                        { "Exception Class ", "HomeCare_CarePlan" },
                    });
                }
                // Runs after the inner try whether it succeeded or not, putting root back on
                // screen inside a new ScrollView in place of the indicator.
                Content = new ScrollView { Content = root };
                // Stops and hides the spinner. Its only effect is on the indicator object, which
                // is no longer the page content.
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                // The outer catch handles only failures while restoring the content. It logs them
                // the same way, so GetCarePlan never faults its returned Task.
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                     { "Exception ",ex.StackTrace},
                    { "Exception Message ",  ex.Message},
                    { "Exception Class ", "HomeCare_CarePlan" },
                });
            }
        }
        /// <summary>
        /// Opens the notification page on top of this one. PushAsync is not awaited, so this try
        /// only catches exceptions thrown before its first await.
        /// </summary>
        void OnNotificationCLick(object sender, EventArgs e)
        {
            try
            {
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception e1)
            {
                // Navigation errors are only reported to Segment, under the same class tag as the
                // other handlers.
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                {
                     { "Exception ",e1.StackTrace},
                    { "Exception Message ",  e1.Message},
                    { "Exception Class ", "HomeCare_CarePlan" },
                    { "Line No",  "1509"},
                });
            }
        }

    }
}
