// Stand-in for Silverlight's System.ComponentModel.IPagedCollectionView and PageChangingEventArgs, which WPF lacks.
namespace System.ComponentModel
{
    /// <summary>
    /// A collection view shown one page at a time; a pager moves it through its pages.
    /// </summary>
    public interface IPagedCollectionView
    {
        event EventHandler<EventArgs> PageChanged;

        event EventHandler<PageChangingEventArgs> PageChanging;

        bool CanChangePage { get; }

        bool IsPageChanging { get; }

        int ItemCount { get; }

        int PageIndex { get; }

        int PageSize { get; set; }

        int TotalItemCount { get; }

        bool MoveToFirstPage();

        bool MoveToLastPage();

        bool MoveToNextPage();

        bool MoveToPage(int pageIndex);

        bool MoveToPreviousPage();
    }

    /// <summary>
    /// A page change about to happen; Cancel stops it.
    /// </summary>
    public sealed class PageChangingEventArgs : CancelEventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            this.NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }
}
