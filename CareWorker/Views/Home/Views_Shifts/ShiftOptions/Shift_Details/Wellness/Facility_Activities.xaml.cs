/*
 * Shows the facility daily activities for one shift, picked by its position in
 * Shift_Summaries.shiftDetails_List, and lets the caregiver mark each activity with one of four
 * answers and add a daily note. On load it fetches the activities from the server when the device
 * has internet, or reads them from the local database otherwise. For each activity it builds a
 * numbered label and a row of four tappable images. Each image carries its activity id in ClassId,
 * and the tap handler keeps two parallel lists of activity ids and answers in step with which
 * image is shown enabled. Saving reads those lists and the note and, again chosen by network
 * access, either posts them to the server or writes them to local rows.
 */
using CareWorker.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment;
using Segment.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using CareWorker.Data;
using CareWorker.LocalDB;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Linq;
using CareWorker.LocalDB.Tables;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Facility_Activities : ContentPage
	{
		/// <summary>
		/// Position of this shift in Shift_Summaries.shiftDetails_List; every server call and local
		/// query reads the appointment and caregiver ids from that entry, so it must be a valid
		/// index there.
		/// </summary>
		int indexValue;
		/// <summary>
		/// Parallel to selectedAnswers: entry i here is the activity id whose chosen answer is
		/// entry i there. Both lists are only added to, changed or shrunk together, and only
		/// answered activities appear in them.
		/// </summary>
		List<string> selectedId = new List<string>();
		List<string> selectedAnswers = new List<string>();

		/// <summary>
		/// Local database manager, set only by the indexed constructor; the offline load and save
		/// paths both use it.
		/// </summary>
		DBConnection dbOffline;
		/// <summary>
		/// One recognizer is shared by all four images of every activity row, so Img_Gesture_Tapped
		/// tells them apart by the sender image, its Source and its parent grid.
		/// </summary>
		TapGestureRecognizer img_Gesture = new TapGestureRecognizer();

		/// <summary>
		/// Only builds the XAML; it sets no shift index, no database and no tap handler, and loads
		/// nothing.
		/// </summary>
		public Facility_Activities()
		{
			InitializeComponent();
		}


        public Facility_Activities (int indexValue)
		{
			InitializeComponent ();
			this.indexValue = indexValue;

			dbOffline = DBConnection.DefaultManager;

            // Hooked up before loading starts, so the images created during loading reach the
            // handler.
            img_Gesture.Tapped += Img_Gesture_Tapped;

            // Async void, so the constructor returns before the data arrives; the overlay covers
            // the page until the load ends.
            Get_Client_Fac_Activities();
        }

        /// <summary>
        /// Fills fa_layout and edit_notes from the server or from the local table. Each activity
        /// adds a label and a grid to fa_layout. Each stored answer is pushed into selectedId and
        /// selectedAnswers, so a save without changes sends it back. An empty result shows a
        /// not-found alert and pops the page; any exception shows an error alert but leaves the
        /// page open.
        /// </summary>
        public async void Get_Client_Fac_Activities()
        {
            overlay.IsVisible = true;

            try
            {
                // Only full internet access goes to the server; any other NetworkAccess value
                // takes the local database path.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        JObject jsonParameters = new JObject();
                        jsonParameters.Add("jwtToken", Utils.Settings.SessionId);
                        jsonParameters.Add("caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID);
                        jsonParameters.Add("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId);

                        HttpResponseMessage response =
                            await httpClient.PostAsync(
                            Constants.baseUrl + Constants.getClient_FacActivities
                            , new StringContent(jsonParameters.ToString(), Encoding.UTF8, "application/json")
                            );

                        // Throws for a non-success status, which lands in the catch below and
                        // shows the error alert.
                        response.EnsureSuccessStatusCode();

                        Json_Get_Activities_Response success =
                            JsonConvert.DeserializeObject<Json_Get_Activities_Response>(await response.Content.ReadAsStringAsync());

                        // Only code "102" builds the list; any other code is treated as nothing
                        // found. A null code makes Equals throw, which also ends in the catch.
                        if (success.responseCode.Equals("102"))
                        {
                            // Running number shown before each activity name, starting at 1; for
                            // example, the third activity "Walk" is labelled "3. Walk".
                            int x = 1;
                            foreach(Json_Fac_ActivityList list in success.dataList)
                            {
                                Label lbl_Activities_val = new Label
                                {
                                    Text = x.ToString() + ". " + list.DailyActivity,
                                    TextColor = Color.Black,
                                };

                                Grid grid_Answers = new Grid();
                                grid_Answers.Margin = new Thickness(20, 0, 0, 10);

                                // Each image starts in its disabled "_d" look. ClassId holds the
                                // activity id, or an empty string when the id is null, so the tap
                                // handler can find the answer entry for this row.
                                Image img_Active = new Image
                                {
                                    HeightRequest = 35,
                                    WidthRequest = 35,
                                    Source = "fa_active_d",
                                    ClassId = list.Id ?? "",
                                };

                                Image img_Passive = new Image
                                {
                                    HeightRequest = 35,
                                    WidthRequest = 35,
                                    Source = "fa_passive_d",
                                    ClassId = list.Id ?? "",
                                };

                                Image img_Reject = new Image
                                {
                                    HeightRequest = 35,
                                    WidthRequest = 35,
                                    Source = "fa_reject_d",
                                    ClassId = list.Id ?? "",
                                };

                                Image img_Unable = new Image
                                {
                                    HeightRequest = 35,
                                    WidthRequest = 35,
                                    Source = "fa_unable_d",
                                    ClassId = list.Id ?? "",
                                };

                                // A stored answer switches the matching image to the "_e.png" name
                                // that the tap handler tests for. An answer matching none of the
                                // four words is still recorded in the lists but shows no enabled
                                // image.
                                if (!string.IsNullOrWhiteSpace(list.answer))
                                {
                                    selectedId.Add(list.Id);
                                    selectedAnswers.Add(list.answer);

                                    if (list.answer.Equals("active"))
                                    {
                                        img_Active.Source = "fa_active_e.png";
                                    }
                                    else if (list.answer.Equals("passive"))
                                    {
                                        img_Passive.Source = "fa_passive_e.png";
                                    }
                                    else if (list.answer.Equals("reject"))
                                    {
                                        img_Reject.Source = "fa_reject_e.png";
                                    }
                                    else if (list.answer.Equals("unable"))
                                    {
                                        img_Unable.Source = "fa_unable_e.png";
                                    }
                                }

                                img_Active.GestureRecognizers.Add(img_Gesture);
                                img_Reject.GestureRecognizers.Add(img_Gesture);
                                img_Passive.GestureRecognizers.Add(img_Gesture);
                                img_Unable.GestureRecognizers.Add(img_Gesture);

                                // The column order active, passive, reject, unable sets the
                                // Children indexes 0 to 3 that Img_Gesture_Tapped uses to disable
                                // the other three images.
                                grid_Answers.Children.Add(img_Active, 0, 0);
                                grid_Answers.Children.Add(img_Passive, 1, 0);
                                grid_Answers.Children.Add(img_Reject, 2, 0);
                                grid_Answers.Children.Add(img_Unable, 3, 0);

                                fa_layout.Children.Add(lbl_Activities_val);
                                fa_layout.Children.Add(grid_Answers);

                                x++;
                            }

                            // The notes editor is only filled when the server sent a non-blank
                            // note.
                            if (!string.IsNullOrWhiteSpace(success.dailyNotes))
                            {
                                edit_notes.Text = success.dailyNotes;
                            }
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_message,
                                AppResources.alert_facilityactivities_notFound,
                                AppResources.alert_ok);

                            // Leaves the page; the overlay line after the try still runs
                            // afterwards.
                            await Navigation.PopAsync();
                        }
                    }
                }
				else
				{
					// Rows of the local table for this appointment, one per activity, read in
					// place of the server list.
					ObservableCollection<Fac_DailyActivities_Shift_Table> success = await dbOffline.Get_Fac_Shift_DA(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
					if(success.Count > 0)
					{
                        // Builds the same rows as the online branch, using DailyActivityId and
                        // Answer in place of Id and answer.
                        int x = 1;
                        foreach (Fac_DailyActivities_Shift_Table list in success)
                        {
                            Label lbl_Activities_val = new Label
                            {
                                Text = x.ToString() + ". " + list.DailyActivity,
                                TextColor = Color.Black,
                            };

                            Grid grid_Answers = new Grid();
                            grid_Answers.Margin = new Thickness(20, 0, 0, 10);

                            Image img_Active = new Image
                            {
                                HeightRequest = 35,
                                WidthRequest = 35,
                                Source = "fa_active_d",
                                ClassId = list.DailyActivityId ?? "",
                            };

                            Image img_Passive = new Image
                            {
                                HeightRequest = 35,
                                WidthRequest = 35,
                                Source = "fa_passive_d",
                                ClassId = list.DailyActivityId ?? "",
                            };

                            Image img_Reject = new Image
                            {
                                HeightRequest = 35,
                                WidthRequest = 35,
                                Source = "fa_reject_d",
                                ClassId = list.DailyActivityId ?? "",
                            };

                            Image img_Unable = new Image
                            {
                                HeightRequest = 35,
                                WidthRequest = 35,
                                Source = "fa_unable_d",
                                ClassId = list.DailyActivityId ?? "",
                            };

                            if (!string.IsNullOrWhiteSpace(list.Answer))
                            {
                                selectedId.Add(list.DailyActivityId);
                                selectedAnswers.Add(list.Answer);

                                if (list.Answer.Equals("active"))
                                {
                                    img_Active.Source = "fa_active_e.png";
                                }
                                else if (list.Answer.Equals("passive"))
                                {
                                    img_Passive.Source = "fa_passive_e.png";
                                }
                                else if (list.Answer.Equals("reject"))
                                {
                                    img_Reject.Source = "fa_reject_e.png";
                                }
                                else if (list.Answer.Equals("unable"))
                                {
                                    img_Unable.Source = "fa_unable_e.png";
                                }
                            }

                            img_Active.GestureRecognizers.Add(img_Gesture);
                            img_Reject.GestureRecognizers.Add(img_Gesture);
                            img_Passive.GestureRecognizers.Add(img_Gesture);
                            img_Unable.GestureRecognizers.Add(img_Gesture);

                            grid_Answers.Children.Add(img_Active, 0, 0);
                            grid_Answers.Children.Add(img_Passive, 1, 0);
                            grid_Answers.Children.Add(img_Reject, 2, 0);
                            grid_Answers.Children.Add(img_Unable, 3, 0);

                            fa_layout.Children.Add(lbl_Activities_val);
                            fa_layout.Children.Add(grid_Answers);

                            x++;
                        }

						// The offline note is read from the first row only; saving puts one note
						// on every row of the appointment.
						if (!string.IsNullOrWhiteSpace(success[0].DailyNotes))
						{
							edit_notes.Text = success[0].DailyNotes;
						}
					}
					else
					{
                        await DisplayAlert(AppResources.alert_message,
                            AppResources.alert_facilityactivities_notFound,
                            AppResources.alert_ok);

                        await Navigation.PopAsync();
                    }
				}
            }
            catch (Exception ex)
            {
                // Network, parsing and database failures all end here. Unlike the not-found case,
                // the page stays open, possibly with some rows already added.
                await DisplayAlert(AppResources.alert_error,
                    AppResources.alert_facilityactivities_notFound,
                    AppResources.alert_ok);
            }

            // Runs after success, not-found and caught failures alike, so the overlay is hidden
            // once loading ends.
            overlay.IsVisible = false;
        }

		/// <summary>
		/// Toggles one answer image and keeps selectedId and selectedAnswers in step, relying on
		/// the string form of the image source containing its file name. A source containing
		/// "_e.png" is the enabled image; it is turned back to "_d.png" and its activity is removed
		/// from both lists. Any other source becomes enabled, the other three images in its grid
		/// are disabled, and the answer is stored or replaced, so each activity holds at most one
		/// answer.
		/// </summary>
		private void Img_Gesture_Tapped(object sender, EventArgs e)
		{
			Image sender_img = (Image)sender;
			// Every image with this recognizer sits in a four-column answer grid built during
			// loading, so its parent is that grid.
			Grid grid_img = (Grid)sender_img.Parent;

			// Deselect case: tapping the image that is already enabled clears the answer for this
			// activity.
			if (sender_img.Source.ToString().Contains("_e.png"))
			{
				if (sender_img.Source.ToString().Contains("fa_active"))
				{
					sender_img.Source = "fa_active_d.png";
				}
				else if (sender_img.Source.ToString().Contains("passive"))
				{
					sender_img.Source = "fa_passive_d.png";
				}
				else if (sender_img.Source.ToString().Contains("reject"))
				{
					sender_img.Source = "fa_reject_d.png";
				}
				else if (sender_img.Source.ToString().Contains("unable"))
				{
					sender_img.Source = "fa_unable_d.png";
				}

				// Removing at the same index from both lists keeps them parallel; an id that is
				// not in the list is ignored.
				int index = selectedId.IndexOf(sender_img.ClassId);

				if (index >= 0)
				{
					selectedId.RemoveAt(index);
					selectedAnswers.RemoveAt(index);
				}

				return;
			}

			// Stays empty only if the source matches none of the four names, in which case an
			// empty answer is still stored below.
			string answer = "";

			// Select case: the tapped image becomes enabled and its three siblings are reset by
			// their fixed Children positions; for example, tapping passive disables Children 0, 2
			// and 3.
			if (sender_img.Source.ToString().Contains("fa_active"))
			{
				sender_img.Source = "fa_active_e.png";
				answer = "active";

				((Image)grid_img.Children[1]).Source = "fa_passive_d.png";
				((Image)grid_img.Children[2]).Source = "fa_reject_d.png";
				((Image)grid_img.Children[3]).Source = "fa_unable_d.png";
			}
			else if (sender_img.Source.ToString().Contains("passive"))
			{
				sender_img.Source = "fa_passive_e.png";
				answer = "passive";

				((Image)grid_img.Children[0]).Source = "fa_active_d.png";
				((Image)grid_img.Children[2]).Source = "fa_reject_d.png";
				((Image)grid_img.Children[3]).Source = "fa_unable_d.png";
			}
			else if (sender_img.Source.ToString().Contains("reject"))
			{
				sender_img.Source = "fa_reject_e.png";
				answer = "reject";

				((Image)grid_img.Children[0]).Source = "fa_active_d.png";
				((Image)grid_img.Children[1]).Source = "fa_passive_d.png";
				((Image)grid_img.Children[3]).Source = "fa_unable_d.png";
			}
			else if (sender_img.Source.ToString().Contains("unable"))
			{
				sender_img.Source = "fa_unable_e.png";
				answer = "unable";

				((Image)grid_img.Children[0]).Source = "fa_active_d.png";
				((Image)grid_img.Children[1]).Source = "fa_passive_d.png";
				((Image)grid_img.Children[2]).Source = "fa_reject_d.png";
			}

			// Example: activity "A1" is stored as "active" at index 0; tapping its passive image
			// replaces selectedAnswers[0] with "passive", while a first answer for "A2" is
			// appended to both lists.
			int index2 = selectedId.IndexOf(sender_img.ClassId);

			if (index2 >= 0)
			{
				selectedAnswers[index2] = answer;
			}
			else
			{
				selectedId.Add(sender_img.ClassId);
				selectedAnswers.Add(answer);
			}
		}

		/// <summary>
		/// Saves the current answers and note. Online, it sends one entry per id in selectedId with
		/// the matching answer, so unanswered or deselected activities are not sent. Offline, it
		/// writes to the local table and reports success unless an exception is thrown.
		/// </summary>
		private async void Save_Fac_Activities(object sender, EventArgs e)
		{
			// The overlay blocks the page while saving and is hidden after the try, whatever the
			// outcome.
			overlay.IsVisible = true;

			try
			{
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    using (HttpClient cl = new HttpClient())
                    {
                        Json_Add_Activities_Model newPostData = new Json_Add_Activities_Model();
                        newPostData.appointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                        newPostData.caregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID;
                        newPostData.jwtToken = Utils.Settings.SessionId;

                        // A blank note is left out of the request instead of being sent as
                        // whitespace.
                        if (!string.IsNullOrWhiteSpace(edit_notes.Text))
                        {
                            newPostData.dailyNotes = edit_notes.Text;
                        }

                        List<Json_Fac_ActivityList> dailyActivitiesList = new List<Json_Fac_ActivityList>();
                        for (int x = 0; x < selectedId.Count; x++)
                        {
                            Json_Fac_ActivityList newActivities = new Json_Fac_ActivityList();
                            // The save request carries the id in dailyActivitesId, while the load
                            // response fills Id.
                            newActivities.dailyActivitesId = selectedId[x];
                            newActivities.answer = selectedAnswers[x];
                            dailyActivitiesList.Add(newActivities);
                        }

                        // An empty selection sends an empty array, not null.
                        newPostData.dailyActivitiesList = dailyActivitiesList.ToArray();

                        var newPostJson = JsonConvert.SerializeObject(newPostData);
                        var response = await cl.PostAsync(Constants.baseUrl + Constants.addClient_FacActivities,
                                new StringContent(newPostJson, Encoding.UTF8, "application/json"));

                        response.EnsureSuccessStatusCode();

                        string respons = await response.Content.ReadAsStringAsync();
                        Json_Get_Activities_Response success = JsonConvert.DeserializeObject<Json_Get_Activities_Response>(respons);

                        // Code "102" shows the success message; "104" shows the save error under
                        // the message title, and any other code shows it under the error title.
                        if (success.responseCode.Equals("102"))
                        {
                            await DisplayAlert(AppResources.alert_message,
                                AppResources.alert_facilityactivities_saveSuccess,
                                AppResources.alert_ok);
                        }
                        else if (success.responseCode.Equals("104"))
                        {
                            await DisplayAlert(AppResources.alert_message,
                                AppResources.alert_facilityactivities_saveError,
                                AppResources.alert_ok);
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert_error,
                                AppResources.alert_facilityactivities_saveError,
                                AppResources.alert_ok);
                        }
                    }
                }
                else
                {
                    // Offline saving writes one row per answered activity, then puts the daily
                    // note on every stored row of the appointment, as the download does, so the
                    // note is kept even with no answer.
                    for(int x = 0; x < selectedId.Count; x++)
					{
                        Fac_DailyActivities_Shift_Table newDB = new Fac_DailyActivities_Shift_Table();
                        newDB.DailyActivityId = selectedId[x];
                        newDB.Answer = selectedAnswers[x];
                        newDB.AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                        newDB.CaregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID;
                        // Unlike the online path, the note is stored here even when it is blank or
                        // null.
                        newDB.DailyNotes = edit_notes.Text;

                        await dbOffline.Add_Fac_Shift_DA(newDB);
					}
                    foreach (Fac_DailyActivities_Shift_Table row in await dbOffline.Get_Fac_Shift_DA(Shift_Summaries.shiftDetails_List[indexValue].appointmentId))
                    {
                        row.DailyNotes = edit_notes.Text;
                        await dbOffline.Add_Fac_Shift_DA(row);
                    }

                    await DisplayAlert(AppResources.alert_message,
                        AppResources.alert_facilityactivities_saveSuccess,
                        AppResources.alert_ok);
                }
			}
			catch (Exception ex)
			{
				// Any failure while building, sending, parsing or writing shows the save error.
				await DisplayAlert(AppResources.alert_error,
					AppResources.alert_facilityactivities_saveError,
					AppResources.alert_ok);
			}

			overlay.IsVisible = false;
		}

        /// <summary>
        /// Shape of the load and save responses; the save path reads only responseCode.
        /// </summary>
        public class Json_Get_Activities_Response
        {
            public string responseCode { get; set; }
            public string responseMessage { get; set; }
            public Json_Fac_ActivityList[] dataList { get; set; }
			public string dailyNotes { get; set; }
		}

        /// <summary>
        /// Request body of the save call, serialized with Newtonsoft.Json using these property
        /// names as the JSON keys.
        /// </summary>
        public class Json_Add_Activities_Model
		{
            public string jwtToken { get; set; }
            public string caregiverUUID { get; set; }
            public string appointmentId { get; set; }
            public string dailyNotes { get; set; }
            public Json_Fac_ActivityList[] dailyActivitiesList { get; set; }
        }

        /// <summary>
        /// Used in both directions: loading fills DailyActivity, Id and answer, and saving fills
        /// dailyActivitesId and answer. The unused properties stay null and are still serialized
        /// with the default settings.
        /// </summary>
        public class Json_Fac_ActivityList
        {
            public string DailyActivity { get; set; }
            public string Id { get; set; }
            public string answer { get; set; }
            public string dailyActivitesId { get; set; }
        }

		/// <summary>
		/// Replaces the whole navigation stack with a new NavigationPage rooted at HomePage, so the
		/// back button cannot return to this page.
		/// </summary>
		private void OnClick(object sender, EventArgs e)
		{
			try
			{
				Application.Current.MainPage = new NavigationPage(new HomePage())
				{
					BarBackgroundColor = Color.FromHex("#393f4d"),
					BarTextColor = Color.White,
				};
			}
			catch (Exception ex)
			{
				// Failures are only reported to Segment analytics, with the stack trace and
				// message under the employee id; the user sees nothing.
				Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", ex.StackTrace },
					{"Exception Message ", ex.Message },
					{"Exception Class ", "Feeding_Records" }
				});
			}
		}

		/// <summary>
		/// Pushes the notification form onto this page's navigation stack.
		/// </summary>
		void OnNotificationCLick(object sender, EventArgs e)
		{
			try
			{
				// The push is not awaited, so the catch only sees exceptions thrown before the
				// returned task.
				Navigation.PushAsync(new Notification_Form());

			}
			catch (Exception ex)
			{
                Analytics.Client.Track(Utils.Settings.EmployeUUID, "Exception", new Properties() {
                { "Exception ", ex.StackTrace },
                { "Exception Message ", ex.Message },
                { "Exception Class ", "Feeding_Records" }
            });

			}
		}
	}
}
