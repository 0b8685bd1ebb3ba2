/*
 * Underlines a label's text; each platform project supplies the effect under this id.
 */
using Xamarin.Forms;

namespace SydeVex
{
    public class UnderlineEffect : RoutingEffect
    {
        public UnderlineEffect() : base("SydeVex.UnderlineEffect")
        {
        }
    }
}
