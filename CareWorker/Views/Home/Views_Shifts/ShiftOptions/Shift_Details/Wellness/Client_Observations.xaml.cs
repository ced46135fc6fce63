/*
 * Loads the client observation yes/no questions for one shift, draws a bold question label with a
 * Yes/No button pair for each, and lets the user toggle the answers and post the whole list back.
 * The shift is chosen by indexValue into Shift_Summaries.shiftDetails_List, and the same entry
 * feeds both the load and the save requests. Loading fills clo_list; the button handlers change
 * answers in it by position, and the save handler serializes it as it stands. Each button's
 * background color is its selection state, so the handlers read the current color to decide
 * whether a click selects or clears an answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.Models.RequestJSON;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Client_Observations : ContentPage
    {
        /// <summary>
        /// Position of the selected shift in Shift_Summaries.shiftDetails_List; it stays 0 when the
        /// parameterless constructor is used.
        /// </summary>
        int indexValue;

        public Client_Observations()
        {
            // Only builds the XAML: no request is sent, so clo_list stays empty and
            // stack_questions keeps its XAML content.
            InitializeComponent();
        }

        public Client_Observations(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;

            // Not awaited, so the constructor returns before the response arrives and the page
            // fills in later; failures are handled inside the method.
            GetAllQuestions();
        }

       
        /// <summary>
        /// Posts the session token with the shift's caregiver and appointment ids; code "102"
        /// rebuilds the question area, while "104", any other code or any exception shows an alert
        /// and pops the page.
        /// </summary>
        private async Task GetAllQuestions()
        {
            // The overlay stays up for the whole request and is hidden at the end on every path
            // that reaches that line.
            overlay_loading.IsVisible = true;
            try
            {
                using (HttpClient cl = new HttpClient())
                {
                    JObject item = new JObject
                    {
                        { "jwtToken", Settings.SessionId },
                        { "caregiverUUID", Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID },
                        { "appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId },
                    };

                    HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + Constants.getAllCLO_Questions,
                        new StringContent(item.ToString(), System.Text.Encoding.UTF8, "application/json"));

                    // A non-success HTTP status throws here and goes to the catch, which treats it
                    // like a missing list.
                    response.EnsureSuccessStatusCode();
                    JsonResponse_GetCLOQuestions o = JsonConvert.DeserializeObject<JsonResponse_GetCLOQuestions>(await response.Content.ReadAsStringAsync());
                    if (o.responseCode.Equals("102"))
                    {
                        // Clear also removes the heading label, so it is added back first to keep
                        // it above the questions.
                        stack_questions.Children.Clear();
                        stack_questions.Children.Add(lbl_head);
                        // The button handlers and the save request use this list, so its order
                        // must match the order in which the buttons are created below.
                        clo_list = o.dataList.ToList();

                        // Counts the questions so each button pair's ClassId holds its clo_list
                        // position, e.g. the third question's buttons carry "2".
                        int i = 0;
                        foreach (var item1 in o.dataList)
                        {
                            var answerStack = new StackLayout();

                            var questionLabel = new Label
                            {
                                Text = item1.careClientObservationQuestion,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 16
                            };

                            var buttons_stackLayout = new StackLayout
                            {
                                Margin = new Thickness(20,0,20,0),
                                Orientation = StackOrientation.Horizontal
                            };

                            var btn_yes = new Button
                            {
                                Text = AppResources.btn_Yes,
                                WidthRequest = 80,
                                BackgroundColor = Color.FromHex("#def7c5"),
                                TextColor = Color.FromHex("#468705"),
                                ClassId = i + "",
                            };
                            btn_yes.Clicked += Button_Yes_Clicked;

                            var btn_no = new Button
                            {
                                Text = AppResources.btn_No,
                                WidthRequest = 80,
                                Margin = new Thickness(10, 0, 0, 0),
                                BackgroundColor = Color.FromHex("#ffe7f4"),
                                TextColor = Color.OrangeRed,
                                ClassId = i + "",
                            };
                            btn_no.Clicked += Button_No_Clicked;

                            // Prefills saved answers: exactly "yes" highlights Yes, and any other
                            // non-blank value highlights No.
                            if (!String.IsNullOrWhiteSpace(item1.careClientObservationAnswer))
                            {
                                if (item1.careClientObservationAnswer.Equals("yes"))
                                {
                                    btn_yes.BackgroundColor = Color.FromHex("#468705");
                                    btn_yes.TextColor = Color.White;
                                }
                                else
                                {
                                    btn_no.BackgroundColor = Color.OrangeRed;
                                    btn_no.TextColor = Color.White;
                                }
                            }

                            // Yes must be added before No, because the handlers find the partner
                            // button as Children[0] or Children[1] of the shared row.
                            stack_questions.Children.Add(answerStack);
                            answerStack.Children.Add(questionLabel);
                            answerStack.Children.Add(buttons_stackLayout);
                            buttons_stackLayout.Children.Add(btn_yes);
                            buttons_stackLayout.Children.Add(btn_no);

                            i++;
                        }

                        // The Save button is appended after the last question and is created only
                        // when the list loads with "102".
                        Button btn_save = new Button
                        {
                            Text = AppResources.btn_Save,
                            BackgroundColor = Color.FromHex("#393f4d"),
                            TextColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                            BorderColor = Color.FromHex("#393f4d"),
                            BorderWidth = 1,
                            HeightRequest = 40
                        };
                        // The handler is attached only here, when the questions are built, so a
                        // failed or missing load leaves no way to save.
                        btn_save.Clicked += Button_Save_Clicked;

                        stack_questions.Children.Add(btn_save);
                        
                    }
                    else if (o.responseCode.Equals("104"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_clientobservation_notFound, AppResources.alert_ok);
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert_error, AppResources.alert_clientobservation_notFound, AppResources.alert_ok);
                        await Navigation.PopAsync();
                    }
                }

            }
            catch (Exception)
            {
                // Hidden before the alert so the overlay does not cover it while the page is
                // popped.
                overlay_loading.IsVisible = false;
                await DisplayAlert(AppResources.alert_error, AppResources.alert_clientobservation_notFound, AppResources.alert_ok);
                await Navigation.PopAsync();
            }
            overlay_loading.IsVisible = false;
        }

        /// <summary>
        /// Sends the shift's appointment, client and caregiver ids with the full clo_list,
        /// including answers changed by the toggles; "102" confirms and pops the page, while "104"
        /// or any other code leaves the page open so the user can try again.
        /// </summary>
        private async void Button_Save_Clicked(object sender, EventArgs e)
        {
            overlay_loading.IsVisible = true;
            try
            {
                using (HttpClient cl = new HttpClient())
                {
                    JsonAdd_CLO_QAnswers reqData = new JsonAdd_CLO_QAnswers
                    {
                        jwtToken = Settings.SessionId,
                        appointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        careClientUUID = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                        caregiverUUID = Shift_Summaries.shiftDetails_List[indexValue].caregiverUUID,
                        careClientObservationQuestionList = clo_list.ToArray()
                    };

                  string jsonData = JsonConvert.SerializeObject(reqData);
 
                    HttpResponseMessage response = await cl.PostAsync(Constants.baseUrl + Constants.addCLO_Questions,
                        new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json"));

                    // A non-success status throws and is reported by the catch as a save error.
                    response.EnsureSuccessStatusCode();
                    Json_GeneralResponse result = JsonConvert.DeserializeObject<Json_GeneralResponse>(await response.Content.ReadAsStringAsync());
                    if (result.ResponseCode.Equals("102"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_clientobservation_saveSuccess, AppResources.alert_ok);
                        await Navigation.PopAsync();
                    }
                    else if (result.ResponseCode.Equals("104"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_clientobservation_saveError, AppResources.alert_ok);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert_error, AppResources.alert_clientobservation_saveError, AppResources.alert_ok);
                    }
                }
            }
            catch (Exception)
            {
                // Hides the overlay before showing the error; the page stays open.
                overlay_loading.IsVisible = false;
                await DisplayAlert(AppResources.alert_error, AppResources.alert_clientobservation_saveError, AppResources.alert_ok);
            }
            overlay_loading.IsVisible = false;
        }

        /// <summary>
        /// Uses the color as state: if No is already OrangeRed, it is cleared and the answer set to
        /// ""; otherwise "no" is recorded and Yes is reset so only one button looks selected.
        /// </summary>
        private void Button_No_Clicked(object sender, EventArgs e)
        {
            Button btn_No = (Button)sender;
            // The row holds Yes at index 0 and No at index 1, matching the build order.
            Button btn_Yes = (Button)((StackLayout)btn_No.Parent).Children[0];
            // ClassId holds the question's clo_list position, set when the buttons were created.
            int index = int.Parse(btn_No.ClassId);
            if (btn_No.BackgroundColor.Equals(Color.OrangeRed))
            {
                btn_No.BackgroundColor = Color.FromHex("#ffe7f4");
                btn_No.TextColor = Color.OrangeRed;
                clo_list[index].careClientObservationAnswer = "";
            }
            else
            {
                btn_No.BackgroundColor = Color.OrangeRed;
                btn_No.TextColor = Color.White;
                clo_list[index].careClientObservationAnswer = "no";
                btn_Yes.BackgroundColor = Color.FromHex("#def7c5");
                btn_Yes.TextColor = Color.FromHex("#468705");
            }
        }

        /// <summary>
        /// Mirror of the No handler: a selected Yes is cleared to "", otherwise "yes" is recorded
        /// and No is restored to its light style.
        /// </summary>
        private void Button_Yes_Clicked(object sender, EventArgs e)
        {
            Button btn_Yes = (Button)sender;
            Button btn_No = (Button)((StackLayout)btn_Yes.Parent).Children[1];
            int index = int.Parse(btn_Yes.ClassId);

            // A selected Yes has the dark green background; the color equality check is the only
            // record of that state.
            if (btn_Yes.BackgroundColor.Equals(Color.FromHex("#468705")))
            {
                btn_Yes.BackgroundColor = Color.FromHex("#def7c5");
                btn_Yes.TextColor = Color.FromHex("#468705");
                clo_list[index].careClientObservationAnswer = "";
                
            }
            else
            {
                btn_Yes.BackgroundColor = Color.FromHex("#468705");
                btn_Yes.TextColor = Color.White;
                clo_list[index].careClientObservationAnswer = "yes";
                btn_No.BackgroundColor = Color.FromHex("#ffe7f4");
                btn_No.TextColor = Color.OrangeRed;
            }
        }

        /// <summary>
        /// Shared by the load, the toggles and the save; positions match the ClassId values written
        /// when the buttons are built.
        /// </summary>
        List<Json_CLO_QModel> clo_list = new List<Json_CLO_QModel>();
    }
}
