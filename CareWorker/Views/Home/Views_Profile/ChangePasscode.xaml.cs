/*
 * A Xamarin.Forms page for changing the stored lock passcode. As the user types, the text-change
 * handler keeps each of its three entries at no more than four characters. The button handler
 * checks the entries against the saved passcode, writes the new one to settings and then makes a
 * fresh home navigation page the app's main page. Each handler catches its exceptions and reports
 * them to Segment analytics rather than letting them escape.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CareWorker.Interfaces;
using CareWorker.Resources;
using Segment;
using Segment.Model;
namespace CareWorker.Views.Home.Views_Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangePasscode : ContentPage
	{
		/// <summary>
		/// Maximum passcode length in characters; the constructor sets it to 4 and
		/// Entry_TextChanged trims against it.
		/// </summary>
		int _limit;
		public ChangePasscode ()
		{
			try
			{
				_limit = 4;
				InitializeComponent ();
				Analytics.Client.Screen(Utils.Settings.EmployeUUID, "Change Passcode Screen Called", new Properties { { "devicePlatform", Xamarin.Essentials.DeviceInfo.Platform }, { "deviceType", Xamarin.Essentials.DeviceInfo.DeviceType } });

				// The badge text comes from the saved badge count and goes on the second toolbar
				// item, with white text on red.
				if (ToolbarItems.Count > 0)
				{
					DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Utils.Settings.badgeCount.ToString() ?? string.Empty, Color.Red, Color.White);
				}
			}
			catch(Exception ex)
			{
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties { { "Exception ", ex.StackTrace },{ "Exception Message ", ex.Message },{ "Exception Class ", "ChangePasscode" } });
			}
		}
		/// <summary>
		/// Replacing MainPage with a new NavigationPage drops the current navigation stack, so
		/// going back does not return to this page.
		/// </summary>
		void OnClick(object sender, EventArgs e)
		{
			try
			{
				var paymentPage = new NavigationPage(new HomePage());
				paymentPage.BarBackgroundColor = Color.FromHex("#393f4d");
				paymentPage.BarTextColor = Color.White;
				Application.Current.MainPage = paymentPage;
			}
			catch(Exception ex)
			{
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties { { "Exception ", ex.StackTrace },{ "Exception Message ", ex.Message },{ "Exception Class ", "ChangePasscode" } });
			}
		}
		/// <summary>
		/// The push is not awaited, so only exceptions thrown before the navigation task's first
		/// await reach the catch below.
		/// </summary>
		void ClickNotifications(object sender, EventArgs e)
		{
			try
			{
				Navigation.PushAsync(new Notification_Form());
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties { { "Exception ", ex.StackTrace },{ "Exception Message ", ex.Message },{ "Exception Class ", "ChangePasscode" } });
			}
		}
		/// <summary>
		/// The three entries are checked one after another, so trimming one entry does not stop the
		/// others from being checked in the same call.
		/// </summary>
		void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				var oldpasscode = Entry_OldPassword.Text;
				var newpasscode = Entry_NewPassword.Text;
				var cFpasscode = Entry_ConfmPassword.Text;

				// Only the last character is removed on each pass, so typing a fifth digit turns
				// "12345" back into "1234".
				if (oldpasscode != null && oldpasscode.Length > _limit)
				{
					oldpasscode = oldpasscode.Remove(oldpasscode.Length - 1);
					Entry_OldPassword.Text = oldpasscode;
				}
				if (newpasscode != null && newpasscode.Length > _limit)
				{
					newpasscode = newpasscode.Remove(newpasscode.Length - 1);
					Entry_NewPassword.Text = newpasscode;
				}

				if (cFpasscode != null && cFpasscode.Length > _limit)
				{
					cFpasscode = cFpasscode.Remove(cFpasscode.Length - 1);
					Entry_ConfmPassword.Text = cFpasscode;
				}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties { { "Exception ", ex.StackTrace },{ "Exception Message ", ex.Message },{ "Exception Class ", "ChangePasscode" } });
			}
		}

		void btnChangePasscode(object sender, EventArgs e)
		{
			try
			{
				// Checks run in a fixed order: each entry must be present, then the old passcode
				// must match the saved one, then the new and confirmed values must match.
				if (Entry_OldPassword.Text == null)
			{
				DisplayAlert(AppResources.alert_alert, AppResources.alert_settings_oldPass, AppResources.alert_ok);
				return;
			}
			if (Entry_NewPassword.Text == null)
			{
				DisplayAlert(AppResources.alert_alert, AppResources.alert_settings_newPass, AppResources.alert_ok);
				return;
			}
			if (Entry_ConfmPassword.Text == null)
			{
				DisplayAlert(AppResources.alert_alert, AppResources.alert_settings_newPassConfirm, AppResources.alert_ok);
				return;
			}
			// A case-sensitive string comparison against the stored LockPassword.
			if (!Entry_OldPassword.Text.Equals(Utils.Settings.LockPassword))
			{
				DisplayAlert(AppResources.alert_alert, AppResources.alert_settings_wrongPass, AppResources.alert_ok);
				return;
			}
			if (Entry_NewPassword.Text == null || Entry_ConfmPassword.Text == null)
			{
				DisplayAlert(AppResources.alert_alert, AppResources.alert_settings_enterPass, AppResources.alert_ok);
				return;
			}
			if (Entry_NewPassword.Text != Entry_ConfmPassword.Text)
			{
				DisplayAlert(AppResources.alert_alert, AppResources.alert_settings_matchPass, AppResources.alert_ok);
				return;
			}
			// This branch is reached only after the same comparison passed above.
			if (Entry_OldPassword.Text.Equals(Utils.Settings.LockPassword))
			{
				Utils.Settings.LockPassword = Entry_ConfmPassword.Text.ToString();
				// The alert is not awaited, so MainPage is replaced without waiting for the user
				// to dismiss it.
				DisplayAlert(AppResources.alert_message, AppResources.alert_settings_successPass, AppResources.alert_ok);
				var paymentPage = new NavigationPage(new HomePage());
				paymentPage.BarBackgroundColor = Color.FromHex("#393f4d");
				paymentPage.BarTextColor = Color.White;
				Application.Current.MainPage = paymentPage;
			}
			}
			catch (Exception ex)
			{
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties { { "Exception ", ex.StackTrace },{ "Exception Message ", ex.Message },{ "Exception Class ", "ChangePasscode" } });
			}
		}

	}
}
