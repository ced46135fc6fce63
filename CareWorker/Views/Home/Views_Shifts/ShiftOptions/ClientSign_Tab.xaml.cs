/*
 * Builds a tabbed page with two child pages, a signature page and a voice-recording page, each
 * given the same index and, in the second constructor, the same shift id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home.Views_Shifts.ShiftOptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientSign_Tab : TabbedPage
    {
        int indexValue = 0;
        string facShiftId = "";
        /// <summary>
        /// Tabs built here get uppercase titles and icon images, and facShiftId stays empty.
        /// </summary>
        public ClientSign_Tab(int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            this.Children.Add(new Client_Signature(indexValue) { Title = "SIGNATURE", IconImageSource = "client_sign.png" });
            this.Children.Add(new Client_VoiceRecord(indexValue) { Title = "VOICE RECORDING", IconImageSource = "voice_mic.png" });
        }

        /// <summary>
        /// This overload passes the shift id to both child pages and sets titles only, with no
        /// icons.
        /// </summary>
        public ClientSign_Tab(string facShiftId,int indexValue)
        {
            InitializeComponent();
            this.indexValue = indexValue;
            this.facShiftId=facShiftId;
            
            this.Children.Add(new Client_Signature(facShiftId,indexValue) { Title = "Signature" });
            this.Children.Add(new Client_VoiceRecord(facShiftId,indexValue) { Title = "Voice Recording" });
        }
    }
}
