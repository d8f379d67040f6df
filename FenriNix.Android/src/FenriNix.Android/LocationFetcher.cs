/*
 * Works out where Xamarin.Forms elements sit on screen by finding each element's native Android
 * view through its renderer. Android reports positions in pixels, and the code divides them by the
 * display density to get density-independent units, unless the caller asks for raw pixels. When a
 * parent element is given, the rectangle is measured inside that parent's view. Without one, it is
 * measured within the window, counting from below the status bar.
 */
using System.Drawing;
using Android.Graphics;
using FenriNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace FenriNix.Droid
{
    public class LocationFetcher : ILocationFetcher
    {
        public System.Drawing.PointF GetCoordinates(VisualElement element)
        {
            // The element must already have a renderer, because its native view supplies the
            // position.
            var nativeView = Platform.GetRenderer(element).View;
            var localCords = new int[2];
            var density = nativeView.Context.Resources.DisplayMetrics.Density;
            nativeView.GetLocationOnScreen(localCords);

            // Example: a view at pixel x 300 on a density 2.0 screen gives x 150.
            return new System.Drawing.PointF(
                localCords[0] / density,
                localCords[1] / density
            );
        }

        public System.Drawing.RectangleF GetCoordinates(VisualElement element, VisualElement parentElement, bool inPixels = false)
        {
            var nativeView = Platform.GetRenderer(element).View;
            // With inPixels set, the values are divided by 1, so the raw pixel values pass through
            // unchanged.
            var density = inPixels ? 1 : nativeView.Context.Resources.DisplayMetrics.Density;

            Android.Views.ViewGroup parentView = null;
            if (parentElement != null)
            {
                parentView = Platform.GetRenderer(parentElement).View as Android.Views.ViewGroup;
            }

            float x;
            float y;
            float width;
            float height;

            if (parentView == null)
            {
                var windowVisibleDisplayFrame = new Rect();
                nativeView.GetWindowVisibleDisplayFrame(windowVisibleDisplayFrame);

                // The top of the visible display frame is treated as the status bar height.
                // Example: a view at window y 200, with a frame top of 48, at density 2 gives (200
                // - 48) / 2 = 76.
                var statusBarHeight = windowVisibleDisplayFrame.Top;

                var localCords = new int[2];
                nativeView.GetLocationInWindow(localCords);
                x = localCords[0] / density;
                y = (localCords[1] - statusBarHeight) / density;
                width = nativeView.Width / density;
                height = nativeView.Height / density;
            }
            else
            {
                var windowVisibleDisplayFrame = new Rect();
                nativeView.GetDrawingRect(windowVisibleDisplayFrame);

                // The child view must be a descendant of the parent view. After this mapping, Left
                // and Top are offsets inside the parent.
                parentView.OffsetDescendantRectToMyCoords(nativeView, windowVisibleDisplayFrame);

                x = windowVisibleDisplayFrame.Left / density;
                y = windowVisibleDisplayFrame.Top / density;
                width = windowVisibleDisplayFrame.Width() / density;
                height = windowVisibleDisplayFrame.Height() / density;
            }

            return new System.Drawing.RectangleF(x, y, width, height);
        }

        public double GetTopSafeArea()
        {
            // Always reports no top safe area on Android.
            return 0;
        }
    }
}
