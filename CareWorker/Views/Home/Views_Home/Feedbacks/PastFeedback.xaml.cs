using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.Views.Home;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using CareWorker.Models.ResponseJSON;
using CareWorker.Utils;
using CareWorker.Resources;
using System.Text.RegularExpressions;

namespace CareWorker.Views.Home.Views_Home.Feedbacks
{
    public partial class PastFeedback : ContentPage
    {
        /// <summary>
        /// Replaces the whole navigation stack with a new NavigationPage rooted at HomePage, so the
        /// back button cannot return here. The bar colours are set in this code because the
        /// NavigationPage is built here and not in XAML.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new HomePage())
            {
                BarBackgroundColor = Color.FromHex("#393f4d"),
                BarTextColor = Color.White
            };
        }
        /// <summary>
        /// Pushes the notifications page on top of this page's navigation stack, which works only
        /// while this page sits inside a NavigationPage. The returned task is not awaited.
        /// </summary>
        void ClickNotifications(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Notification_Form());
        }
        public PastFeedback()
        {
            // Must run before Get_Past_Feedbacks, because that method uses the XAML-defined
            // indicatorLayout, actIndicator2 and past_feeds_layout, which are not created until
            // InitializeComponent runs.
            InitializeComponent();

            // Records a screen view in Segment analytics, keyed by the stored mobile number, with
            // the device platform and device type as properties.
            Segment.Analytics.Client.Screen(Utils.Settings.MobilePhone, " Past Feedback Screen Called", new Segment.Model.Properties()
                .Add("devicePlatform", Xamarin.Essentials.DeviceInfo.Platform)
                .Add("deviceType", Xamarin.Essentials.DeviceInfo.DeviceType)
            );

            // The task is not awaited, so the constructor returns while the request is still
            // running. Exceptions raised inside the method's try block are caught there and never
            // reach this call.
            Get_Past_Feedbacks();
        }

        /// <summary>
        /// To Get All the past feedbacks form API and append it to the layout
        /// </summary>
        /// <returns>no return</returns>
        public async Task Get_Past_Feedbacks()
        {
            // Shows the loading indicator. The line at the end of the method hides it again after
            // data, an empty result or a caught exception.
            indicatorLayout.IsVisible = true; actIndicator2.IsVisible = true;
            try
            {
                // A new HttpClient is created for each call and disposed when this block ends.
                using (HttpClient client = new HttpClient())
                {
                    string contentType = "application/json";
                    // The request body is a JSON object with the keys jwtToken and mobileNo. The
                    // mobile number comes from the stored settings.
                    var jobj = new JObject();
                    jobj.Add("jwtToken", "");
                    jobj.Add("mobileNo", Utils.Settings.MobilePhone);
                    // The endpoint URL is baseUrl and getPastFeedback joined directly, with no
                    // separator added between them.
                    var response = await client.PostAsync(Constants.baseUrl + Constants.getPastFeedback, new StringContent(jobj.ToString(), Encoding.UTF8, contentType));
                    // A non-success status throws here and jumps to the catch block, so no cards
                    // are built and no alert is shown.
                    response.EnsureSuccessStatusCode();
                    var responseString = await response.Content.ReadAsStringAsync();
                    var jsonObject = JsonConvert.DeserializeObject<Res_GetPastFeedback>(responseString);
                    // Only the response code "102" counts as having data. Any other code shows the
                    // no-feedback alert and then leaves the page.
                    if (jsonObject.responseCode == "102")
                    {
                        // Each item in dataList becomes one card, added in the order the list
                        // gives.
                        foreach (var i in jsonObject.dataList)
                        {
                            // Each card is a bordered frame holding a one-row grid. The first two
                            // columns are auto-sized and the third, star-sized column takes the
                            // remaining width.
                            Frame main_frame = new Frame
                            {
                                BorderColor = Color.FromHex("#393f4d"),
                                HasShadow = false,
                                Padding = 10
                            };
                            Grid main_Grid = new Grid();
                            main_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                            main_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                            main_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            StackLayout stackLayout1 = new StackLayout() { VerticalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };

                            // The agency name is split on single spaces with one label per word,
                            // so "North Care Services" stacks as three lines. Two spaces in a row
                            // produce an empty label.
                            string[] Agency = i.AgencyName.Split(' ');
                            for (int j = 0; j < Agency.Length; j++)
                            {
                                Label label = new Label
                                {
                                    Text = Agency[j],
                                    FontSize = 14
                                };
                                stackLayout1.Children.Add(label);
                            }

                            Frame frame2 = new Frame
                            {
                                Margin = new Thickness(0, 10, 0, 10),
                                Padding = 5,
                                HasShadow = false
                            };
                            // The raw status text set here is always replaced below by one of two
                            // localized strings.
                            Label lblStatus = new Label
                            {
                                Text = i.FeedbackStatus,
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.CenterAndExpand
                            };
                            // Blank or null status shows as active in green. Exactly "Open" or
                            // "Active" (case-sensitive) also shows as active. Any other value,
                            // such as "Closed" or "open", shows as closed in red.
                            if (!string.IsNullOrWhiteSpace(i.FeedbackStatus))
                            {
                                if (i.FeedbackStatus.Equals("Open") || i.FeedbackStatus.Equals("Active"))
                                {
                                    frame2.BorderColor = Color.Green;
                                    lblStatus.TextColor = Color.Green;
                                    lblStatus.Text = AppResources.feedback_past_active;
                                }
                                else
                                {
                                    frame2.BorderColor = Color.Red;
                                    lblStatus.TextColor = Color.Red;
                                    lblStatus.Text = AppResources.feedback_past_close;
                                }
                            }
                            else
                            {
                                frame2.BorderColor = Color.Green;
                                lblStatus.TextColor = Color.Green;
                                lblStatus.Text = AppResources.feedback_past_active;
                            }
                            // The status badge goes under the agency words in the left column. Its
                            // content is set after it is added, which does not change the layout.
                            stackLayout1.Children.Add(frame2);
                            frame2.Content = lblStatus;

                            // A 2-unit-wide vertical divider for the middle column. The
                            // Thickness(10, -10) margin gives 10 units on the left and right and
                            // pulls the divider 10 units past the row at the top and bottom.
                            BoxView boxView1 = new BoxView
                            {
                                Margin = new Thickness(10, -10),
                                Color = Color.FromHex("#393f4d"),
                                WidthRequest = 2
                            };


                            StackLayout stackLayout2 = new StackLayout
                            {
                                Spacing = 0
                            };

                            // The FontSize of 12 is overridden in practice, because every span
                            // sets its own size of 16.
                            Label label1 = new Label { FontSize = 12 };

                            FormattedString formattedString = new FormattedString();
                            formattedString.Spans.Add(new Span { Text = AppResources.feedback_past_issueDate, FontAttributes = FontAttributes.Bold, FontSize = 16 });
                            // CreatedOn is parsed with the current culture and shown as, for
                            // example, "Mar 05, 2021". A value DateTime.Parse cannot read throws,
                            // which stops the loop. Cards already added stay on screen.
                            formattedString.Spans.Add(new Span { Text = DateTime.Parse(i.CreatedOn).ToString("MMM dd, yyyy"), FontSize = 16 });
                            label1.FormattedText = formattedString;
                            stackLayout2.Children.Add(label1);

                            // The issue and suggestion lines are added only when their text is not
                            // blank.
                            if (!string.IsNullOrWhiteSpace(i.Issue))
                            {

                                Label label2 = new Label { FontSize = 12 };

                                FormattedString formattedString1 = new FormattedString();
                                formattedString1.Spans.Add(new Span { Text = AppResources.feedback_issues + " - ", FontAttributes = FontAttributes.Bold, FontSize = 16 });
                                formattedString1.Spans.Add(new Span { Text = i.Issue, FontSize = 16 });
                                label2.FormattedText = formattedString1;
                                stackLayout2.Children.Add(label2);
                            }
                            if (!string.IsNullOrWhiteSpace(i.Suggest))
                            {

                                Label label3 = new Label { FontSize = 12 };

                                FormattedString formattedString2 = new FormattedString();
                                formattedString2.Spans.Add(new Span { Text = AppResources.feedback_suggest + " - ", FontAttributes = FontAttributes.Bold, FontSize = 16 });
                                formattedString2.Spans.Add(new Span { Text = i.Suggest, FontSize = 16 });
                                label3.FormattedText = formattedString2;
                                stackLayout2.Children.Add(label3);
                            }
                            // The reply block needs a non-blank FeedbackResponse. Its date line
                            // also needs RepliedOn and uses the same feedback_past_issueDate
                            // caption as the creation date.
                            if (!string.IsNullOrWhiteSpace(i.FeedbackResponse))
                            {
                                if (!string.IsNullOrWhiteSpace(i.RepliedOn))
                                {
                                    Label label6 = new Label { FontSize = 12 };

                                    FormattedString formattedString5 = new FormattedString();
                                    formattedString5.Spans.Add(new Span { Text = AppResources.feedback_past_issueDate, FontAttributes = FontAttributes.Bold, FontSize = 16 });
                                    formattedString5.Spans.Add(new Span { Text = DateTime.Parse(i.RepliedOn).ToString("MMM dd, yyyy"), FontSize = 16 });
                                    label6.FormattedText = formattedString5;
                                    stackLayout2.Children.Add(label6);
                                }

                                // The HTML reply is turned into plain text and written back onto
                                // the item before it is shown.
                                i.FeedbackResponse = HtmlToPlainText(i.FeedbackResponse);
                                Label label4 = new Label { FontSize = 12 };

                                FormattedString formattedString3 = new FormattedString();
                                formattedString3.Spans.Add(new Span { Text = AppResources.feedback_past_response, FontAttributes = FontAttributes.Bold, FontSize = 16 });
                                formattedString3.Spans.Add(new Span { Text = i.FeedbackResponse, FontSize = 16 });
                                label4.FormattedText = formattedString3;
                                stackLayout2.Children.Add(label4);
                            }

                            // Removes every slash from the attachments value, changing the item in
                            // place.
                            if (!string.IsNullOrWhiteSpace(i.attachments))
                            {
                                i.attachments = i.attachments.Replace("/", "");

                            }

                            // Fills the three columns of row 0: agency and status on the left, the
                            // divider in the middle, details on the right. The finished card is
                            // then added to past_feeds_layout.
                            main_Grid.Children.Add(stackLayout1, 0, 0);
                            main_Grid.Children.Add(boxView1, 1, 0);
                            main_Grid.Children.Add(stackLayout2, 2, 0);
                            main_frame.Content = main_Grid;
                            past_feeds_layout.Children.Add(main_frame);
                        }
                    }
                    else
                    {
                        // The alert is awaited, so the page is popped only after the user
                        // dismisses it. PopAsync expects this page to have been pushed onto a
                        // navigation stack.
                        await DisplayAlert(AppResources.alert_message, AppResources.feedback_past_noFeedbacks, AppResources.alert_ok);
                        await Navigation.PopAsync();

                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the request, the parsing or the card building is logged to
                // analytics under the employee UUID, with the email, stack trace and message. The
                // user sees no error.
                Segment.Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                                .Add("User Email", Utils.Settings.Email)
                                .Add("Exception", e.StackTrace)
                                .Add("Exception Message", e.Message)
                                .Add("Exception Class", "Past Feedback")
                                .Add("Exception Line", "114"));
            }

            // Runs after success, after the no-data branch and after a caught exception alike.
            indicatorLayout.IsVisible = false; actIndicator2.IsVisible = false;
        }

        /// <summary>
        /// Converts an HTML fragment into plain text using one entity-decoding step and three regex
        /// replacements.
        /// </summary>
        static private string HtmlToPlainText(string html)
        {
            const string tagWhiteSpace = @"(>|$)(\W|\n|\r)+<";//matches one or more (white space or line breaks) between '>' and '<'
            const string stripFormatting = @"<[^>]*(>|$)";//match any character between '<' and '>', even when end tag is missing
            const string lineBreak = @"<(br|BR)\s{0,1}\/{0,1}>";//matches: <br>,<br/>,<br />,<BR>,<BR/>,<BR />
            // The regexes are built again on every call. RegexOptions.Multiline lets $ match at
            // each line end, so a tag such as "<b" cut off at the end of a line is still stripped.
            var lineBreakRegex = new Regex(lineBreak, RegexOptions.Multiline);
            var stripFormattingRegex = new Regex(stripFormatting, RegexOptions.Multiline);
            var tagWhiteSpaceRegex = new Regex(tagWhiteSpace, RegexOptions.Multiline);

            // The order matters. Entities are decoded first, then inter-tag whitespace is
            // collapsed, then <br> variants become newlines, and only then are all remaining tags
            // removed. Stripping tags earlier would delete the <br> markers before they could
            // become line breaks. Because decoding comes first, an encoded "&lt;b&gt;" becomes
            // "<b>" and is stripped as a tag. For example, "<p>Hi</p>\n  <br/>Bye" becomes "Hi"
            // followed by a newline and "Bye".
            var text = html;
            //Decode html specific characters
            text = System.Net.WebUtility.HtmlDecode(text);
            //Remove tag whitespace/line breaks
            text = tagWhiteSpaceRegex.Replace(text, "><");
            //Replace <br /> with line breaks
            text = lineBreakRegex.Replace(text, Environment.NewLine);
            //Strip formatting
            text = stripFormattingRegex.Replace(text, string.Empty);

            // Text outside tags is returned as it is. Only the text between a '>' and the next '<'
            // is collapsed, and whitespace inside ordinary text is kept.
            return text;
        }

    }
}
