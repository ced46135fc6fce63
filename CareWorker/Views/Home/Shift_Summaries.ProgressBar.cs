/*
 * Builds a loading view for the shift summaries page: the page's circularProgressBar is filled
 * with a two-row grid holding a percentage label bound to the bar's Progress and a fixed "Please
 * wait" label, then becomes the whole page content. A click handler replaces the app's main page
 * with a new navigation page rooted at HomePage. Both methods catch any exception and send its
 * stack trace and message to Segment under the employee's ID.
 */
using System;
using CareWorker.Utils;
using Xamarin.Forms;

using Segment;


namespace CareWorker.Views.Home
{
    public partial class Shift_Summaries : ContentPage
    {
        #region Loader
        private void ShowProgessBar()
        {
            try
            {
                Grid grid = new Grid();
                // Star heights 3 and 1 give the top row three quarters of the height, so the
                // percentage (aligned End) sits just above the text row (aligned Start).
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Label label1 = new Label();
                label1.BindingContext = circularProgressBar;
                Binding bindinglabel = new Binding();
                bindinglabel.Path = "Progress";
                // With this format a Progress of 42 shows as "42%".
                bindinglabel.StringFormat = "{0}%";


                label1.SetBinding(Label.TextProperty, bindinglabel);
                label1.HorizontalTextAlignment = TextAlignment.Center;
                label1.VerticalOptions = LayoutOptions.End;
                label1.FontSize = 15;
                label1.TextColor = Color.FromHex("007cee");
                Grid.SetRow(label1, 0);
                grid.Children.Add(label1);

                Label label2 = new Label();
                label2.Text = "Please wait";
                label2.HorizontalTextAlignment = TextAlignment.Center;
                label2.VerticalOptions = LayoutOptions.Start;
                label2.FontSize = 15;
                label2.TextColor = Color.FromHex("007cee");
                Grid.SetRow(label2, 1);
                grid.Children.Add(label2);

                circularProgressBar.Content = grid;
                // Replaces the whole page content, so the page shows only the loader until Content
                // is set again.
                this.Content = circularProgressBar;
            }


            catch (Exception ex)

            {


                var properties = new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Date_Shifts" }
                };
                // The exception is only reported, not rethrown, so a failed build leaves whatever
                // content was already set.
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties);
              
            }
        }
        #endregion
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Assigning MainPage discards the current navigation stack, so back navigation
                // cannot return to this page.
                App.Current.MainPage = new NavigationPage(new HomePage())
                {

                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White,
                };

            }
            catch (Exception ex)
            {
                var properties = new Segment.Model.Properties()
                {
                    { "Exception ", ex.StackTrace },
                    { "Exception Message ", ex.Message },
                    { "Exception Class ", "Date_Shifts" }
                };
                Analytics.Client.Track(Settings.EmployeUUID, "Exception", properties);
            }
        }
    }
}
