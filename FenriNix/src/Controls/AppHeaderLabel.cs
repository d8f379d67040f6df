/*
 * Defines a Label subtype that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace FenriNix.Controls
{
    public sealed class AppHeaderLabel : Label
    {
        public AppHeaderLabel()
        {
        }
    }
}
