/*
 * A Button subtype with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace SydeVex.CustomControls
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
        }
    }
}
