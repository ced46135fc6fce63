/*
 * Xamarin.Forms page whose layout is defined in compiled XAML and loaded by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CareWorker.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_PageTest : ContentPage
    {
        public Home_PageTest()
        {
            InitializeComponent();
        }
    }
}
