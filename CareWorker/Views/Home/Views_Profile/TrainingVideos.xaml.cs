/*
 * Shows the signed-in employee's training-video web page inside a hybrid web view, records a
 * Segment screen view, and puts a notification badge on the toolbar. The constructor does all the
 * setup, then swaps the page body for the browser. The two handlers either reset the app to the
 * home page or open the notifications form. Failures in the constructor and handlers are caught
 * and sent to Segment as an "Exception" event tagged with this class name.
 */
using CareWorker.Interfaces;
using CareWorker.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CareWorker.Views.Home.Views_Profile
{
    public partial class TrainingVideos : ContentPage
    {
    	ActivityIndicator indicator = new ActivityIndicator
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};

		HtmlWebViewSource htmlSource = new HtmlWebViewSource();

		Image img = new Image();

		string idSelected = "";
		string topicName = "";

		CustomViews.HybridWebView browser;
		public TrainingVideos()
        {
        	try
        	{
	          InitializeComponent();
				// Records the screen view under the employee UUID, along with the device platform
				// and device type.
				Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Training Videos Screen", new Segment.Model.Properties()
				   .Add("devicePlatform", DeviceInfo.Platform)
				   .Add("deviceType", DeviceInfo.DeviceType));
			   try
				{
					if (ToolbarItems.Count > 0)
					{
						// Puts the badge on the second toolbar item, showing Settings.badgeCount
						// as red-on-white text; any failure here is swallowed so the browser is
						// still built.
						DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount + "", Color.Red, Color.White);

					}
				}
				catch (Exception ex)
				{

				} 

			  
			   browser = new CustomViews.HybridWebView { VerticalOptions = LayoutOptions.FillAndExpand };
				browser.Source = "http://web.trainingportal.example/apps/view/appvideo_segment.php?uuid=" + Settings.EmployeUUID+"&mobilePhone="+Settings.MobilePhone;
				// The page URL passes the employee UUID and mobile phone as query parameters.
				browser.Source = "https://web.trainingportal.example/apps/view/appvideo_segment?uuid=" + Settings.EmployeUUID + "&mobilePhone=" + Settings.MobilePhone;
				browser.IsVisible = true;

			  // Replacing Content drops the XAML body, while the XAML toolbar items stay.
			  Content = browser;
					
			}catch(Exception e)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
				.Add("Exception ", e.StackTrace)
				.Add("Exception Message ", e.Message)
				.Add("Exception Class ", nameof(TrainingVideos)));

			}            
        }

			void OnClick(object sender, EventArgs e)
		{
			try
            {
				// Swaps in a new root NavigationPage on HomePage, which discards the current
				// navigation stack.
				Application.Current.MainPage = new NavigationPage(new HomePage())
				{
					BarBackgroundColor = Color.FromHex("#393f4d"),
					BarTextColor = Color.White
				};

				
            }
			catch (Exception E1)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
				   .Add("Exception ", E1.StackTrace)
				   .Add("Exception Message ", E1.Message)
				   .Add("Exception Class ", nameof(TrainingVideos)));

			}
			
		}
		void ClickNotifications(object sender, EventArgs e)
		{
			try
            {
				// Pushes the notifications form onto this page's navigation stack, so back returns
				// here.
				Navigation.PushAsync(new Notification_Form());
			}catch(Exception e1)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
				.Add("Exception ", e1.StackTrace)
				.Add("Exception Message ", e1.Message)
				.Add("Exception Class ", nameof(TrainingVideos)));

     		}
				
		}
    }
}
