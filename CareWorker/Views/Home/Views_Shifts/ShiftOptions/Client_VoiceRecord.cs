/*
 * Records a voice note for one shift appointment and saves where it is kept. Record starts the
 * platform recorder under a per-appointment file name and runs a repeating animation that updates
 * the timer label until the recordingActive flag is cleared. The flag is cleared by Pause, Stop,
 * leaving the page or the timer reaching "02:00". Pause also saves the take: online it stores a
 * blob URL in Settings.VoiceRecordURL, offline it writes the local file path into a
 * Signature_Table row. Continue accepts the take only once that setting holds a value.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CareWorker.Data;
using CareWorker.Interfaces;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Client_VoiceRecord : ContentPage
    {

        /// <summary>
        /// strAudioFileName is the base name without extension; ".wav" or ".3gpp" is added per
        /// platform when the take is saved.
        /// </summary>
        string facShiftId = "", strAudioFileName = "";
        bool recordingActive;
        /// <summary>
        /// Index into Shift_Summaries.shiftDetails_List that selects the appointment every handler
        /// works on.
        /// </summary>
        int indexValue;
        DBConnection dbOffline;

        /// <summary>
        /// Clears the flag so the animation's repeat callback ends the timer loop, then stops the
        /// recorder; if Record was never tapped the name passed is still empty.
        /// </summary>
        protected override void OnDisappearing()  // called before screen closed
        {
            try
            {
                recordingActive = false;
                DependencyService.Get<IAudioRecorder>().StopRecording(strAudioFileName);
            }
            catch (System.Exception ex)
            {
            }
        }

        public Client_VoiceRecord(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;

            dbOffline = DBConnection.DefaultManager;
        }

        public Client_VoiceRecord(string facShiftId, int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            this.facShiftId = facShiftId;

            dbOffline = DBConnection.DefaultManager;
        }

        /// <summary>
        /// Saving runs only while Settings.VoiceRecordURL is empty, which Record clears; after one
        /// save it is set, so a second call, such as the automatic one at "02:00" followed by a
        /// user tap, does not save again.
        /// </summary>
        async void TapGestureRecognizer_PauseButton(object sender, System.EventArgs e)
        {
            try
            {
                recordingActive = false;
                DependencyService.Get<IAudioRecorder>().StopRecording(strAudioFileName);
                btnPlay.IsVisible = true; btnStop.IsVisible = false; btnRecord.IsVisible = false; timer.IsVisible = false;

                if (string.IsNullOrWhiteSpace(Settings.VoiceRecordURL))
                {
                    indicatorLayout.IsVisible = true;
                   
                    // With internet access the recorded file is fetched by its platform extension
                    // and the awaited result is appended to Constants.blobImgURI to form the
                    // stored URL.
                    if (Xamarin.Essentials.Connectivity.NetworkAccess.Equals(Xamarin.Essentials.NetworkAccess.Internet))
                    {
                        if (Device.RuntimePlatform == "iOS")
                        {
                            var stream = await DependencyService.Get<IFileStore>().Get_VoiceFileStream(strAudioFileName + ".wav");
                            Settings.VoiceRecordURL = Constants.blobImgURI + stream;
                            Settings.Cl_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                        }
                        else if (Device.RuntimePlatform == "Android")
                        {
                            var stream = await DependencyService.Get<IFileStore>().Get_VoiceFileStream(strAudioFileName + ".3gpp");
                            Settings.VoiceRecordURL = Constants.blobImgURI + stream;
                            Settings.Cl_Sign_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                        }
                    }
                    else
                    {
                        // Without internet a local row is built for this appointment so the take
                        // can be kept offline.
                        Signature_Table signature = new Signature_Table();
                        signature.AppointmentID = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                        using (MemoryStream memory = new MemoryStream())
                        {
                            string path = "";
                            if (Device.RuntimePlatform == "iOS")
                            {
                                path = strAudioFileName + ".wav";
                            }
                            else
                            {
                                path = strAudioFileName + ".3gpp";
                            }
                            ObservableCollection<Signature_Table> signData = await dbOffline.GetSignatureData(Shift_Summaries.shiftDetails_List[indexValue].appointmentId);
                            // Signatures already stored for the appointment are copied into the
                            // new row so it does not drop them; rows with a null ClientSignature
                            // are skipped and the last non-null one wins.
                            if (signData.Count > 0)
                            {
                                foreach (var item in signData.ToList())
                                {
                                    if (item.ClientSignature != null)
                                    {
                                        signature.ClientSignature = item.ClientSignature;
                                        signature.CaregiverSignature = item.CaregiverSignature;
                                    }
                                }
                            }
                            // Offline the setting holds the bare file name with extension, not a
                            // URL, and Continue treats that as a saved take.
                            Settings.VoiceRecordURL = path;
                            signature.VoiceUrl = Settings.VoiceRecordURL;
                            await dbOffline.AddSignature(signature);
                        }
                    }
                }
                indicatorLayout.IsVisible = false;
            }
            catch (System.Exception ex)
            {
                // On any failure the busy indicator is hidden again so the page is not left
                // blocked.
                indicatorLayout.IsVisible = false;
            }
        }

        async void TapGestureRecognizer_RecordButton(object sender, System.EventArgs e)
        {
            // Each appointment records to its own file, so a take stored offline for one shift is
            // not overwritten by another shift's.
            strAudioFileName = "CgVoice" + Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
            // Clearing the saved URL marks this as a new take, so Pause will save it and Continue
            // will wait for that save.
            Settings.VoiceRecordURL = "";
            // Moves the timer label up 3 units over 10 ms before recording begins.
            await timer.TranslateTo(0, -3, 10);
            DependencyService.Get<IAudioRecorder>().StartRecording(strAudioFileName);
            timer.IsVisible = true;
            int i = 0;
            System.DateTime count = new System.DateTime();
            recordingActive = true;
            boxtop.Animate("animate",
            new Animation(val =>  // The animation method
            {
                try
                {
                    // i counts animation callbacks, not seconds, and the label shows hours and
                    // minutes of the added seconds, so it reads "02:00" once i reaches 7200.
                    timer.Text = count.AddSeconds(i++).ToString("HH:mm");
                    // Checking recordingActive makes the automatic stop run once, because it
                    // clears the flag before stopping.
                    if (recordingActive && timer.Text.Equals("02:00"))
                    {
                        recordingActive = false;
                        timer.IsVisible = false;
                        DependencyService.Get<IAudioRecorder>().StopRecording(strAudioFileName);
                        btnPlay.IsVisible = true; btnRecord.IsVisible = false; btnStop.IsVisible = false;
                        // Runs the Pause handler so an automatically stopped take is saved the
                        // same way as a tapped one.
                        TapGestureRecognizer_PauseButton(this, System.EventArgs.Empty);
                    }
                }
                catch (System.Exception ex)
                {
                }
            }, 0, 1), 16, 3000, // Duration of the animation
            null, // Easing function (could be null)
            (val, success) => // Method called when the animation finally ends
            {
            },
            () =>  // Infinitely play animation
            {
                // Restart animation while recording //
                return recordingActive;
            });
            // Continue is shown as soon as recording starts; it still refuses to leave until a
            // save has set the URL.
            btnRecord.IsVisible = false;
            btnContinue.IsVisible = true;
            if (timer.IsVisible)
            {
                btnStop.IsVisible = true;
            }
            else
            {
                btnStop.IsVisible = false;
            }

        }

        /// <summary>
        /// Ends the animation at once instead of after its current 3000 ms cycle, but does not save
        /// the take, so Continue keeps asking for a recording until Pause saves it.
        /// </summary>
        private void TapGestureRecognizer_StopButton(object sender, System.EventArgs e)
        {
            recordingActive = false;
            boxtop.AbortAnimation("animate");
            DependencyService.Get<IAudioRecorder>().StopRecording(strAudioFileName);
            btnPlay.IsVisible = true; btnStop.IsVisible = false;
        }

        private void TapGestureRecognizer_PlayButton(object sender, System.EventArgs e)
        {
            try
            {
                // Plays back through the same recorder service; Stop is shown so playback can be
                // ended.
                DependencyService.Get<IAudioRecorder>().PlayRecording();
                btnStop.IsVisible = true; btnPlay.IsVisible = false;
            }
            catch (System.Exception ex)
            {
            }
        }

        private void TapGestureRecognizer_DeleteButton(object sender, System.EventArgs e)
        {

        }

        private void BtnContinue_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // A non-empty value, either a blob URL or an offline path, means Pause has saved
                // this take.
                if (!string.IsNullOrWhiteSpace(Settings.VoiceRecordURL))
                {
                    Settings.Cl_Voice_Id = Shift_Summaries.shiftDetails_List[indexValue].appointmentId;
                    // Neither the alert nor the pop is awaited, so the page is popped without
                    // waiting for the alert to close.
                    DisplayAlert("Alert", "Voice recorded successfully.", "Ok");
                    DependencyService.Get<IAudioRecorder>().ResetRecording();

                    Navigation.PopAsync();
                }
                else
                {
                    DisplayAlert("Alert", "Please record your voice.", "Ok");
                }
            }
            catch (System.Exception ex)
            {
            }
        }
    }
}
