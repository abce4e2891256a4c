/*
 * Adds a ScrollToBottom extension that moves a ScrollViewer down by its full extent height; a null
 * viewer throws.
 */
using System;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Extensions
{
    public static class ScrollViewerExtensions
    {
        public static void ScrollToBottom(this ScrollViewer viewer)
        {
            if (viewer == null)
                throw new ArgumentNullException("viewer");
            viewer.ScrollToVerticalOffset(viewer.ExtentHeight);
        }
    }
}
