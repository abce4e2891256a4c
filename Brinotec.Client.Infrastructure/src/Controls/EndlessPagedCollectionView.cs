using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Brinotec.Client.Infrastructure.Controls
{
    /// <summary>
    /// Provides a simple wrapper around the IList interface that sets all needed properties
    /// to provide an infinite paged collection.
    /// This endless paged collection provides a forward only paging by ignoring the TotalItemCount
    /// property
    /// </summary>
    public class EndlessPagedCollectionView : IPagedCollectionView, INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable
    {
        #region IPagedCollectionView Members

        bool IPagedCollectionView.CanChangePage
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Starts at -1, meaning no page, until the pager moves to page 0.
        /// </summary>
        private int pageIndex = -1;

        public event EventHandler<EventArgs> PageChanged;

        public event EventHandler<PageChangingEventArgs> PageChanging;

        private bool isPageChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with a reset notification whenever the current page changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        bool IPagedCollectionView.IsPageChanging
        {
            get
            {
                return this.isPageChanging;
            }
        }

        private void SetIsPageChanging(bool value)
        {
            if (this.isPageChanging != value)
            {
                this.isPageChanging = value;
                this.OnPropertyChanged("IsPageChanging");
            }
        }

        int IPagedCollectionView.ItemCount
        {
            get
            {
                // Counts items up to the end of the current page. Example: PageIndex 2 with
                // PageSize 10 gives 30. Before the first page (-1) it gives 0.
                return (((IPagedCollectionView)this).PageIndex + 1) * ((IPagedCollectionView)this).PageSize;
            }
        }

        bool IPagedCollectionView.MoveToFirstPage()
        {
            return ((IPagedCollectionView)this).MoveToPage(0);
        }

        bool IPagedCollectionView.MoveToLastPage()
        {
            //always return false since in an endless collection there is no such thing as a "last page"
            return false;
        }

        bool IPagedCollectionView.MoveToNextPage()
        {
            return ((IPagedCollectionView)this).MoveToPage(((IPagedCollectionView)this).PageIndex + 1);
        }

        bool IPagedCollectionView.MoveToPage(int pageIndex)
        {
            // A PageChanging handler cannot cancel a move to -1. No range check is made, so moving
            // back from page 0 lands on -1.
            if (this.OnPageChanging(pageIndex) && pageIndex != -1)
            {
                return false;
            }

            // Listeners see IsPageChanging go true and then false before the PageIndex
            // notification is raised.
            this.SetIsPageChanging(true);

            this.pageIndex = pageIndex;

            this.SetIsPageChanging(false);

            this.OnPropertyChanged("PageIndex");

            this.OnPropertyChanged("ItemCount");

            this.OnPageChanged();

            // A Reset is raised, but enumeration always returns the whole wrapped list; pages are
            // never sliced out.
            this.OnCollectionChanged();

            return true;
        }

        bool IPagedCollectionView.MoveToPreviousPage()
        {
            return ((IPagedCollectionView)this).MoveToPage(((IPagedCollectionView)this).PageIndex - 1);
        }

        int IPagedCollectionView.PageIndex
        {
            get
            {
                return this.pageIndex;
            }
        }

        private int pageSize;

        int IPagedCollectionView.PageSize
        {
            get
            {
                return this.pageSize;
            }

            set
            {
                // PageSize stays 0 until set, so ItemCount is 0 until then.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(
                        "value",
                        "The PageSize of an endless collection should be positive.");
                }

                if (this.pageSize != value)
                {
                    this.pageSize = value;
                    this.OnPropertyChanged("PageSize");

                    this.OnPropertyChanged("ItemCount");

                    //reset to first page since changing the page size will invalidate all paging
                    ((IPagedCollectionView)this).MoveToFirstPage();
                }
            }
        }

        int IPagedCollectionView.TotalItemCount
        {
            get
            {
                //always return -1 since in an endless collection there is no TotalItemCount property
                return -1;
            }
        }

        #endregion

        private readonly IList internalList;

        /// <summary>
        /// Instantiates a new instance of the EndlessPagedCollectionView class.
        /// </summary>
        /// <param name="source">The source collection that this instance wraps.</param>
        public EndlessPagedCollectionView(IList source)
        {
            // Only the reference is stored, so changes to the source list show up in later
            // enumeration.
            this.internalList = source;
        }

        #region IEnumerable Memebers

        /// <summary>
        /// Returns an IEnumerator for the current collection.
        /// </summary>
        /// <returns>An IEnumerator for the current collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return this.internalList.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the PageChanging Event
        /// </summary>
        /// <param name="newPageIndex">The index of the page to which the EndlessPagedCollectionView will change</param>
        private bool OnPageChanging(int newPageIndex)
        {
            var e = new PageChangingEventArgs(newPageIndex);
            if (this.PageChanging != null)
            {
                this.PageChanging(this, e);
            }

            return e.Cancel;
        }

        /// <summary>
        /// Raises the PageChanged Event
        /// </summary>
        private void OnPageChanged()
        {
            var e = EventArgs.Empty;
            if (this.PageChanged != null)
            {
                this.PageChanged(this, e);
            }
        }

        private void OnCollectionChanged()
        {
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, e);
            }
        }
    }
}
