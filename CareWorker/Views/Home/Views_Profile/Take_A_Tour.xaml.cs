/*
 * Runs a full-screen walkthrough page. Each Next tap shows the next of four captions and guide
 * images, and after the last one the app's main page is replaced with a HomePage inside a styled
 * NavigationPage. Skip does that replacement at once. One counter field tracks the step, and each
 * handler sends caught exceptions to Segment analytics instead of rethrowing them.
 */
namespace CareWorker.Views.Home.Views_Profile
{
    using Segment;
    using Segment.Model;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Take_A_Tour : ContentPage
    {
        /// <summary>
        /// Tour step, 0 by default. Values 0 to 3 each pick one caption and image, and any other
        /// value ends the tour.
        /// </summary>
        int current;
        public Take_A_Tour()
        {
            try
            {

                // Hides the bar that a NavigationPage would otherwise draw above this page.
                NavigationPage.SetHasNavigationBar(this, false);
              
                InitializeComponent();
                // The Screen event is sent only if InitializeComponent succeeds. If it throws,
                // control jumps to the Track call below.
                Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Take a tour Screen Called", new Properties() { { "devicePlatform", Xamarin.Essentials.DeviceInfo.Platform }, { "deviceType", Xamarin.Essentials.DeviceInfo.DeviceType } });

            }


            catch (Exception ex)
            {

                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "UserType" } });
            }
        }


        private void Btn_Skip_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Replacing MainPage drops this page and its navigation stack, so Back cannot
                // return to the tour.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d") ,BarTextColor = Color.White };


                
            }


            catch (Exception ex)
            {

                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "UserType" } });
            }

        }

        private void Btn_Next_Clicked(object sender, EventArgs e)
        {

            try
            {
                // These colours and texts do not depend on the step and are reapplied on every
                // tap, not only the first.
                Btn_Next.BackgroundColor = Color.FromHex("#393f4d");
                Btn_Next.Text = CareWorker.Resources.AppResources.btn_Next;
                Btn_Skip.Text = CareWorker.Resources.AppResources.btn_Skip;
                Btn_Next.TextColor = Color.White;

                Btn_Skip.BackgroundColor = Color.FromHex("#00a1e0");
                Btn_Skip.TextColor = Color.White;
                guideImage.IsVisible = true;

                // Trace: the first tap shows step 0 and sets current to 1. Taps two to four show
                // steps 1 to 3. The fifth tap finds 4 and leaves the tour.
                if (current==0)
                {
                    subLabel.Text = CareWorker.Resources.AppResources.taketour_viewOpenShifts;
                    superLabel.IsVisible = false;
                    guideImage.Source = "openshift_view.png";
                    current++;

                }
               
                else if (current == 1)
                {
                    subLabel.Text = CareWorker.Resources.AppResources.taketour_applyOpenShifts;
                    superLabel.IsVisible =false;
                    guideImage.Source = "opens_detail.png";
                    current++;

                }
                else if (current == 2)
                {
                    subLabel.Text = CareWorker.Resources.AppResources.taketour_viewShifts;
                    superLabel.IsVisible = false;
                    guideImage.Source = "shift_guide.png";
                    current++;

                }
                else if (current == 3)
                {
                    subLabel.Text = CareWorker.Resources.AppResources.taketour_timesheets;
                    superLabel.IsVisible = false;
                    guideImage.Source = "timesheet_guide.png";
                    current++;

                }
                else
                {
                    // The counter is reset before leaving, even though the page is discarded on
                    // the next line.
                    current = 0;
                    Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
                }
               

            }

            catch (Exception ex)
            {

                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "UserType" } });
            }
        }
    }
}
