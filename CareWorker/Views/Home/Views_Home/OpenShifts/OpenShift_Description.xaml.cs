/*
 * Shows the details of one open shift and lets the caregiver apply for it. The parameterized
 * constructor stores the appointment id, address and shift type, and hides the allergy and pet
 * sections for "facility" shifts. It then starts GetOpenShiftDetails without awaiting it. That
 * method posts a JSON request, fills the labels from the returned items and drops a map pin, using
 * stored coordinates or, failing those, geocoding the address. The apply button shows the overlay
 * and runs CallBroadcast, which posts form data and shows an alert based on the response code.
 * Exceptions inside each try block are sent to Segment analytics and swallowed, so the user sees
 * no error.
 */
using CareWorker.Data;
using CareWorker.Models.ResponseJSON;
using CareWorker.Models.RequestJSON;
using CareWorker.Utils;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Globalization;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using CareWorker.Resources;

using Newtonsoft.Json;
using System.Threading.Tasks;

using Segment;

using Xamarin.Essentials;
using Xamarin.Forms.Maps;

namespace CareWorker.Views.Home.Views_Home.OpenShifts
{
    public partial class OpenShift_Description : ContentPage
    {
        /// <summary>
        /// These three fields are set only by the parameterized constructor and are sent with both
        /// requests; with the parameterless constructor they stay empty strings.
        /// </summary>
        String aptID = "";
        string specAddress = "";
        string shiftType = "";

        /// <summary>
        /// Builds the UI only; no details are loaded and no analytics screen event is sent.
        /// </summary>
        public OpenShift_Description()
        {
            InitializeComponent();
        }

        public OpenShift_Description(string aptID, string specAddress,string shiftType)
        {
            try
            {
                // The screen event is logged before InitializeComponent, so if this call throws,
                // the page is left without its XAML content.
                Analytics.Client.Screen(Settings.EmployeUUID, "Open Shift Details Screen Called",
                      new Segment.Model.Properties() {
                          { "type", "Caregiver Android App" }
                      });

                InitializeComponent();

                this.aptID = aptID;
                this.specAddress = specAddress;
                this.shiftType = shiftType;

                Title = "Shift Details";

                // The comparison is ordinal and case-sensitive, so "Facility" keeps the sections
                // visible; a null shiftType throws here, and the catch then skips the map setup
                // and the loading.
                if (shiftType.Equals("facility"))
                {
                    allergy_layout.IsVisible = false;
                    pets_layout.IsVisible = false;
                    allergies_boxView.IsVisible = false;
                    pets_boxView.IsVisible = false;
                }

                address_map.HasScrollEnabled = false;
                // Not awaited: the constructor returns while the request runs, and
                // GetOpenShiftDetails catches its own exceptions.
                GetOpenShiftDetails();
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                      new Segment.Model.Properties() {
                          { "Exception ", ex.StackTrace },
                          { "Exception Message ", ex.Message },
                          { "Exception Class ", "OpenShift_Description" }
                      });
            }
        }

        /// <summary>
        /// The position argument is dynamic and is enumerated as a sequence of objects with
        /// Latitude and Longitude. The method contains no await, so it runs synchronously even when
        /// called without await.
        /// </summary>
        private async Task SetMapPosition(string address, string clientName, dynamic position)
        {
            try
            {
                var lat = 0.0;
                var longt = 0.0;


                // Each iteration overwrites lat and longt, so only the last location is kept; for
                // example, with two geocoding results the pin goes on the second. With no results
                // the pin lands at 0,0.
                foreach (var item in position)
                {
                    lat = item.Latitude;
                    longt = item.Longitude;
                }

                //Assigning the co-ordinates to Position  
                Position positionss = new Position(lat, longt);

                //Pin  
                //This class used to set a pin on Xamarin Forms maps.  
                Pin pins = new Pin()
                {
                    Position = positionss,
                    Type = PinType.Place,
                    Label = clientName
                };

                // The handler is empty, so tapping the pin does nothing beyond the map's default
                // behaviour.
                pins.Clicked += Pin_Clicked;
                address_map.Pins.Add(pins);


                //Moving to the specified position region with some distance. 

                address_map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lat, longt), Distance.FromMiles(0.3)));

            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                     new Segment.Model.Properties() {
                          { "Exception ", ex.StackTrace },
                          { "Exception Message ", ex.Message },
                          { "Exception Class ", "OpenShift_Description" }
                     });
            }
        }

        /// <summary>
        /// Intentionally empty handler shared by both pin-placing methods.
        /// </summary>
        private void Pin_Clicked(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Places one pin at the given coordinates and centres the map on it with a 0.3-mile
        /// radius. It has no await, so it finishes before returning.
        /// </summary>
        private async Task SetMapPositionByLatLong(string address, string clientName, double lats, double longs)
        {
            try
            {
                Pin pins = new Pin()
                {
                    Position = new Position(lats, longs),
                    Type = PinType.Place,
                    Label = clientName
                };
                pins.Clicked += Pin_Clicked;
                address_map.Pins.Add(pins);

                //Moving to the specified position region with some distance.  
                address_map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lats, longs), Distance.FromMiles(0.3)));
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                     new Segment.Model.Properties() {
                          { "Exception ", ex.StackTrace },
                          { "Exception Message ", ex.Message },
                          { "Exception Class ", "OpenShift_Description" }
                     });
            }
        }



        async Task GetOpenShiftDetails()
        {
            // The overlay is hidden again after the try/catch, so it clears on both success and
            // failure.
            overlay.IsVisible = true;
            try
            {
                // A new HttpClient is created and disposed for each details request.
                using (var cl = new HttpClient())
                {
                    var contentType = "application/json";
                  
                    // The body is a JSON object holding the appointment id, the session token and
                    // the shift type.
                    JObject content = new JObject();

                    content.Add("appointmentId", aptID);

                    content.Add("jwtToken", Settings.SessionId);

              

                    content.Add("shiftType", shiftType);




                    var response = await cl.PostAsync(Constants.baseUrl + Constants.getOpenShiftDataByAptId, new StringContent(

                        (content).ToString(), Encoding.UTF8, contentType));

                    // Throws HttpRequestException on a non-2xx status, which jumps to the catch
                    // and leaves every label at its XAML default.
                    response.EnsureSuccessStatusCode();

                    var json = await response.Content.ReadAsStringAsync();

                    OpenShiftDetailsResponse openShiftDetailsResponse = JsonConvert.DeserializeObject<OpenShiftDetailsResponse>(json);
                    
                      
                    // "102" is treated as success here and in CallBroadcast. Any other code leaves
                    // the page unfilled without telling the user, and a null responseCode throws
                    // into the catch.
                    if (openShiftDetailsResponse.responseCode.Equals("102"))
                    {
                        

                        // Every item writes to the same labels, so the last item's text is what
                        // shows, but each item adds its own pin and moves the map.
                        foreach (OpenShiftDetails openShift in openShiftDetailsResponse.list)
                        {
                      
                            // Equal strings give a single date line; otherwise a two-line range is
                            // shown. DateTime.Parse uses the current culture, and a value it
                            // cannot parse throws, skipping all later fields and the map.
                            if (openShift.fromDate.Equals(openShift.toDate))
                            {
                                dateLbl.Text = DateTime.Parse(openShift.fromDate).ToString("dddd, MMMM dd, yyyy");
                            }
                            else 
                            {
                                dateLbl.Text = DateTime.Parse(openShift.fromDate).ToString("dddd, MMMM dd, yyyy") + " \n to "
                                             + DateTime.Parse(openShift.toDate).ToString("dddd, MMMM dd, yyyy");
                            }


                            // The start and end times are only replaced when present; blank values
                            // keep whatever the XAML set.
                            if (!string.IsNullOrWhiteSpace(openShift.startTime))
                            {
                                startTime.Text = DateTime.Parse(openShift.startTime).ToString("h:mm tt");
                            }

                            if (!string.IsNullOrWhiteSpace(openShift.endTime))
                            {
                                endTime.Text = DateTime.Parse(openShift.endTime).ToString("h:mm tt");
                            }


                            // The address label uses the constructor's specAddress, not the
                            // address returned by the server.
                            addressOne.Text = specAddress;
                            addressOne.FontSize = 15;

                            if (!string.IsNullOrWhiteSpace(openShift.allergies))
                            {
                                allergiesText.Text = openShift.allergies;
                            }
                            else 
                            {
                                allergiesText.Text = AppResources.openshift_noAllergies;
                            }

                            if (!string.IsNullOrWhiteSpace(openShift.pets))
                            {
                                petsText.Text = openShift.pets;
                            }
                            else
                            {
                                petsText.Text = AppResources.openshift_noPets;
                            }
                            
                            // The raw bonus string is prefixed, so "25" becomes "$25"; no number
                            // formatting is applied.
                            if (!string.IsNullOrWhiteSpace(openShift.bonus))
                            {
                                bonusText.Text = "$" + openShift.bonus;
                            }
                            else
                            {
                                bonusText.Text = AppResources.openshift_noBonus;
                            }

                            // Stored coordinates take priority over geocoding. Both must be
                            // present; a single one falls through to the address lookup.
                            // The coordinates are parsed with the invariant culture, matching the
                            // dot-decimal values sent by the server.
                            if (!string.IsNullOrWhiteSpace(openShift.latitude) &&
                                !string.IsNullOrWhiteSpace(openShift.longitude))
                            {
                                // Not awaited, but this method has no await inside, so the pin is
                                // placed before the next item is processed. A non-numeric
                                // coordinate makes double.Parse throw into the catch.
                                SetMapPositionByLatLong(openShift.address + "," + openShift.cityAddress, openShift.clientName,
                                    double.Parse(openShift.latitude, CultureInfo.InvariantCulture), double.Parse(openShift.longitude, CultureInfo.InvariantCulture));
                            }
                            else {
                                // The lookup string is the street address and the city joined by a
                                // comma with no space; this await suspends the loop, so items are
                                // handled one after another.
                                var locations = await Geocoding.GetLocationsAsync(openShift.address + "," + openShift.cityAddress);
                                SetMapPosition(openShift.address + "," + openShift.cityAddress, openShift.clientName, locations);
                            }

                          
                        }

                    
                    }         
                }

            }
            catch (Exception e)
            {
                var message = e.Message;

                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                     new Segment.Model.Properties() {
                          { "Exception ", e.StackTrace },
                          { "Exception Message ", e.Message },
                          { "Exception Class ", "OpenShift_Description" }
                     });

            }
            // Runs after both the success path and the catch, so the loading overlay never stays
            // up after this method finishes.
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Sends the apply request as form-url-encoded data, unlike the JSON body used for the
        /// details. The caregiver UUID is read from a static field on OpenShift_Form, so that field
        /// must already hold a value when this runs.
        /// </summary>
        public async Task CallBroadcast()
        {
            try
            {
               
                using (var cl = new HttpClient())
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("appointmentId", aptID),
                        new KeyValuePair<string, string>("jwtToken", Settings.SessionId),
                        new KeyValuePair<string, string>("caregiverUUID", OpenShift_Form.strCaregiverUUID),
                        new KeyValuePair<string, string>("shiftType", shiftType)
                    });

                    // A non-2xx status throws at the next line; the catch only logs it, so the
                    // user gets no alert in that case.
                    var response = await cl.PostAsync(Constants.baseUrl + Constants.shiftBroadcast, formContent);

                    response.EnsureSuccessStatusCode();

                    var json = await response.Content.ReadAsStringAsync();

                    JsonResponseOpenShift jsonResponseOpenShift = JsonConvert.DeserializeObject<JsonResponseOpenShift>(json);

                    var strResponseCode = jsonResponseOpenShift.ResponseCode;

                    // The response is logged before branching, so both success and failure codes
                    // reach analytics.
                    Analytics.Client.Track(Settings.EmployeUUID, "Response of WS "
                                               + Constants.shiftBroadcast,
                                                new Segment.Model.Properties() {
                                                     { "User Email", Settings.Email },
                                                     { "Response Code", jsonResponseOpenShift.ResponseCode },
                                                     { "Response Message", jsonResponseOpenShift.ResponseMessage }
                                                });

                    // A null ResponseCode throws here and is only logged.
                    if (strResponseCode.Equals("102"))
                    {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_openshift_applySuccess, AppResources.alert_ok);
                        // Runs after the success alert is dismissed and returns to the previous
                        // page.
                        await Navigation.PopAsync();
                    }
                    else {
                        await DisplayAlert(AppResources.alert_message, AppResources.alert_openshift_applyFailed, AppResources.alert_ok);
                    }


                }
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                     new Segment.Model.Properties() {
                          { "Exception ", ex.StackTrace },
                          { "Exception Message ", ex.Message },
                          { "Exception Class ", "OpenShift_Description" }
                     });
            }


        }

        /// <summary>
        /// async void event handler; its try/catch logs analytics failures that would otherwise
        /// escape it.
        /// </summary>
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Apply Shift button clicked.",
                    new Segment.Model.Properties() {
                         { "User Email", Settings.Email }
                    });

                // The overlay covers the page for the whole request. Since CallBroadcast catches
                // its own exceptions, the next reset normally runs, even after the page has been
                // popped.
                overlay.IsVisible = true;
                //do call broadcast 
                await CallBroadcast();
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.Client.Track(Settings.EmployeUUID, "Exception",
                     new Segment.Model.Properties() {
                          { "Exception ", ex.StackTrace },
                          { "Exception Message ", ex.Message },
                          { "Exception Class ", "OpenShift_Description" }
                     });
            }
            
        }
    }
}
