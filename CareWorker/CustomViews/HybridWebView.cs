using Xamarin.Forms;

namespace CustomViews
{
    /// <summary>
    /// The web view that shows the training videos; the platform draws it as a plain web view.
    /// </summary>
    public class HybridWebView : WebView
    {
    }
}
