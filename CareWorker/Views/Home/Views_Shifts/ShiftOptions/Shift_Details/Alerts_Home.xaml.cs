/*
 * Builds a page of three tappable cards for records, emergency contacts and medical contacts, each
 * a bordered Frame holding an icon above a label, stacked inside a scrolling root layout. The
 * constructor that takes an index stores it and builds the cards. A single tap handler reads the
 * tapped frame's ClassId to choose which page to push, passing that index along. While the push is
 * awaited, an activity indicator replaces the page content. Two other handlers either push a
 * notification form or replace the application's main page. Every exception is sent to Segment
 * analytics under the employee UUID and is not rethrown.
 */
using System;
using CareWorker.Resources;
using Segment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alerts_Home : ContentPage
    {

        #region --Global Declaration--

        /// <summary>
        /// root holds the three cards and is wrapped in a new ScrollView whenever the page content
        /// is restored; child is appended last and starts hidden.
        /// </summary>
        StackLayout root, child;
        /// <summary>
        /// Stands in as the whole page Content while Btn_Clicked awaits navigation.
        /// </summary>
        ActivityIndicator activityIndicator;
        /// <summary>
        /// Passed unchanged to whichever destination page is pushed; it stays 0 when the
        /// parameterless constructor is used.
        /// </summary>
        int indexValue;

        #endregion

        #region -- Constructors --

        /// <summary>
        /// Creates the layouts but never assigns Content or builds the cards, so the page shows
        /// only what InitializeComponent produces.
        /// </summary>
        public Alerts_Home()
        {
            root = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20),
                AutomationId = "QuestionTest"
            };

            child = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false
            };

            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            InitializeComponent();
        }

        public Alerts_Home(int indexValue)
        {
            root = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20),
                AutomationId = "QuestionTest"
            };

            child = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false
            };

            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            // Runs before Content is assigned further down, so the coded ScrollView replaces any
            // content InitializeComponent set.
            InitializeComponent();
            try
            {
                this.indexValue = indexValue;
                Frame record_Alerts = new Frame { HasShadow = false };
                record_Alerts.BorderColor = Color.FromHex("#393f4d");
                record_Alerts.CornerRadius = 5;
                // ClassId is the key Btn_Clicked compares against, with a case-sensitive Equals.
                // Renaming "records", "emergency" or "medical" here without the same change there
                // makes taps on that card match no branch, so they only rebuild the content.
                record_Alerts.ClassId = "records";
                record_Alerts.Margin = new Thickness(0, 20, 0, 0);

                Frame emergency_Contacts = new Frame { HasShadow = false };
                emergency_Contacts.BorderColor = Color.FromHex("#393f4d");
                emergency_Contacts.CornerRadius = 5;
                emergency_Contacts.ClassId = "emergency";
                emergency_Contacts.Margin = new Thickness(0, 20, 0, 0);

                Frame medical_Contacts = new Frame { HasShadow = false };
                medical_Contacts.BorderColor = Color.FromHex("#393f4d");
                medical_Contacts.CornerRadius = 5;
                medical_Contacts.ClassId = "medical";
                medical_Contacts.Margin = new Thickness(0, 20, 0, 0);

                this.Content = new ScrollView { Content = root };

                // Each grid gets one 50-unit row and one auto-width column. Children.Add takes
                // column then row, so the image is placed at column 0, row 0 and the label at
                // column 0, row 1, beneath the icon.
                Grid recordHorizontal = new Grid { ColumnSpacing = 20, HorizontalOptions = LayoutOptions.Center };
                Grid emergencyHorizontal = new Grid { ColumnSpacing = 20, HorizontalOptions = LayoutOptions.Center };
                Grid medicalHorizontal = new Grid { ColumnSpacing = 20, HorizontalOptions = LayoutOptions.Center };

                Label record_Label = new Label { Text = AppResources.alerts_Record, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center };
                Label emergency_Label = new Label { Text = AppResources.alerts_EmergencyContacts, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center };
                Label medical_Label = new Label { Text = AppResources.alerts_MedicalContacts, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center };

                Image record_Image = new Image { Source = "record_alerts.png", HorizontalOptions = LayoutOptions.Center, WidthRequest = 50, HeightRequest = 50 };
                Image emergency_Image = new Image { Source = "emergency_contact.png", HorizontalOptions = LayoutOptions.Center, WidthRequest = 50, HeightRequest = 50 };
                Image medical_Image = new Image { Source = "medical_contact.png", HorizontalOptions = LayoutOptions.Center, WidthRequest = 50, HeightRequest = 50 };

                recordHorizontal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                emergencyHorizontal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                medicalHorizontal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

                medicalHorizontal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                emergencyHorizontal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                recordHorizontal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                recordHorizontal.Children.Add(record_Image, 0, 0);
                recordHorizontal.Children.Add(record_Label, 0, 1);
                emergencyHorizontal.Children.Add(emergency_Image, 0, 0);
                emergencyHorizontal.Children.Add(emergency_Label, 0, 1);
                medicalHorizontal.Children.Add(medical_Image, 0, 0);
                medicalHorizontal.Children.Add(medical_Label, 0, 1);

                record_Alerts.Content = recordHorizontal;
                emergency_Contacts.Content = emergencyHorizontal;
                medical_Contacts.Content = medicalHorizontal;

                // One recognizer instance is shared by all three frames. Its sender is the tapped
                // Frame, which lets Btn_Clicked tell the cards apart by ClassId.
                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += Btn_Clicked;
                record_Alerts.GestureRecognizers.Add(tapGesture);
                emergency_Contacts.GestureRecognizers.Add(tapGesture);
                medical_Contacts.GestureRecognizers.Add(tapGesture);

                root.Children.Add(record_Alerts);
                root.Children.Add(emergency_Contacts);
                root.Children.Add(medical_Contacts);
                root.Children.Add(child);
            }
            catch (Exception ex)
            {
                // A failure here is logged with its stack trace and message, and the page keeps
                // whatever part of the layout was already built.
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alerts_Home" } });
            }
        }

        #endregion

        #region -- ToolBar Item Events --
        /// <summary>
        /// Swaps the content for the spinner, routes on the sender's ClassId, awaits the push, then
        /// puts the same root back in a new ScrollView. Because the method is async void, this try
        /// block is the only place exceptions from the awaited push are caught.
        /// </summary>
        public async void Btn_Clicked(object sender, EventArgs e)
        {
            try
            {
                Content = activityIndicator;
                activityIndicator.IsRunning = true;
                activityIndicator.IsVisible = true;
                // The cast relies on the tap recognizer being attached only to Frame instances.
                Frame frame = (Frame)sender;
                if (frame.ClassId.Equals("records"))
                {
                    // Each branch records a click event carrying the stored email before pushing
                    // its page.
                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Click on Alerts Button", new Segment.Model.Properties() { { "User Email", Utils.Settings.Email } });
                    await Navigation.PushAsync(new ShiftAlerts.Alert_Wellness(indexValue));
                }
                else if (frame.ClassId.Equals("emergency"))
                {
                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Click on Emergency Contacts", new Segment.Model.Properties() { { "User Email", Utils.Settings.Email } });
                    await Navigation.PushAsync(new ShiftAlerts.Emergency_Contacts(indexValue));
                }
                else if (frame.ClassId.Equals("medical"))
                {
                    Analytics.Client.Track(Utils.Settings.EmployeUUID, "Click on Medical Contacts", new Segment.Model.Properties() { { "User Email", Utils.Settings.Email } });
                    await Navigation.PushAsync(new ShiftAlerts.Medical_Contacts(indexValue));
                }
                // Runs once PushAsync completes, so the cards are already back in place when the
                // user navigates back to this page. Reusing root keeps the same card instances and
                // their tap handler.
                Content = new ScrollView { Content = root };
                // Stopping and hiding the indicator after it has been detached leaves it idle for
                // the next tap.
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alerts_Home" } });
            }
        }

        void ClickNotifications(object sender, EventArgs e)
        {
            try
            {
                // PushAsync is not awaited, so this catch sees only exceptions thrown
                // synchronously by the call itself.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alerts_Home" } });
            }
        }

        void OnClick(object sender, EventArgs e)
        {
            try
            {
                // Replaces the whole navigation stack with a new NavigationPage rooted at
                // HomePage. Its bar uses the same hex colour as the card borders, with white text.
                Application.Current.MainPage = new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White, };
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Segment.Model.Properties() { { "Exception ", ex.StackTrace }, { "Exception Message ", ex.Message }, { "Exception Class ", "Alerts_Home" } });
            }
        }

        #endregion

    }
}
