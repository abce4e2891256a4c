// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Data.dll, built here with the grid view): data pager.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    [Flags]
    public enum PagerDisplayModes
    {
        First = 1,
        Previous = 2,
        Numeric = 4,
        Next = 8,
        Last = 16,
        Text = 32,
        All = First | Previous | Numeric | Next | Last | Text
    }

    /// <summary>
    /// Pages a Source. A new Source starts the pager over: PageIndex goes back to -1 without notice and
    /// then moves to the page a paged view already shows, else to 0. Each move raises PageIndexChanged
    /// and moves a paged view (IPagedCollectionView) that is not on that page yet.
    /// </summary>
    public class RadDataPager : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(IEnumerable), typeof(RadDataPager), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(
            "PageSize", typeof(int), typeof(RadDataPager), new PropertyMetadata(0));

        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(
            "PageIndex", typeof(int), typeof(RadDataPager), new PropertyMetadata(-1, OnPageIndexChanged));

        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
            "DisplayMode", typeof(PagerDisplayModes), typeof(RadDataPager), new PropertyMetadata(PagerDisplayModes.All));

        private bool startingOver;

        public event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;

        public IEnumerable Source
        {
            get { return (IEnumerable)this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }

        public int PageSize
        {
            get { return (int)this.GetValue(PageSizeProperty); }
            set { this.SetValue(PageSizeProperty, value); }
        }

        public int PageIndex
        {
            get { return (int)this.GetValue(PageIndexProperty); }
            set { this.SetValue(PageIndexProperty, value); }
        }

        public PagerDisplayModes DisplayMode
        {
            get { return (PagerDisplayModes)this.GetValue(DisplayModeProperty); }
            set { this.SetValue(DisplayModeProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pager = (RadDataPager)d;
            pager.startingOver = true;
            pager.PageIndex = -1;
            pager.startingOver = false;
            if (e.NewValue != null)
            {
                var view = e.NewValue as IPagedCollectionView;
                pager.PageIndex = view != null && view.PageIndex > 0 ? view.PageIndex : 0;
            }
        }

        private static void OnPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pager = (RadDataPager)d;
            if (pager.startingOver)
            {
                return;
            }

            int newIndex = (int)e.NewValue;
            // Only a source that is already an IPagedCollectionView gets paged. Telerik's pager
            // wraps any other enumerable in a paged view of its own, and this stub never does.
            var view = pager.Source as IPagedCollectionView;
            if (view != null && newIndex >= 0 && view.PageIndex != newIndex)
            {
                view.MoveToPage(newIndex);
            }

            var handler = pager.PageIndexChanged;
            if (handler != null)
            {
                handler(pager, new PageIndexChangedEventArgs((int)e.OldValue, newIndex));
            }
        }
    }

    /// <summary>
    /// The page a RadDataPager moved from and to.
    /// </summary>
    public class PageIndexChangedEventArgs : EventArgs
    {
        public PageIndexChangedEventArgs(int oldPageIndex, int newPageIndex)
        {
            this.OldPageIndex = oldPageIndex;
            this.NewPageIndex = newPageIndex;
        }

        public int OldPageIndex { get; private set; }

        public int NewPageIndex { get; private set; }
    }
}
