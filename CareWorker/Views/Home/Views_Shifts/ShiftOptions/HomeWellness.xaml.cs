/*
 * Builds the caregiver's hub page for one shift: a client header and tiles that open the vitals,
 * care plan, wellness, medication, emergency, to-do and clock-out pages. Each parameterized
 * constructor reads the shift at indexValue from the static Shift_Summaries.shiftDetails_List, and
 * the tap handlers pass that same index to the pages they push. The one-argument constructor
 * builds the header for non-facility shifts. The two-argument constructor builds it for facility
 * shifts and adds a notes button. EditNotes_Clicked loads existing notes from the server or local
 * database into an editor, and FacNotes_Save_Clicked posts them or stores them locally; both show
 * an overlay while they work.
 */
using System;
using System.Net.Http;
using System.Text;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Segment.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeWellness : ContentPage
	{
		/// <summary>
		/// Position of this page's shift in Shift_Summaries.shiftDetails_List; set by both
		/// parameterized constructors and stays 0 when the parameterless one is used.
		/// </summary>
		int indexValue;
		/// <summary>
		/// Local database handle; only the two parameterized constructors assign it, and it is read
		/// when notes are loaded or saved without internet.
		/// </summary>
		DBConnection dbOffline;
		/// <summary>
		/// Stays empty unless the two-argument constructor is used; it is sent with saved notes and
		/// passed to OtherComments on clock-out for facility shifts.
		/// </summary>
		string facShiftId = "";
		
		/// <summary>
		/// Only loads the XAML and sets the back title; it builds no header, reads no shift and
		/// leaves dbOffline unassigned.
		/// </summary>
		public HomeWellness()
		{
			NavigationPage.SetBackButtonTitle(this, "Back");
			InitializeComponent();
		}

		/// <summary>
		/// Builds the page for the shift at indexValue. Any exception inside the try, such as an
		/// out-of-range index, skips the remaining steps and is only reported to Segment.
		/// </summary>
		public HomeWellness(int indexValue)
		{
			NavigationPage.SetBackButtonTitle(this, "Back");
			InitializeComponent();
			this.indexValue = indexValue;
			try
			{
				dbOffline = DBConnection.DefaultManager;
					
				// The blank check runs first so Equals is never called on a null value; only the
				// exact lowercase "no" disables the vitals tile and removes its tap recognizers.
				if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].isVitalReceive) && Shift_Summaries.shiftDetails_List[indexValue].isVitalReceive.Equals("no"))
				{
					vitals_record.Source = "vitals_disable_well.png";
					vitals_record.IsEnabled = false;
					vitals_record.GestureRecognizers.Clear();
				}

				// The client header is built here only when the shift is not a facility shift;
				// otherwise the XAML background image stays visible.
				if (!Options_Screen.isFacilityShift)
				{
					// Column 0 (2 star) holds the photo and column 1 (1 star) holds the name
					// block, so on a 300-unit-wide grid the photo column gets 200 and the name
					// column gets 100.
					clientDetails.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
					clientDetails.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
					clientDetails.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
					clockOut_label.TextColor = Color.FromHex("#393f4d");
					// The "hh:mm tt" format gives 12-hour times, so a start of 14:05 shows as
					// "02:05 PM". A start or end time that DateTime.Parse cannot read throws and
					// jumps to the outer catch.
					var startTime = $" From {DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime):hh:mm tt} To {DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime):hh:mm tt}";
					var sTime = new Label
					{
						Text = startTime,
						TextColor = Color.Black,
						FontSize = 15
					};
					var clientName = Shift_Summaries.shiftDetails_List[indexValue].careClientName;
					var cName = new Label
					{
						Text = clientName,
						FontAttributes = FontAttributes.Bold,
						FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
					};
					// Replaces the named Large size set in the initializer with a fixed 20.
					cName.FontSize = 20;

					string imgUri = "";
					// Falls back to the bundled placeholder when the shift has no image URL.
					if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
					{
						imgUri = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
					}
					else
					{
						imgUri = "sample_User.png";
					}
					ImageSource imageSource;
					// A relative name such as "sample_User.png" is not an absolute URI, so new Uri
					// throws and the catch uses the string's implicit conversion to a file image
					// source instead.
					try
					{
						imageSource = ImageSource.FromUri(new Uri(imgUri));
					}
					catch (Exception ex)
					{
						imageSource = "sample_User.png";
					}

					// A corner radius of half the 100-unit size, together with clipping, crops the
					// photo to a circle.
					var c_img = new Frame
					{
						CornerRadius = 50,
						HeightRequest = 100,
						WidthRequest = 100,
						HorizontalOptions = LayoutOptions.Center,
						Padding = 0,
						IsClippedToBounds = true,
						Content = new Image
						{
							Source = imageSource,
							HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.Center
						}
					};
					StackLayout imageStack = new StackLayout();
					StackLayout nameStack = new StackLayout()
					{
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					StackLayout clockTimeLbl = new StackLayout()
					{
						Orientation = StackOrientation.Horizontal
					};
					nameStack.Children.Add(cName);
					nameStack.Children.Add(sTime);
					nameStack.Children.Add(clockTimeLbl);

					// Grid.Children.Add takes (view, column, row): the name block goes in column 1
					// and the photo in column 0, both in row 0.
					clientDetails.Children.Add(nameStack, 1, 0);
					clientDetails.Children.Add(c_img, 0, 0);
					clientDetails.IsVisible = true;
					// The built header takes the place of the background image.
					bg_Image.IsVisible = false;
				}

				Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Wellness Home Screen", new Properties()
				{
					{"type", "Caregiver"}
				});

				// The badge with Settings.badgeCount is placed on the second toolbar item,
				// ToolbarItems[1].
				if (ToolbarItems.Count > 0)
				{
					DependencyService.Get<Interfaces.IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString(), Color.Red, Color.White);
				}
			}
			catch (Exception e)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}

		/// <summary>
		/// Facility-shift variant of the one-argument constructor. It differs in four ways: a
		/// localized "from" prefix, the vitals tile is not marked disabled, the clock-out stack is
		/// always hidden, and an add-notes button is added.
		/// </summary>
		public HomeWellness(string facShiftId, int indexValue)
		{
			InitializeComponent();
			this.facShiftId = facShiftId;
			this.indexValue = indexValue;
			try
			{
				dbOffline = DBConnection.DefaultManager;
				NavigationPage.SetBackButtonTitle(this, "Back");
				
				if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].isVitalReceive) && Shift_Summaries.shiftDetails_List[indexValue].isVitalReceive.Equals("no"))
				{
					// Unlike the one-argument constructor, IsEnabled is left unchanged; only the
					// image and the tap recognizers change.
					vitals_record.Source = "vitals_disable_well.png";
					vitals_record.GestureRecognizers.Clear();
				}
				// The clock-out stack is hidden whether or not the shift is a facility shift.
				stackClockOut.IsVisible = false;
				// The header is built only for facility shifts here, the reverse of the check in
				// the one-argument constructor.
				if (Options_Screen.isFacilityShift)
				{
					clientDetails.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
					clientDetails.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
					clientDetails.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
					
					var startTime = $"{AppResources.time_from}{DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].startTime):hh:mm tt} To {DateTime.Parse(Shift_Summaries.shiftDetails_List[indexValue].endTime):hh:mm tt}";
					var sTime = new Label
					{
						Text = startTime,
						TextColor = Color.Black,
						FontSize = 15
					};
					var clientName = Shift_Summaries.shiftDetails_List[indexValue].careClientName;
					var cName = new Label
					{
						Text = clientName,
						FontAttributes = FontAttributes.Bold,
						FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
					};
					cName.FontSize = 20;
					
					string imgUri = "";
					if (!string.IsNullOrWhiteSpace(Shift_Summaries.shiftDetails_List[indexValue].imgUrl))
					{
						imgUri = Shift_Summaries.shiftDetails_List[indexValue].imgUrl;
					}
					else
					{
						imgUri = "sample_User.png";
					}
					ImageSource imageSource;
					try
					{
						imageSource = ImageSource.FromUri(new Uri(imgUri));
					}
					catch (Exception ex)
					{
						imageSource = "sample_User.png";
					}
					var c_img = new Frame
					{
						CornerRadius = 50,
						HeightRequest = 100,
						WidthRequest = 100,
						HorizontalOptions = LayoutOptions.Center,
						Padding = 0,
						IsClippedToBounds = true,
						Content = new Image
						{
							Source = imageSource,
							HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.Center
						}
					};
					StackLayout imageStack = new StackLayout();
					StackLayout nameStack = new StackLayout()
					{
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					StackLayout clockTimeLbl = new StackLayout()
					{
						Orientation = StackOrientation.Horizontal
					};
					// The notes button opens the notes editor through EditNotes_Clicked.
					Button notes = new Button()
					{
						Text = AppResources.btn_addNotes,
						BackgroundColor = Color.FromHex("#393f4d"),
						TextColor = Color.White,
						WidthRequest = 50,
						HeightRequest = 40,
						FontSize = 15,
					};
					notes.Clicked += EditNotes_Clicked;
					nameStack.Children.Add(cName);
					nameStack.Children.Add(sTime);
					nameStack.Children.Add(clockTimeLbl);
					nameStack.Children.Add(notes);
					clientDetails.Children.Add(nameStack, 1, 0);
					clientDetails.Children.Add(c_img, 0, 0);
					clientDetails.IsVisible = true;
					bg_Image.IsVisible = false;
				}

				Segment.Analytics.Client.Screen(Settings.EmployeUUID, "Wellness Home Screen", new Properties()
				{
					{"type", "Caregiver"}
				});

				if (ToolbarItems.Count > 0)
				{
					DependencyService.Get<Interfaces.IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], Settings.badgeCount.ToString(), Color.Red, Color.White);
				}
			}
			catch (Exception e)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}

		/// <summary>
		/// Shows the editor and overlay first, then fills the editor with existing notes for the
		/// shift's appointment, from the server when online and from the local table otherwise.
		/// </summary>
		async void EditNotes_Clicked(object sender, EventArgs e)
		{
			overlay.IsVisible = true;
			fac_notes_layout.IsVisible = true;
			// Scrolls the notes panel to y = 1 with animation.
			await fac_notes_scroll.ScrollToAsync(0, 1, true);
			try
			{
				if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
				{
					using (var client = new HttpClient())
					{
						var jObject = new JObject();
						jObject.Add("appointmentID",Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
						jObject.Add("loginUUID", Settings.EmployeUUID);
						jObject.Add("jwtToken", Settings.SessionId);
						var content = new StringContent(jObject.ToString(), Encoding.UTF8, "application/json");
						var response = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.getClientNotes_Fac, content);
						var jsonData = await response.Content.ReadAsStringAsync();
						var facNotesResponse = JsonConvert.DeserializeObject<Json_Fac_Notes_Response>(jsonData);
						// "102" is treated as success. For any other code the editor keeps its
						// current text.
						if (facNotesResponse.responseCode.Equals("102"))
						{
							// Every non-blank entry overwrites the editor, so the last one wins:
							// entries "a", "", "b" leave "b".
							foreach (var i in facNotesResponse.dataList)
							{
								if (!string.IsNullOrWhiteSpace(i.notes))
								{
									fac_notes_text.Text = i.notes;
								}
							}
						}
						
					}
				}
				else
				{
					// The offline path applies the same last-non-blank rule to rows read from the
					// local notes table by appointment id.
					var dbList = await dbOffline.Get_Clients_Fac_Notes(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
					foreach (var i in dbList)
					{
						if (!string.IsNullOrWhiteSpace(i.Notes))
						{
							fac_notes_text.Text = i.Notes;
						}
					}
				}
			}
			catch (Exception ex)
			{
				
			}
			// Runs even after a failed fetch, because the empty catch discards the exception. The
			// editor then opens with whatever text it already held.
			fac_notes_text.Focus();
			overlay.IsVisible = false;
		}
		
		/// <summary>
		/// Hides the editor without clearing it, so the text is still there the next time it opens
		/// unless a fetch replaces it.
		/// </summary>
		void FacNotes_Cancel_Clicked(object sender, EventArgs e)
		{
			fac_notes_layout.IsVisible = false;
			fac_notes_text.Unfocus();
		}
		
		/// <summary>
		/// Hides the editor and shows the overlay, then saves the text online or to the local
		/// table; the overlay is hidden at the end on every path.
		/// </summary>
		async void FacNotes_Save_Clicked(object sender, EventArgs e)
		{
			fac_notes_layout.IsVisible = false;
			fac_notes_text.Unfocus();
			overlay.IsVisible = true;
			// Blank or whitespace-only text sends nothing and shows no alert; only the overlay is
			// hidden.
			if (!string.IsNullOrWhiteSpace(fac_notes_text.Text))
			{
				try
				{
					if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
					{
						using (var client = new HttpClient())
						{
							var jObject = new JObject();
							jObject.Add("appointmentID",Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
							jObject.Add("loginUUID", Settings.EmployeUUID);
							jObject.Add("jwtToken", Settings.SessionId);
							jObject.Add("notes", fac_notes_text.Text);
							// facShiftId is empty when the page came from the one-argument
							// constructor.
							jObject.Add("facilityShiftId", facShiftId);
							var content = new StringContent(jObject.ToString(), Encoding.UTF8, "application/json");
							var response = await client.PostAsync(Data.Constants.baseUrl + Data.Constants.addClientNotes_Fac, content);
							var jsonData = await response.Content.ReadAsStringAsync();
							var facNotesResponse = JsonConvert.DeserializeObject<Json_Fac_Notes_Response>(jsonData);
							// "102" shows the success alert. "104" shows the save-error text under
							// a message title, and any other code shows it under an error title.
							if (facNotesResponse.responseCode.Equals("102"))
							{
								await DisplayAlert(AppResources.alert_message, AppResources.alert_homewellness_saveSuccess, AppResources.alert_ok);
							}
							else if (facNotesResponse.responseCode.Equals("104"))
							{
								await DisplayAlert(AppResources.alert_message, AppResources.alert_homewellness_saveError, AppResources.alert_ok);
							}
							else
							{
								await DisplayAlert(AppResources.alert_error, AppResources.alert_homewellness_saveError, AppResources.alert_ok);
							}
						}
					}
					else
					{
						// Without internet the same fields, except the session token, are written
						// as a Fac_Client_Notes_Table row, and success is shown once the insert
						// finishes.
						var fNotes = new Fac_Client_Notes_Table()
						{
							AppointmentID = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
							LoginUUID = Settings.EmployeUUID,
							Notes = fac_notes_text.Text,
							FacilityShiftId = facShiftId
						};  
						await dbOffline.Add_Fac_Notes(fNotes);
						await DisplayAlert(AppResources.alert_message, AppResources.alert_homewellness_saveSuccess, AppResources.alert_ok);
					}
				}
				catch (Exception ex)
				{
					// Network, parse and database failures are reported to Segment, and the user
					// gets the save-error alert.
					Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
						{"Exception ", ex.StackTrace},
						{"Exception Message ", ex.Message},
						{"Exception Class ", "Home_Wellness"}
					});
					await DisplayAlert(AppResources.alert_error, AppResources.alert_homewellness_saveError, AppResources.alert_ok);
				}
			}
			overlay.IsVisible = false;
		}
		
		/// <summary>
		/// Chooses the OtherComments overload by the same facility flag the constructors use. Only
		/// the facility overload also receives facShiftId.
		/// </summary>
		void ClockoutClicked(object sender, EventArgs eventArgs)
		{
			try
			{
				if (Options_Screen.isFacilityShift)
				{
					// PushAsync is not awaited, so the catch sees only exceptions thrown before it
					// returns.
					Navigation.PushAsync(new OtherComments(facShiftId, indexValue));
				}
				else
				{
					Navigation.PushAsync(new OtherComments(indexValue));
				}
			}
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}

		/// <summary>
		/// Replaces the app's main page with a new NavigationPage rooted at HomePage, which
		/// discards the current navigation stack instead of popping back.
		/// </summary>
		private void OnClick(object sender, EventArgs e)
		{
			try
			{
				var navigationPage =
					new NavigationPage(new HomePage()) { BarBackgroundColor = Color.FromHex("#393f4d"), BarTextColor = Color.White };
				Application.Current.MainPage = navigationPage;
			}
			catch (Exception exception)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", exception.StackTrace},
					{"Exception Message ", exception.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}

		private void OnNotificationCLick(object sender, EventArgs e)
		{
			try
			{
				Navigation.PushAsync(new Notification_Form());
			}
			catch (Exception exception)
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", exception.StackTrace},
					{"Exception Message ", exception.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}
		
		/// <summary>
		/// Shape of the JSON returned by both notes endpoints. Newtonsoft maps the keys
		/// responseCode, responseMessage and dataList onto these properties by name.
		/// </summary>
		public class Json_Fac_Notes_Response
		{
			public string responseCode { get; set; }
			public string responseMessage { get; set; }
			public Json_Fac_Notes_Model[] dataList { get; set; }
		}

		/// <summary>
		/// One notes entry in dataList; only its notes text is read.
		/// </summary>
		public class Json_Fac_Notes_Model
		{
			public string notes { get; set; }
		}
		
		/// <summary>
		/// The click is tracked before the try, so a tracking failure is not caught here. The
		/// vitals page receives the same shift index.
		/// </summary>
		void VitalsClicked(object sender, EventArgs args)
		{
			Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on Vitals", new Properties() {
				{"User Email", Settings.Email}
			});

			try
			{
				Navigation.PushAsync(new Shift_Details.Vitals_Wellness(indexValue));
			}
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}
		
		/// <summary>
		/// Opens the care plan page for the same shift index; as with vitals, the click is tracked
		/// outside the try.
		/// </summary>
		void CarePlanClicked(object sender, EventArgs args)
		{
			Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on Care Plan", new Properties() {
				{"User Email", Settings.Email}
			});
			try
			{
				Navigation.PushAsync(new Shift_Details.PlanofCare(indexValue));
			} 
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}

		/// <summary>
		/// Opens the wellness record page for this shift. Here tracking sits inside the try, so a
		/// tracking failure also stops navigation.
		/// </summary>
		void WellnessClicked(object sender, EventArgs args)
		{
			try
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on Wellness", new Properties() {
					{"User Email", Settings.Email}
				});
				Navigation.PushAsync(new Shift_Details.WellnessRecord_Home(indexValue));
			}
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}
		
		/// <summary>
		/// Opens the medication page for this shift index, tracking the click first inside the same
		/// try.
		/// </summary>
		void MedicationClicked(object sender, EventArgs args)
		{
			try
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on Medication", new Properties() {
					{"User Email", Settings.Email}
				});
				Navigation.PushAsync(new Shift_Details.Medication_Form(indexValue));
			}
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}

		/// <summary>
		/// Opens the emergency alerts page for this shift index after tracking the click.
		/// </summary>
		void EmergencyClicked(object sender, EventArgs args)
		{
			try
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Emergency clicked", new Properties() {
					{"User Email", Settings.Email}
				});
				Navigation.PushAsync(new Shift_Details.Alerts_Home(indexValue));
			}
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}
		
		/// <summary>
		/// Opens the to-do page for this shift index after tracking the click; failures are
		/// reported to Segment like the other handlers.
		/// </summary>
		void ToDoClicked(object sender, EventArgs args)
		{
			try
			{
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "To-Do Clicked", new Properties() {
					{"User Email", Settings.Email}
				});
				Navigation.PushAsync(new Shift_Details.ToDo_Well(indexValue));
				
			}
			catch (Exception e)
			{
				e.GetBaseException();
				Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Properties() {
					{"Exception ", e.StackTrace},
					{"Exception Message ", e.Message},
					{"Exception Class ", "Home_Wellness"}
				});
			}
		}
	}
}
