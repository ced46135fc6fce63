/*
 * Runs a three-page guide shown before login: swiping the visible panel hides it, shows a
 * neighbouring panel, updates the title and highlights the matching dot, and a button leaves the
 * guide for the login page. The panels, title label and dot images come from the page's markup,
 * and each panel's ClassId tells the swipe handler which page is currently shown.
 */
using System;
using System.Xml.Serialization;
using Xamarin.Forms;
using CareWorker.Models;


namespace CareWorker.Views.Login
{
    public partial class Login_GuideScreen : ContentPage
    {
        public Login_GuideScreen()
        {
            // Creates the named panels, label and images from the markup; the swipe handler relies
            // on them, so this must run first.
            InitializeComponent();
        }

        /// <summary>
        /// Expects the sender to be a panel StackLayout whose ClassId is openshift, timesheet or
        /// certificates; any other ClassId changes nothing, and a null ClassId would throw.
        /// </summary>
        private void Handle_Swiped(object sender, SwipedEventArgs e)
        {
            StackLayout stack = (StackLayout)sender;
            // Left moves forward through openshift, timesheet, certificates and wraps back to
            // openshift; every other direction, including up and down, takes the else branch and
            // moves backward.
            if (e.Direction.Equals(SwipeDirection.Left))
            {
                if (stack.ClassId.Equals("openshift"))
                {
                    stack.IsVisible = false;
                    timeSheetView.IsVisible = true;
                    titleLabel.Text = CareWorker.Resources.AppResources.loginscreen_timesheet;
                    // Exactly one of the three dots gets the selected image: the one matching the
                    // panel just made visible.
                    img_circle_1.Source = "circle_unselect.png";
                    img_circle_2.Source = "circle_select.png";
                    img_circle_3.Source = "circle_unselect.png";
                }
                else if (stack.ClassId.Equals("timesheet"))
                {
                    stack.IsVisible = false;
                    certificateView.IsVisible = true;
                    titleLabel.Text = CareWorker.Resources.AppResources.loginscreen_certificate;
                    img_circle_1.Source = "circle_unselect.png";
                    img_circle_2.Source = "circle_unselect.png";
                    img_circle_3.Source = "circle_select.png";

                }
                else if (stack.ClassId.Equals("certificates"))
                {
                    stack.IsVisible = false;
                    openShiftView.IsVisible = true;
                    titleLabel.Text = CareWorker.Resources.AppResources.loginscreen_viewOpenShift;
                    img_circle_1.Source = "circle_select.png";
                    img_circle_2.Source = "circle_unselect.png";
                    img_circle_3.Source = "circle_unselect.png";

                }
            }
            else
            {
                // Backward step: from openshift it wraps round to certificates, the reverse of the
                // left-swipe cycle.
                if (stack.ClassId.Equals("openshift"))
                {
                    stack.IsVisible = false;
                    certificateView.IsVisible = true;
                    titleLabel.Text = CareWorker.Resources.AppResources.loginscreen_certificate;
                    img_circle_1.Source = "circle_unselect.png";
                    img_circle_2.Source = "circle_unselect.png";
                    img_circle_3.Source = "circle_select.png";

                }
                else if (stack.ClassId.Equals("timesheet"))
                {
                    stack.IsVisible = false;
                    openShiftView.IsVisible = true;
                    titleLabel.Text = CareWorker.Resources.AppResources.loginscreen_viewOpenShift;
                    img_circle_1.Source = "circle_select.png";
                    img_circle_2.Source = "circle_unselect.png";
                    img_circle_3.Source = "circle_unselect.png";

                }
                else if (stack.ClassId.Equals("certificates"))
                {
                    stack.IsVisible = false;
                    timeSheetView.IsVisible = true;
                    titleLabel.Text = CareWorker.Resources.AppResources.loginscreen_timesheet;
                    img_circle_1.Source = "circle_unselect.png";
                    img_circle_2.Source = "circle_select.png";
                    img_circle_3.Source = "circle_unselect.png";

                }
            }
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // Replaces the application's root page instead of pushing onto a navigation stack, so
            // the guide page is discarded.
            Application.Current.MainPage = new Mobile_Login(false);
        }


    }



}
