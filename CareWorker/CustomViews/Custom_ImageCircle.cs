using Xamarin.Forms;

namespace CustomViews
{
    /// <summary>
    /// An image shown in a circle (care-circle connections); the platform draws it clipped round.
    /// </summary>
    public class Custom_ImageCircle : Image
    {
    }
}
