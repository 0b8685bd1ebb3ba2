/*
 * Stand-in for RedCorners.Forms, which no registry here serves: Frame2 is a Frame that also
 * carries the shadow colour the app's XAML sets.
 */
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class Frame2 : Frame
    {
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(Frame2), Color.Default);

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }
    }
}
