/*
 * Measures where visual elements sit on screen, optionally relative to a parent element and in
 * pixels, and reports the top safe-area inset.
 */
using System.Drawing;
using Xamarin.Forms;

namespace FenriNix.Controls
{
    public interface ILocationFetcher
    {
        PointF GetCoordinates(VisualElement view);
        RectangleF GetCoordinates(VisualElement element, VisualElement parentElement, bool inPixels = false);
        double GetTopSafeArea();
	}
}
