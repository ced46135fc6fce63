/*
 * Loads and saves the fourteen body-area ratings for the shift that indexValue selects in
 * Shift_Summaries.shiftDetails_List. CallServicegetPain reads the ratings from the web service
 * when there is Internet access, and from the local dbOffline store when there is not. It then
 * highlights one of five icons per body area by assigning that icon an image. CallServiceSaveData
 * sends the values held in the page's str* fields to the service, or stores them as a Pain_Table
 * row when offline, and leaves the page after a successful save. Both methods share the busy
 * indicator and report exceptions to Segment analytics as "Exception" events under the employee's
 * UUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CareWorker.Data;
using CareWorker.LocalDB.Tables;
using CareWorker.Models.ResponseJSON;
using CareWorker.Resources;
using CareWorker.Utils;
using Newtonsoft.Json;
using Segment;
using Segment.Model;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness.Normal_Activity;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions.Shift_Details.Wellness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pain : ContentPage
    {
        /// <summary>
        /// Fills the icon grid from stored ratings. Online, it posts the appointment id and session
        /// token and maps each body-area string in the reply to an icon. Offline, it maps the first
        /// locally stored row the same way. It returns nothing and shows no message: a non-"102"
        /// reply, an empty reply or an exception all leave the icons as they were before the call.
        /// </summary>
        public async Task CallServicegetPain()
        {
            // Wraps the whole online path, so network failures, non-success HTTP status, JSON
            // errors and null fields in the reply all end in the catch at the bottom. The offline
            // path has its own inner catch, so its errors never reach this outer one.
            try
            {
                // Only NetworkAccess.Internet takes the web-service path. Every other
                // Xamarin.Essentials state, such as ConstrainedInternet, Local, None or Unknown,
                // falls through to the offline store.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {
                    // Shows the busy indicator before the request. It is hidden again once the
                    // request finishes, whether it succeeds or fails.
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;

                    // A new HttpClient is created for this single request and disposed when the
                    // using block ends, including when an exception leaves it early.
                    using (var cl = new HttpClient())
                    {
                        // The request body is form-url-encoded with two fields. The appointmentId
                        // comes from the shift at indexValue, and jwtToken is the current
                        // Settings.SessionId sent as a form value rather than a header. An
                        // indexValue outside the list throws here and is caught by the outer
                        // catch.
                        var contentData = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                            new KeyValuePair<string, string>("jwtToken", CareWorker.Utils.Settings.SessionId)
                        });
                        // The endpoint is the concatenation of Constants.baseUrl and
                        // Constants.getPainWS, with nothing added between them.
                        var result = await cl.PostAsync(Constants.baseUrl + Constants.getPainWS, contentData);
                        // Any non-2xx status throws HttpRequestException before the body is read.
                        // The outer catch then hides the indicator, and the icons stay unchanged.
                        result.EnsureSuccessStatusCode();
                        string response = await result.Content.ReadAsStringAsync();
                        // The envelope type is JsonResponsegetPain, declared at the end of this
                        // class. Its dataList elements are JsonResponseGetPain, a different type
                        // whose name differs only in the case of one letter.
                        var deserializedContent = JsonConvert.DeserializeObject<JsonResponsegetPain>(response);


                        // If the reply has no ResponseCode, this is null and the Equals call below
                        // throws, which ends in the outer catch.
                        string responseCode = deserializedContent.ResponseCode;

                        // The indicator is hidden before the response code is checked, so it is
                        // off whether or not the icons get updated.
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;


                        // "102" is the only code treated as success here. Any other code leaves
                        // the icons untouched and shows the user nothing.
                        if (responseCode.Equals("102"))
                        {
                            // Each item in dataList applies its ratings in turn. An empty array
                            // changes nothing, and a null dataList makes the foreach throw into
                            // the outer catch. Icons are only ever assigned, never cleared, so
                            // when several items arrive, each can light a different icon in the
                            // same row.
                            foreach (JsonResponseGetPain item in deserializedContent.dataList)
                            {

                                // Each body area owns one numbered row of five icons (smile, good,
                                // meh, bad, awful), and row 1 is shoulderR. The matching uses
                                // ordinal, case-sensitive Equals on the five words "Rad", "Good",
                                // "Meh", "Bad" and "Awful". For example, shoulderR "Meh" sets
                                // icon_meh_mood1.Source to "meh.png" and leaves the other four
                                // row-1 icons as they were. A value outside the five words changes
                                // nothing in the row. A null value throws, so none of the later
                                // rows are updated.
                                if (item.shoulderR.Equals("Rad"))
                                {
                                    icon_smile_mood1.Source = "smile.png";
                                }
                                else if (item.shoulderR.Equals("Good"))
                                {
                                    icon_good_mood1.Source = "good.png";
                                }
                                else if (item.shoulderR.Equals("Meh"))
                                {
                                    icon_meh_mood1.Source = "meh.png";
                                }
                                else if (item.shoulderR.Equals("Bad"))
                                {
                                    icon_bad_mood1.Source = "Bad.png";
                                }
                                else if (item.shoulderR.Equals("Awful"))
                                {
                                    icon_awful_mood1.Source = "awful.png";
                                }

                                // Row 2 (suffix mood2) shows shoulderL, using the same five-word
                                // mapping as row 1.
                                if (item.shoulderL.Equals("Rad"))
                                {
                                    icon_smile_mood2.Source = "smile.png";
                                }
                                else if (item.shoulderL.Equals("Good"))
                                {
                                    icon_good_mood2.Source = "good.png";
                                }
                                else if (item.shoulderL.Equals("Meh"))
                                {
                                    icon_meh_mood2.Source = "meh.png";
                                }
                                else if (item.shoulderL.Equals("Bad"))
                                {
                                    icon_bad_mood2.Source = "Bad.png";
                                }
                                else if (item.shoulderL.Equals("Awful"))
                                {
                                    icon_awful_mood2.Source = "awful.png";
                                }

                                // Row 3 (suffix mood3) shows elbowR.
                                if (item.elbowR.Equals("Rad"))
                                {
                                    icon_smile_mood3.Source = "smile.png";
                                }
                                else if (item.elbowR.Equals("Good"))
                                {
                                    icon_good_mood3.Source = "good.png";
                                }
                                else if (item.elbowR.Equals("Meh"))
                                {
                                    icon_meh_mood3.Source = "meh.png";
                                }
                                else if (item.elbowR.Equals("Bad"))
                                {
                                    icon_bad_mood3.Source = "Bad.png";
                                }
                                else if (item.elbowR.Equals("Awful"))
                                {
                                    icon_awful_mood3.Source = "awful.png";
                                }

                                // Row 4 (suffix mood4) shows elbowL.
                                if (item.elbowL.Equals("Rad"))
                                {
                                    icon_smile_mood4.Source = "smile.png";
                                }
                                else if (item.elbowL.Equals("Good"))
                                {
                                    icon_good_mood4.Source = "good.png";
                                }
                                else if (item.elbowL.Equals("Meh"))
                                {
                                    icon_meh_mood4.Source = "meh.png";
                                }
                                else if (item.elbowL.Equals("Bad"))
                                {
                                    icon_bad_mood4.Source = "Bad.png";
                                }
                                else if (item.elbowL.Equals("Awful"))
                                {
                                    icon_awful_mood4.Source = "awful.png";
                                }

                                // Row 5 (suffix mood5) shows chest, the only single body area
                                // between the paired left and right areas.
                                if (item.chest.Equals("Rad"))
                                {
                                    icon_smile_mood5.Source = "smile.png";
                                }
                                else if (item.chest.Equals("Good"))
                                {
                                    icon_good_mood5.Source = "good.png";
                                }
                                else if (item.chest.Equals("Meh"))
                                {
                                    icon_meh_mood5.Source = "meh.png";
                                }
                                else if (item.chest.Equals("Bad"))
                                {
                                    icon_bad_mood5.Source = "Bad.png";
                                }
                                else if (item.chest.Equals("Awful"))
                                {
                                    icon_awful_mood5.Source = "awful.png";
                                }

                                // Row 6 (suffix mood6) shows handR.
                                if (item.handR.Equals("Rad"))
                                {
                                    icon_smile_mood6.Source = "smile.png";
                                }
                                else if (item.handR.Equals("Good"))
                                {
                                    icon_good_mood6.Source = "good.png";
                                }
                                else if (item.handR.Equals("Meh"))
                                {
                                    icon_meh_mood6.Source = "meh.png";
                                }
                                else if (item.handR.Equals("Bad"))
                                {
                                    icon_bad_mood6.Source = "Bad.png";
                                }
                                else if (item.handR.Equals("Awful"))
                                {
                                    icon_awful_mood6.Source = "awful.png";
                                }

                                // Row 7 (suffix mood7) shows handL.
                                if (item.handL.Equals("Rad"))
                                {
                                    icon_smile_mood7.Source = "smile.png";
                                }
                                else if (item.handL.Equals("Good"))
                                {
                                    icon_good_mood7.Source = "good.png";
                                }
                                else if (item.handL.Equals("Meh"))
                                {
                                    icon_meh_mood7.Source = "meh.png";
                                }
                                else if (item.handL.Equals("Bad"))
                                {
                                    icon_bad_mood7.Source = "Bad.png";
                                }
                                else if (item.handL.Equals("Awful"))
                                {
                                    icon_awful_mood7.Source = "awful.png";
                                }

                                // Row 8 (suffix mood8) shows kneeR.
                                if (item.kneeR.Equals("Rad"))
                                {
                                    icon_smile_mood8.Source = "smile.png";
                                }
                                else if (item.kneeR.Equals("Good"))
                                {
                                    icon_good_mood8.Source = "good.png";
                                }
                                else if (item.kneeR.Equals("Meh"))
                                {
                                    icon_meh_mood8.Source = "meh.png";
                                }
                                else if (item.kneeR.Equals("Bad"))
                                {
                                    icon_bad_mood8.Source = "Bad.png";
                                }
                                else if (item.kneeR.Equals("Awful"))
                                {
                                    icon_awful_mood8.Source = "awful.png";
                                }

                                // Row 9 (suffix mood9) shows kneeL.
                                if (item.kneeL.Equals("Rad"))
                                {
                                    icon_smile_mood9.Source = "smile.png";
                                }
                                else if (item.kneeL.Equals("Good"))
                                {
                                    icon_good_mood9.Source = "good.png";
                                }
                                else if (item.kneeL.Equals("Meh"))
                                {
                                    icon_meh_mood9.Source = "meh.png";
                                }
                                else if (item.kneeL.Equals("Bad"))
                                {
                                    icon_bad_mood9.Source = "Bad.png";
                                }
                                else if (item.kneeL.Equals("Awful"))
                                {
                                    icon_awful_mood9.Source = "awful.png";
                                }

                                // Row 10 (suffix mood10) shows footR.
                                if (item.footR.Equals("Rad"))
                                {
                                    icon_smile_mood10.Source = "smile.png";
                                }
                                else if (item.footR.Equals("Good"))
                                {
                                    icon_good_mood10.Source = "good.png";
                                }
                                else if (item.footR.Equals("Meh"))
                                {
                                    icon_meh_mood10.Source = "meh.png";
                                }
                                else if (item.footR.Equals("Bad"))
                                {
                                    icon_bad_mood10.Source = "Bad.png";
                                }
                                else if (item.footR.Equals("Awful"))
                                {
                                    icon_awful_mood10.Source = "awful.png";
                                }

                                // Row 11 (suffix mood11) shows footL.
                                if (item.footL.Equals("Rad"))
                                {
                                    icon_smile_mood11.Source = "smile.png";
                                }
                                else if (item.footL.Equals("Good"))
                                {
                                    icon_good_mood11.Source = "good.png";
                                }
                                else if (item.footL.Equals("Meh"))
                                {
                                    icon_meh_mood11.Source = "meh.png";
                                }
                                else if (item.footL.Equals("Bad"))
                                {
                                    icon_bad_mood11.Source = "Bad.png";
                                }
                                else if (item.footL.Equals("Awful"))
                                {
                                    icon_awful_mood11.Source = "awful.png";
                                }

                                // Row 12 (suffix mood12) shows back, the second single body area.
                                if (item.back.Equals("Rad"))
                                {
                                    icon_smile_mood12.Source = "smile.png";
                                }
                                else if (item.back.Equals("Good"))
                                {
                                    icon_good_mood12.Source = "good.png";
                                }
                                else if (item.back.Equals("Meh"))
                                {
                                    icon_meh_mood12.Source = "meh.png";
                                }
                                else if (item.back.Equals("Bad"))
                                {
                                    icon_bad_mood12.Source = "Bad.png";
                                }
                                else if (item.back.Equals("Awful"))
                                {
                                    icon_awful_mood12.Source = "awful.png";
                                }

                                // Row 13 (suffix mood13) shows hipR.
                                if (item.hipR.Equals("Rad"))
                                {
                                    icon_smile_mood13.Source = "smile.png";
                                }
                                else if (item.hipR.Equals("Good"))
                                {
                                    icon_good_mood13.Source = "good.png";
                                }
                                else if (item.hipR.Equals("Meh"))
                                {
                                    icon_meh_mood13.Source = "meh.png";
                                }
                                else if (item.hipR.Equals("Bad"))
                                {
                                    icon_bad_mood13.Source = "Bad.png";
                                }
                                else if (item.hipR.Equals("Awful"))
                                {
                                    icon_awful_mood13.Source = "awful.png";
                                }

                                // Row 14 (suffix mood14) shows hipL, the last row, which completes
                                // the fourteen areas.
                                if (item.hipL.Equals("Rad"))
                                {
                                    icon_smile_mood14.Source = "smile.png";
                                }
                                else if (item.hipL.Equals("Good"))
                                {
                                    icon_good_mood14.Source = "good.png";
                                }
                                else if (item.hipL.Equals("Meh"))
                                {
                                    icon_meh_mood14.Source = "meh.png";
                                }
                                else if (item.hipL.Equals("Bad"))
                                {
                                    icon_bad_mood14.Source = "Bad.png";
                                }
                                else if (item.hipL.Equals("Awful"))
                                {
                                    icon_awful_mood14.Source = "awful.png";
                                }
                            }
                        }

                    }
                }
                else
                {
                    // The offline read has its own try, so an empty or failed local lookup is
                    // reported to analytics here and does not run the outer catch.
                    try
                    {
                        /////////////////// Get From Offline DB //////////////////////
                        indicatorLayout.IsVisible = false;
                        // This branch never shows the indicator, but it is switched off before the
                        // local read all the same, so the page is not left showing it while
                        // offline.
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;
                        // Local rows are looked up by the same appointmentId as the online
                        // request. ToList materializes them so that the first row can be indexed.
                        var dataListTest = (await dbOffline.GetPain(Shift_Summaries.shiftDetails_List[indexValue].appointmentId)).ToList();
                        var dataListCount = dataListTest.Count;

                        {

                            // Only the first stored row is used, and any further rows are ignored.
                            // An empty result throws ArgumentOutOfRangeException at this index,
                            // which ends in the inner catch with no icon changed. The stored
                            // properties use PascalCase names, but they are matched against the
                            // same five words and fill the same rows as the online path.
                            if (dataListTest[0].ShoulderR.Equals("Rad"))
                            {
                                icon_smile_mood1.Source = "smile.png";
                            }
                            else if (dataListTest[0].ShoulderR.Equals("Good"))
                            {
                                icon_good_mood1.Source = "good.png";
                            }
                            else if (dataListTest[0].ShoulderR.Equals("Meh"))
                            {
                                icon_meh_mood1.Source = "meh.png";
                            }
                            else if (dataListTest[0].ShoulderR.Equals("Bad"))
                            {
                                icon_bad_mood1.Source = "Bad.png";
                            }
                            else if (dataListTest[0].ShoulderR.Equals("Awful"))
                            {
                                icon_awful_mood1.Source = "awful.png";
                            }

                            // Row 2 shows the stored ShoulderL value.
                            if (dataListTest[0].ShoulderL.Equals("Rad"))
                            {
                                icon_smile_mood2.Source = "smile.png";
                            }
                            else if (dataListTest[0].ShoulderL.Equals("Good"))
                            {
                                icon_good_mood2.Source = "good.png";
                            }
                            else if (dataListTest[0].ShoulderL.Equals("Meh"))
                            {
                                icon_meh_mood2.Source = "meh.png";
                            }
                            else if (dataListTest[0].ShoulderL.Equals("Bad"))
                            {
                                icon_bad_mood2.Source = "Bad.png";
                            }
                            else if (dataListTest[0].ShoulderL.Equals("Awful"))
                            {
                                icon_awful_mood2.Source = "awful.png";
                            }

                            // Row 3 shows the stored ElbowR value.
                            if (dataListTest[0].ElbowR.Equals("Rad"))
                            {
                                icon_smile_mood3.Source = "smile.png";
                            }
                            else if (dataListTest[0].ElbowR.Equals("Good"))
                            {
                                icon_good_mood3.Source = "good.png";
                            }
                            else if (dataListTest[0].ElbowR.Equals("Meh"))
                            {
                                icon_meh_mood3.Source = "meh.png";
                            }
                            else if (dataListTest[0].ElbowR.Equals("Bad"))
                            {
                                icon_bad_mood3.Source = "Bad.png";
                            }
                            else if (dataListTest[0].ElbowR.Equals("Awful"))
                            {
                                icon_awful_mood3.Source = "awful.png";
                            }

                            // Row 4 shows the stored ElbowL value.
                            if (dataListTest[0].ElbowL.Equals("Rad"))
                            {
                                icon_smile_mood4.Source = "smile.png";
                            }
                            else if (dataListTest[0].ElbowL.Equals("Good"))
                            {
                                icon_good_mood4.Source = "good.png";
                            }
                            else if (dataListTest[0].ElbowL.Equals("Meh"))
                            {
                                icon_meh_mood4.Source = "meh.png";
                            }
                            else if (dataListTest[0].ElbowL.Equals("Bad"))
                            {
                                icon_bad_mood4.Source = "Bad.png";
                            }
                            else if (dataListTest[0].ElbowL.Equals("Awful"))
                            {
                                icon_awful_mood4.Source = "awful.png";
                            }

                            // Row 5 shows the stored Chest value.
                            if (dataListTest[0].Chest.Equals("Rad"))
                            {
                                icon_smile_mood5.Source = "smile.png";
                            }
                            else if (dataListTest[0].Chest.Equals("Good"))
                            {
                                icon_good_mood5.Source = "good.png";
                            }
                            else if (dataListTest[0].Chest.Equals("Meh"))
                            {
                                icon_meh_mood5.Source = "meh.png";
                            }
                            else if (dataListTest[0].Chest.Equals("Bad"))
                            {
                                icon_bad_mood5.Source = "Bad.png";
                            }
                            else if (dataListTest[0].Chest.Equals("Awful"))
                            {
                                icon_awful_mood5.Source = "awful.png";
                            }

                            // Row 6 shows the stored HandR value.
                            if (dataListTest[0].HandR.Equals("Rad"))
                            {
                                icon_smile_mood6.Source = "smile.png";
                            }
                            else if (dataListTest[0].HandR.Equals("Good"))
                            {
                                icon_good_mood6.Source = "good.png";
                            }
                            else if (dataListTest[0].HandR.Equals("Meh"))
                            {
                                icon_meh_mood6.Source = "meh.png";
                            }
                            else if (dataListTest[0].HandR.Equals("Bad"))
                            {
                                icon_bad_mood6.Source = "Bad.png";
                            }
                            else if (dataListTest[0].HandR.Equals("Awful"))
                            {
                                icon_awful_mood6.Source = "awful.png";
                            }

                            // Row 7 shows the stored HandL value.
                            if (dataListTest[0].HandL.Equals("Rad"))
                            {
                                icon_smile_mood7.Source = "smile.png";
                            }
                            else if (dataListTest[0].HandL.Equals("Good"))
                            {
                                icon_good_mood7.Source = "good.png";
                            }
                            else if (dataListTest[0].HandL.Equals("Meh"))
                            {
                                icon_meh_mood7.Source = "meh.png";
                            }
                            else if (dataListTest[0].HandL.Equals("Bad"))
                            {
                                icon_bad_mood7.Source = "Bad.png";
                            }
                            else if (dataListTest[0].HandL.Equals("Awful"))
                            {
                                icon_awful_mood7.Source = "awful.png";
                            }

                            // Row 8 shows the stored KneeR value.
                            if (dataListTest[0].KneeR.Equals("Rad"))
                            {
                                icon_smile_mood8.Source = "smile.png";
                            }
                            else if (dataListTest[0].KneeR.Equals("Good"))
                            {
                                icon_good_mood8.Source = "good.png";
                            }
                            else if (dataListTest[0].KneeR.Equals("Meh"))
                            {
                                icon_meh_mood8.Source = "meh.png";
                            }
                            else if (dataListTest[0].KneeR.Equals("Bad"))
                            {
                                icon_bad_mood8.Source = "Bad.png";
                            }
                            else if (dataListTest[0].KneeR.Equals("Awful"))
                            {
                                icon_awful_mood8.Source = "awful.png";
                            }

                            // Row 9 shows the stored KneeL value.
                            if (dataListTest[0].KneeL.Equals("Rad"))
                            {
                                icon_smile_mood9.Source = "smile.png";
                            }
                            else if (dataListTest[0].KneeL.Equals("Good"))
                            {
                                icon_good_mood9.Source = "good.png";
                            }
                            else if (dataListTest[0].KneeL.Equals("Meh"))
                            {
                                icon_meh_mood9.Source = "meh.png";
                            }
                            else if (dataListTest[0].KneeL.Equals("Bad"))
                            {
                                icon_bad_mood9.Source = "Bad.png";
                            }
                            else if (dataListTest[0].KneeL.Equals("Awful"))
                            {
                                icon_awful_mood9.Source = "awful.png";
                            }

                            // Row 10 shows the stored FootR value.
                            if (dataListTest[0].FootR.Equals("Rad"))
                            {
                                icon_smile_mood10.Source = "smile.png";
                            }
                            else if (dataListTest[0].FootR.Equals("Good"))
                            {
                                icon_good_mood10.Source = "good.png";
                            }
                            else if (dataListTest[0].FootR.Equals("Meh"))
                            {
                                icon_meh_mood10.Source = "meh.png";
                            }
                            else if (dataListTest[0].FootR.Equals("Bad"))
                            {
                                icon_bad_mood10.Source = "Bad.png";
                            }
                            else if (dataListTest[0].FootR.Equals("Awful"))
                            {
                                icon_awful_mood10.Source = "awful.png";
                            }

                            // Row 11 shows the stored FootL value.
                            if (dataListTest[0].FootL.Equals("Rad"))
                            {
                                icon_smile_mood11.Source = "smile.png";
                            }
                            else if (dataListTest[0].FootL.Equals("Good"))
                            {
                                icon_good_mood11.Source = "good.png";
                            }
                            else if (dataListTest[0].FootL.Equals("Meh"))
                            {
                                icon_meh_mood11.Source = "meh.png";
                            }
                            else if (dataListTest[0].FootL.Equals("Bad"))
                            {
                                icon_bad_mood11.Source = "Bad.png";
                            }
                            else if (dataListTest[0].FootL.Equals("Awful"))
                            {
                                icon_awful_mood11.Source = "awful.png";
                            }

                            // Row 12 shows the stored Back value.
                            if (dataListTest[0].Back.Equals("Rad"))
                            {
                                icon_smile_mood12.Source = "smile.png";
                            }
                            else if (dataListTest[0].Back.Equals("Good"))
                            {
                                icon_good_mood12.Source = "good.png";
                            }
                            else if (dataListTest[0].Back.Equals("Meh"))
                            {
                                icon_meh_mood12.Source = "meh.png";
                            }
                            else if (dataListTest[0].Back.Equals("Bad"))
                            {
                                icon_bad_mood12.Source = "Bad.png";
                            }
                            else if (dataListTest[0].Back.Equals("Awful"))
                            {
                                icon_awful_mood12.Source = "awful.png";
                            }

                            // Row 13 shows the stored HipR value.
                            if (dataListTest[0].HipR.Equals("Rad"))
                            {
                                icon_smile_mood13.Source = "smile.png";
                            }
                            else if (dataListTest[0].HipR.Equals("Good"))
                            {
                                icon_good_mood13.Source = "good.png";
                            }
                            else if (dataListTest[0].HipR.Equals("Meh"))
                            {
                                icon_meh_mood13.Source = "meh.png";
                            }
                            else if (dataListTest[0].HipR.Equals("Bad"))
                            {
                                icon_bad_mood13.Source = "Bad.png";
                            }
                            else if (dataListTest[0].HipR.Equals("Awful"))
                            {
                                icon_awful_mood13.Source = "awful.png";
                            }

                            // Row 14 shows the stored HipL value. A null value in any of these
                            // stored fields throws into the inner catch and stops the rows that
                            // follow it.
                            if (dataListTest[0].HipL.Equals("Rad"))
                            {
                                icon_smile_mood14.Source = "smile.png";
                            }
                            else if (dataListTest[0].HipL.Equals("Good"))
                            {
                                icon_good_mood14.Source = "good.png";
                            }
                            else if (dataListTest[0].HipL.Equals("Meh"))
                            {
                                icon_meh_mood14.Source = "meh.png";
                            }
                            else if (dataListTest[0].HipL.Equals("Bad"))
                            {
                                icon_bad_mood14.Source = "Bad.png";
                            }
                            else if (dataListTest[0].HipL.Equals("Awful"))
                            {
                                icon_awful_mood14.Source = "awful.png";
                            }
                        }

                    }
                    catch (Exception ex1)
                    {

                        ex1.GetBaseException();

                        // The event payload is a Segment Properties dictionary with three keys,
                        // spelled exactly as written, including their trailing spaces. The other
                        // two catch blocks in this class use the same keys.
                        Properties trackDictonaryNetworkFeedException = new Properties();

                        // The stack trace string shows where the local read or the icon mapping
                        // failed.
                        trackDictonaryNetworkFeedException.Add("Exception ", ex1.StackTrace);
                        trackDictonaryNetworkFeedException.Add("Exception Message ", ex1.Message);
                        // The literal "Pain" identifies this page in the shared "Exception" event.
                        trackDictonaryNetworkFeedException.Add("Exception Class ", "Pain");



                        // The event is sent under Settings.EmployeUUID as the user id. Nothing is
                        // shown to the user in this branch.
                        Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", trackDictonaryNetworkFeedException);
                    }


                }



            }
            catch (Exception ex)
            {

                // The exception may have come after the indicator was shown, for example from
                // EnsureSuccessStatusCode or deserialization, so it is switched off here as well.
                // No alert follows, and the page keeps whatever icons it already had.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                // The same three-key payload as the offline catch, so both load paths report in
                // the same shape.
                Properties trackDictonaryNetworkFeedException = new Properties();

                trackDictonaryNetworkFeedException.Add("Exception ", ex.StackTrace);
                trackDictonaryNetworkFeedException.Add("Exception Message ", ex.Message);
                trackDictonaryNetworkFeedException.Add("Exception Class ", "Pain");



                // Load failures on the online path are only tracked, never shown to the user.
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", trackDictonaryNetworkFeedException);

            }
        }



        /// <summary>
        /// Saves the fourteen ratings currently held in the page's str* fields for the shift at
        /// indexValue. Online, it posts them and pops the page only when the service answers "102".
        /// Offline, it stores a Pain_Table row and pops the page without any server reply.
        /// Exceptions keep the page open and show the save-error alert.
        /// </summary>
        public async Task CallServiceSaveData()
        {



            // A single try covers both branches, so an error during either the upload or the local
            // store reaches the same catch.
            try
            {
                // Connectivity is tested the same way as in CallServicegetPain: only
                // NetworkAccess.Internet posts to the service.
                if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                {

                    // The indicator is shown only on the online path, because the offline store
                    // call below does not touch it.
                    indicatorLayout.IsVisible = true;
                    actIndicator2.IsVisible = true;
                    actIndicator2.IsRunning = true;

                    // This is a fresh HttpClient for this one upload, disposed when the block
                    // ends.
                    using (var cl = new HttpClient())
                    {
                        // The form carries four identifiers from the selected shift and session,
                        // plus one field per body area. Each key uses a short L or R suffix and
                        // takes the matching Left or Right field; for example, "hipL" is filled
                        // from strHipsLeft. The values are sent exactly as the str* fields hold
                        // them at call time, including any that were never set.
                        var contentData = new FormUrlEncodedContent(new[]
                        {

                         new KeyValuePair<string, string>("appointmentId", Shift_Summaries.shiftDetails_List[indexValue].appointmentId),
                         new KeyValuePair<string, string>("patientId", Shift_Summaries.shiftDetails_List[indexValue].uuid),
                         new KeyValuePair<string, string>("jwtToken", CareWorker.Utils.Settings.SessionId),
                         new KeyValuePair<string, string>("clientLocationId", Shift_Summaries.shiftDetails_List[indexValue].clientLocation),

                         new KeyValuePair<string, string>("shoulderL", strShoulderLeft),
                         new KeyValuePair<string, string>("shoulderR", strShoulderRight),

                         new KeyValuePair<string, string>("elbowL", strElbowLeft),
                         new KeyValuePair<string, string>("elbowR", strElbowRight),

                         new KeyValuePair<string, string>("chest", strChest),
                         new KeyValuePair<string, string>("handL", strHandLeft),
                         new KeyValuePair<string, string>("handR", strHandRight),

                         new KeyValuePair<string, string>("kneeL", strKneeLeft),
                         new KeyValuePair<string, string>("kneeR", strKneeRight),

                         new KeyValuePair<string, string>("footL", strFootLeft),
                         new KeyValuePair<string, string>("footR", strFootRight),

                         new KeyValuePair<string, string>("back", strBack),

                         new KeyValuePair<string, string>("hipL", strHipsLeft),
                         new KeyValuePair<string, string>("hipR", strHipsRight)

                      });
                        // The upload goes to Constants.baseUrl followed by Constants.painAdd, a
                        // different endpoint from the one the load uses.
                        var result = await cl.PostAsync(Constants.baseUrl + Constants.painAdd, contentData);
                        // A failed HTTP status throws here. The outer catch reports it, and the
                        // page stays open.
                        result.EnsureSuccessStatusCode();
                        string response = await result.Content.ReadAsStringAsync();
                        // The reply is parsed with JsonResponseSaveFood, and only its ResponseCode
                        // is used below. A reply without that field makes the Equals check throw
                        // into the catch.
                        var deserializedContent = JsonConvert.DeserializeObject<JsonResponseSaveFood>(response);


                        var responseCode = deserializedContent.ResponseCode;
                        // The indicator is hidden before either alert is awaited, so it is not
                        // left running while the dialog waits for the user.
                        indicatorLayout.IsVisible = false;
                        actIndicator2.IsVisible = false;
                        actIndicator2.IsRunning = false;

                        // Only "102" counts as a successful save. Any other code shows the error
                        // alert and keeps the page open with the ratings unchanged, so the user
                        // can save again.
                        if (responseCode.Equals("102"))
                        {

                            await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                            // DisplayAlert completes only when the user dismisses it, so the page
                            // is popped after the success message is closed.
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            // A non-"102" reply is shown to the user but is not sent to analytics;
                            // only exceptions are.
                            await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);

                        }

                    }
                }
                else
                {

                    // The offline row holds the same values as the online form, including the
                    // session token current at save time, with the str* fields mapped to the
                    // PascalCase columns of the same body areas.
                    var omidax = new Pain_Table()
                    {

                        AppointmentId = Shift_Summaries.shiftDetails_List[indexValue].appointmentId,
                        JwtToken = CareWorker.Utils.Settings.SessionId,
                        PatientId = Shift_Summaries.shiftDetails_List[indexValue].uuid,
                        ClientLocationId = Shift_Summaries.shiftDetails_List[indexValue].clientLocation,
                        Back = strBack,
                        Chest = strChest,
                        ElbowL = strElbowLeft,
                        ElbowR = strElbowRight,
                        FootL = strFootLeft,
                        FootR = strFootRight,
                        HandL = strHandLeft,
                        HandR = strHandRight,
                        HipL = strHipsLeft,
                        HipR = strHipsRight,
                        KneeL = strKneeLeft,
                        KneeR = strKneeRight,
                        ShoulderL = strShoulderLeft,
                        ShoulderR = strShoulderRight


                    };

                    // The row is handed to dbOffline.AddPain. The success path below does not
                    // depend on any response code, because there is no server reply offline.
                    dbOffline.AddPain(omidax);

                    // The offline save shows the same success message as the online one, then
                    // leaves the page.
                    await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveSuccess, AppResources.alert_ok);
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Save failures are reported to analytics and shown to the user, and the page
                // stays open with its ratings intact.
                indicatorLayout.IsVisible = false;
                actIndicator2.IsVisible = false;
                actIndicator2.IsRunning = false;
                // The alert is awaited before the event is built, so the analytics call is made
                // only after the user dismisses the error dialog.
                await DisplayAlert(AppResources.alert_message, AppResources.alert_feedingrecords_saveError, AppResources.alert_ok);
                // The payload has the same three keys as the load path's catch blocks, with "Pain"
                // as the class value.
                Properties trackDictonaryNetworkFeedException = new Properties();

                trackDictonaryNetworkFeedException.Add("Exception ", ex.StackTrace);
                trackDictonaryNetworkFeedException.Add("Exception Message ", ex.Message);
                trackDictonaryNetworkFeedException.Add("Exception Class ", "Pain");




                // The event goes to Segment under the employee UUID with the name "Exception", the
                // same event name the load path uses.
                Analytics.Client.Track(CareWorker.Utils.Settings.EmployeUUID, "Exception", trackDictonaryNetworkFeedException);

            }




        }

        /// <summary>
        /// Reply from the pain lookup. dataList holds the stored ratings and is read only when
        /// ResponseCode is "102".
        /// </summary>
        class JsonResponsegetPain
        {
            /// <summary>
            /// This is compared as a string against "102", and a missing value deserializes to
            /// null.
            /// </summary>
            public string ResponseCode { get; set; }
            public string ResponseMessage { get; set; }
            /// <summary>
            /// These are the items that CallServicegetPain loops over. Json.NET fills this from a
            /// matching property name in the reply, and it stays null if the reply has none.
            /// </summary>
            public JsonResponseGetPain[] dataList { get; set; }
        }
    }
}
