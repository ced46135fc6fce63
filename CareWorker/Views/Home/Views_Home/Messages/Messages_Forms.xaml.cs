/*
 * Builds a three-tab messages page (inbox, outbox and compose) and reports the screen view to
 * Segment analytics under the employee UUID. Exceptions thrown while building the page or
 * navigating away are caught and sent as tracked "Exception" events rather than rethrown. OnClick
 * swaps the app's root page for a fresh navigation stack around HomePage.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;
using CareWorker.Utils;
using Segment;
using Segment.Model;


namespace CareWorker.Views.Home.Views_Home.Messages
{
	public partial class Messages_Forms : TabbedPage
	{
        public Messages_Forms ()
		{
			try
			{
				InitializeComponent();
				// The screen event is sent before any tab is added, so an analytics failure here
				// skips tab creation and leaves the page without children.
				Analytics.Client.Screen(Settings.EmployeUUID, "Messages Screen", new Segment.Model.Properties {
					{
						"devicePlatform", DeviceInfo.Platform
					},
					{
						"deviceType",DeviceInfo.DeviceType
					}
				});

				Title = "Messages";
				// Tabs appear in Add order, so Inbox is first and is the page shown initially.
				Children.Add(new Inbox { IconImageSource = "ic_mail_outline.png", Padding = 10, AutomationId = "Inbox" });
			    Children.Add(new Outbox { IconImageSource = "send_message.png", Padding = 10, AutomationId = "Outbox" });
				Children.Add(new Compose { IconImageSource = "compose_msg.png", Padding = 10, AutomationId = "Compose" });
			}
			catch (Exception ex)
            {
				// The exception is swallowed after tracking, so the constructor still returns a
				// page, possibly with only some tabs added.
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties {
					{
						"Exception ", ex.StackTrace
					},
					{
						"Exception Message ", ex.Message
					},
					{
						"Exception Class ", "Messages_Forms"
					}
				});
			}
        }

        void OnClick(System.Object sender, System.EventArgs e)
        {
			try
			{
				// Assigning MainPage discards the current navigation stack, so back navigation
				// cannot return to this page.
				Application.Current.MainPage = new NavigationPage(new HomePage())
				{
					BarBackgroundColor = Color.FromHex("#393f4d"),
					BarTextColor = Color.White
				};
			}
			catch (Exception ex)
            {
				Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties {
					{
						"Exception ", ex.StackTrace
					},
					{
						"Exception Message ", ex.Message
					},
					{
						"Exception Class ", "Messages_Forms"
					}
				});
			}
		}
    }
}
