/*
 * Shows the documents that an agency has shared with the signed-in user. On construction it posts
 * the stored email to the agency-list service. With exactly one agency it stores that agency's
 * caregiver id and loads its documents at once; otherwise it builds a tappable frame per agency
 * and waits for a choice. Loading rebuilds stack_docs with one row per document and records each
 * document URL in doc_url at that row's index. Tapping a row's icon, name or label stack reads the
 * index back from ClassId and opens the matching URL. The uuid field links the steps and must be
 * set before getAgencySpecificDocs runs.
 */
using CareWorker.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CareWorker.Models.ResponseJSON;
using CareWorker.Data;
using CareWorker.Utils;
using System.Net.Http;
using System.Text;

namespace CareWorker.Views.Home.Views_Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Agency_Docs : ContentPage
    {
        #region Global Variabales
        /// <summary>
        /// Caregiver id of the chosen agency, sent as "uuid" to the documents service; set by
        /// getAgencyList when there is a single agency, or by frame_Tapped.
        /// </summary>
        string uuid = "";

        /// <summary>
        /// One entry per agency in the multi-agency case, so that frame_Tapped can map a tapped
        /// frame's company name back to a caregiver id.
        /// </summary>
        List<AgencyContactList> listContacts = new List<AgencyContactList>();
        /// <summary>
        /// Document URLs in display order; entry i belongs to the row whose controls carry ClassId
        /// "i". Cleared at the start of each document load.
        /// </summary>
        List<string> doc_url = new List<string>();

		/// <summary>
		/// One recognizer shared by every icon, name label and label stack in the document list, so
		/// its handler has to work out the row index from whichever sender fired.
		/// </summary>
		TapGestureRecognizer grid_ChildTap = new TapGestureRecognizer();
		#endregion
		public Agency_Docs()
		{
			InitializeComponent();

			// Hooked up before any rows exist, so every row built later routes to the same
			// handler.
			grid_ChildTap.Tapped += Grid_ChildTap_Tapped;
			// Not awaited, so the constructor returns while the request runs and the UI changes
			// happen when it completes.
			getAgencyList();
        }
        void OnClick(object sender, System.EventArgs e)
        {
            try
            {
                // Replaces the whole navigation stack with a new HomePage instead of popping, so
                // back navigation cannot return here.
                Application.Current.MainPage = new NavigationPage(new HomePage())
                {
                    BarBackgroundColor = Color.FromHex("#393f4d"),
                    BarTextColor = Color.White
                };
            }
            catch (Exception ex)
            {
                // Failures are only reported to Segment analytics; the user is shown nothing.
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "Feedback"));
            }
        }
        void ClickNotifications(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The push is started without await, so this catch only sees exceptions thrown
                // before its first asynchronous step.
                Navigation.PushAsync(new Notification_Form());
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "Feedback"));
            }
        }
        public async Task getAgencyList()
        {
            try
            {
                // The spinner is hidden in every branch below; in the single-agency case
                // getAgencySpecificDocs hides it when it finishes.
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                using (var httpClient = new HttpClient())
                {
                    var content = new StringContent(new JObject { { "jwtToken", "" }, { "email", Settings.Email } }.ToString(), Encoding.UTF8, "application/json");
                    var resp = await httpClient.PostAsync(Constants.baseUrl + Constants.getCallAgencyList, content);
                    // A non-success status throws here, and the catch below hides the spinner and
                    // reports the error.
                    resp.EnsureSuccessStatusCode();


                    var agencydata = JsonConvert.DeserializeObject<JsonResponseAgencyData>(await resp.Content.ReadAsStringAsync());

                    // Any other response code only hides the spinner and builds no agency list.
                    if (agencydata.ResponseCode == "102")
                    {
                        stackContacts.IsVisible = true;
                        contact_View.IsVisible = true;
                        // With exactly one agency the picker and switch button are hidden and its
                        // documents load directly; an empty list takes the else branch and builds
                        // no frames.
                        if (agencydata.list.Length==1)
                        {
                            stackContacts.IsVisible = false;
                            contact_View.IsVisible = false;
                            btn_switch.IsVisible = false;

                            uuid = agencydata.list[0].caregiverId;
                            // Appends the name to whatever text the label already holds, whereas
                            // frame_Tapped replaces the text.
                            lbl_ag_name.Text += agencydata.list[0].companyName;
                            // Not awaited; the method hides the spinner itself when it ends.
                            getAgencySpecificDocs();

                        }
                        else
                        {
                            indicatorLayout.IsVisible = false;
                            actIndicator2.IsVisible = false;
                            foreach (var item in agencydata.list)
                            {
                                AgencyContactList agencycontact = new AgencyContactList();
                                agencycontact.companyName = item.companyName;
                                agencycontact.caregiverId = item.caregiverId;
                                listContacts.Add(agencycontact);
                                // ClassId holds the company name, which is the only link
                                // frame_Tapped has back to the matching listContacts entry.
                                var contactframe = new Frame()
                                {
                                    BorderColor = Color.FromHex("#393f4d"),
                                    Padding = 10,
                                    HasShadow = false,
                                    Margin = 10,
                                    ClassId = item.companyName
                                };
                                var subcontactframe = new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical
                                };

                                
                                var compname_label = new Label
                                {
                                    Text = item.companyName,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    TextColor = Color.Black,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 20,
                                    Margin = new Thickness(6, 1, 0, 0),
                                };
                                subcontactframe.Children.Add(compname_label);

                                contactframe.Content = subcontactframe;

                                stackContacts.Children.Add(contactframe);
                                // Each agency frame gets its own recognizer, unlike the document
                                // rows, which share one.
                                var frameTap = new TapGestureRecognizer();
                                frameTap.Tapped += frame_Tapped;
                                contactframe.GestureRecognizers.Add(frameTap);
                            }
                        }
                    }
                    else
                    {
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception in Call Agency List WS", new Segment.Model.Properties()
                    .Add("User Email", Settings.Email)
                    .Add("Exception", ex.StackTrace)
                    .Add("Exception Message", ex.Message));
            }
        }
        void frame_Tapped(Object sender, EventArgs e)
        {
            try
            {

                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Click on agency list for feedback", new Segment.Model.Properties()
                    .Add("User Email", Settings.Email));
                // Hides the picker before the documents for the chosen agency load.
                actIndicator2.IsVisible = false;
                indicatorLayout.IsVisible = false;
                stackContacts.IsVisible = false;
                contact_View.IsVisible = false;


                var compname = ((Frame)sender).ClassId;
                // The loop has no break, so if two agencies share a name, the last matching entry
                // sets uuid.
                foreach (var item in listContacts)
                {
                    if (item.companyName.Equals(compname))
                    {
                        uuid = item.caregiverId;
                        lbl_ag_name.Text = AppResources.agencydocs_agency + compname;
                    }
                }
                // Runs even if no entry matched, in which case uuid keeps its previous value.
                getAgencySpecificDocs();
            }
            catch (Exception ex)
            {
                Segment.Analytics.Client.Track(Settings.EmployeUUID, "Exception", new Segment.Model.Properties()
                    .Add("Exception ", ex.StackTrace)
                    .Add("Exception Message ", ex.Message)
                    .Add("Exception Class ", "CallAgency"));
            }
        }
        void Grid_ChildTap_Tapped(object sender, EventArgs e)
        {
            try
            {
                var value = "";
                try
                {
                    // Casts are tried in the order Image, Label, StackLayout. A failed cast
                    // throws, the exception is logged and the next type is tried. If none
                    // succeeds, value is not a usable index and the outer catch logs the error.
                    value = ((Image)sender).ClassId;
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                    try
                    {
                        value = ((Label)sender).ClassId;
                    }
                    catch (Exception ex1)
                    {
                        System.Console.WriteLine(ex1);

                        try
                        {
                            value = ((StackLayout)sender).ClassId;
                        }
                        catch (Exception ex2)
                        {
                            System.Console.WriteLine(ex2);
                        }
                    }
                }
                // Example: tapping the name label in the third row gives ClassId "2", so
                // doc_url[2] is opened by the device. An out-of-range index or a malformed URL
                // throws into the outer catch.
                Device.OpenUri(new Uri(doc_url[Convert.ToInt32(value)]));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        public async Task getAgencySpecificDocs()
        {

            try
            {
                indicatorLayout.IsVisible = true;
                actIndicator2.IsVisible = true;
                // Removes the old rows but adds the stack_top_agency header back, so it stays
                // first after every reload.
                stack_docs.Children.Clear();
                stack_docs.Children.Add(stack_top_agency);
                // Cleared together with the rows, so indices start at 0 again and line up with the
                // new ClassIds.
                doc_url.Clear();
                // The body carries the stored session id as jwtToken, plus the caregiver id chosen
                // earlier.
                JObject response = new JObject { { "jwtToken", Settings.SessionId }, { "uuid", uuid } };

                using (var httpClient = new HttpClient())
                {
                    var content = new StringContent(response.ToString(), Encoding.UTF8, "application/json");
                    var resp = await httpClient.PostAsync(Constants.baseUrl + Constants.getAgencySpecificDocs, content);
                    // A non-success status, or any exception further on, is swallowed by the empty
                    // catch. The spinner is still hidden, because that code sits after the try.
                    resp.EnsureSuccessStatusCode();

                    var AgencyPostDocumentResponse = JsonConvert.DeserializeObject<JsonResponse_GetAgencyDocs>(await resp.Content.ReadAsStringAsync());

                    if (AgencyPostDocumentResponse.responseCode.Equals("102"))
                    {
                        // Row index shared by doc_url and by the ClassId of every control in the
                        // row.
                        var pos = 0;
                        foreach (Json_AgencyDocs item in AgencyPostDocumentResponse.dataList)
                        {
                            // Each row is a grid with a fixed 60-unit icon column and a star
                            // column that takes the remaining width for the text.
                            var btn = new Grid()
                            {
                                Margin = new Thickness(20, 10, 20, 10),
                                ClassId = pos + ""
                            };
                            btn.ColumnDefinitions.Add(new ColumnDefinition
                            {
                                Width = new GridLength(60)
                            });
                            btn.ColumnDefinitions.Add(new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            });

                            var image = new Image
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HeightRequest = 40,
                                WidthRequest = 40,
                                ClassId = pos + ""
                            };

                            // The extension is the text after the last dot. For example,
                            // "file.PDF" gives "PDF", which shows the PDF icon, and "photo.jpg"
                            // loads the image itself from its URL. "a.pdf?x=1" gives "pdf?x=1",
                            // which falls through to the generic icon.
                            string[] url = item.imageUrl.Split('.');
                            String extension = url[url.Length - 1];
                            if (extension.ToLower().Equals("pdf"))
                            {
                                image.Source = "doc_pdf.png";
                            }
                            else if (extension.ToLower().Equals("png") || extension.ToLower().Equals("jpeg") || extension.ToLower().Equals("jpg"))
                            {
                                image.Source = ImageSource.FromUri(new Uri(item.imageUrl));
                            }
                            else
                            {
                                image.Source = "doc_other.png";
                            }

                            // Only the icon, the name label and the label stack get the shared
                            // recognizer; the grid has none, so taps on empty grid space do
                            // nothing.
                            image.GestureRecognizers.Add(grid_ChildTap);

                            var pname_label = new Label
                            {
                                FontSize = 18,
                                FontAttributes = FontAttributes.Bold,
                                Text = item.documentsName,
                                TextColor = Color.Black,
                                ClassId = pos + ""
                            };

                            var layoutLabel = new StackLayout()
                            {
                                ClassId = pos + ""
                            };
                            layoutLabel.Children.Add(pname_label);
                            layoutLabel.GestureRecognizers.Add(grid_ChildTap);

                            // Date lines appear only when validForm is not blank. DateTime.Parse
                            // uses the current culture, and a parse failure is swallowed by the
                            // empty catch.
                            if (!String.IsNullOrWhiteSpace(item.validForm))
                            {
                                try
                                {
                                    var label2 = new Label
                                    {
                                        FontSize = 16,
                                        FontAttributes = FontAttributes.Bold,
                                        Text = AppResources.agencydocs_validFrom + DateTime.Parse(item.validForm).ToString("MMM dd, yyyy"),
                                        TextColor = Color.Gray,
                                        ClassId = pos + ""
                                    };
                                    // Added before the valid-till line is appended. A failure
                                    // parsing validForm adds no date label, while a failure
                                    // parsing validTill keeps the valid-from text alone.
                                    layoutLabel.Children.Add(label2);
                                    if (!String.IsNullOrWhiteSpace(item.validForm))
                                    {
                                        label2.Text += "\n" + AppResources.agencydocs_validTill + DateTime.Parse(item.validTill).ToString("MMM dd, yyyy");
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }

                            pname_label.GestureRecognizers.Add(grid_ChildTap);
                            btn.RowDefinitions.Add(new RowDefinition
                            {
                                Height = new GridLength(1, GridUnitType.Auto)
                            });
                            btn.Children.Add(image, 0, 0);
                            btn.Children.Add(layoutLabel, 1, 0);
                            // Appended just before pos is incremented, so this URL sits at the
                            // same index as the ClassId given to this row.
                            doc_url.Add(item.imageUrl);
                            pos++;
                            stack_docs.Children.Add(btn);
                            // A thin separator follows every row.
                            stack_docs.Children.Add(new BoxView
                            {
                                Color = Color.FromHex("#007dbf"),
                                HeightRequest = 0.5
                            });
                        }
                    }
                    else
                    {
                        // Any response code other than "102" shows a no-documents message; a "102"
                        // with an empty dataList leaves only the header.
                        var pname_label = new Label
                        {
                            FontSize = 20,
                            FontAttributes = FontAttributes.Bold,
                            Text = AppResources.agencydocs_nodocs,
                            TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        stack_docs.Children.Add(pname_label);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after a normal load and after a swallowed failure alike.
            indicatorLayout.IsVisible = false;
            actIndicator2.IsVisible = false;
        }
        /// <summary>
        /// Shows the agency picker again using the frames built by the first load; nothing is
        /// fetched again.
        /// </summary>
        void Handle_Clicked(object sender, EventArgs e)
        {
            stackContacts.IsVisible = true;
            contact_View.IsVisible = true;
        }
    }
}
