// Stands in for Syncfusion.XForms.ProgressBar's SfCircularProgressBar and SfLinearProgressBar:
// plain views holding their progress (0-100); the circular one shows its Content inside.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    /// <summary>
    /// This stub shows only its Content and draws no ring, unlike Syncfusion's control, which draws
    /// a circular track and progress arc.
    /// </summary>
    public class SfCircularProgressBar : ContentView
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfCircularProgressBar), 0d);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }
    }

    /// <summary>
    /// This stub stores Progress and ProgressColor but draws nothing, unlike Syncfusion's bar,
    /// which renders its track and progress.
    /// </summary>
    public class SfLinearProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfLinearProgressBar), 0d);
        public static readonly BindableProperty ProgressColorProperty =
            BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(SfLinearProgressBar), Color.Default);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public Color ProgressColor
        {
            get => (Color)GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }
    }
}
