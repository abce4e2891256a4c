/*
 * Presents server-backed data of type T to list and grid controls as a paged, sortable collection
 * view. Pages are requested through a reactive query built from the resource name, division,
 * optional patient id, filter arguments, combined predicates and sort expression. Each completed
 * result is merged into one growing internal list whose first entry belongs to page
 * firstPageLoaded. PageChanging and PageChanged, which the instance also handles itself, set and
 * clear IsBusy and IsPageChanging, and MoveToPage refuses to start while a page change is flagged.
 * Sorting, filtering and Refresh all go through Clear, which cancels a pending query, empties the
 * list and reloads, while editing and adding work on reflection-made shallow copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reflection;
using Microsoft.Practices.Prism;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Util;
using NLog;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// T must be a reference type, and AddNew and CopyItem also need a public parameterless
    /// constructor on it: AddNew returns null without one, and CopyItem's Activator call fails.
    /// </summary>
    public class DataGridCollectionView<T> : ICollectionView, IPagedCollectionView, IEditableCollectionView, IDisposable, INotifyPropertyChanged, ISortedCollection, IFilteredCollection, INotifyDataLoaded 
        where T : class
    {
        #region IsBusy

        /// <summary>
        /// Set true by OnPageChanging and false by OnPageChanged or Clear; the setter raises
        /// PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                this.RaisePropertyChanged(() => IsBusy);
            }
        }
        
        #endregion

        #region Fields

        #region From DataGridCollectionView

        /// <summary>
        /// Holds every page loaded since the last Clear, in page order starting at firstPageLoaded;
        /// ExecuteQueryInternal may replace the instance, so SourceCollection can return a
        /// different object after a load.
        /// </summary>
        private ObservableCollection<T> internalCollection;
        private readonly string resourceName;
        private ISortExpression sortExpression;
        /// <summary>
        /// Predicate given to the constructor; FilterData adds it back unless one of the new
        /// filters uses FilterMode.Override.
        /// </summary>
        private readonly Expression<Func<T, bool>> wherePredicate;
        /// <summary>
        /// Every predicate in here is ANDed by GetWherePredicate into the server query.
        /// </summary>
        private readonly List<Expression<Func<T, bool>>> filterExpressions;
        /// <summary>
        /// Passed unchanged as extra arguments to the query provider on every page request.
        /// </summary>
        private object[] filters;
        private readonly Logger log;
        /// <summary>
        /// Page number of internalCollection[0]; GetEnumerator, ItemCount and LoadedLocally offset
        /// page numbers by it.
        /// </summary>
        private int firstPageLoaded;
        private long division;
        private string patientId;
        private bool isBusy;
        /// <summary>
        /// Subscription of the query currently loading; Clear and Dispose dispose it so a late
        /// result is not merged.
        /// </summary>
        private IDisposable pendingQuery;

        #endregion

        #region From ObservableCollectionView

        private CultureInfo culture;
        private object currentItem;
        private int currentPosition;
        private Predicate<object> filter;
        private ObservableCollection<GroupDescription> groupDescriptions;
        private SortDescriptionCollection sortDescriptions;
        #endregion

        #region From ObservableCollectionViewCRUD

        /// <summary>
        /// Set by EditItem to the edited item's index in internalCollection and reset to -1 by
        /// CommitEdit and CancelEdit.
        /// </summary>
        private int editItemIndex;
        private object currentAddItem;
        private object currentEditItem;
        private bool isAddingNew;
        private bool isEditingItem;
        private NewItemPlaceholderPosition newItemPlaceholderPosition;
        #endregion

        #region From ObservableCollectionViewPageable

        private int pageSize;
        private bool isPageChanging;
        private int pageIndex;
        private int totalItemCount;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// A null or empty resourceName throws ArgumentNullException. The order below matters: the
        /// paging handlers, predicate and filters must be in place before PageSize is assigned,
        /// because the PageSize setter calls MoveToPage(0), which for a positive pageSize and an
        /// empty list starts the first server query from inside the constructor.
        /// </summary>
        public DataGridCollectionView(string resourceName, long division, string patientId = null, int pageSize = 20, Expression<Func<T, bool>> predicate = null, ISortExpression defaultSort = null, params object[] filters)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                throw new ArgumentNullException();
            }

            this.resourceName = resourceName;
            this.division = division;
            this.patientId = patientId;
            log = LogManager.GetCurrentClassLogger();
            internalCollection = new ObservableCollection<T>();
            GroupDescriptions = new ObservableCollection<GroupDescription>();
            SortDescriptions = new SortDescriptionCollection();
            filterExpressions = new List<Expression<Func<T, bool>>>();
            sortExpression = defaultSort;

            PageChanging += OnPageChanging;
            PageChanged += OnPageChanged;
            wherePredicate = predicate;

            if (predicate != null)
            {
                filterExpressions.Add(predicate);
            }

            this.filters = filters;

            PageSize = pageSize;
            // Set after the first query has started, marking the total as unknown; only a positive
            // TotalItemCount lets LoadedLocally treat every later page as local.
            TotalItemCount = -1;
        }

        #endregion

        #region From DataGridCollectionView

        #region Implementation of IEnumerable

        /// <summary>
        /// Yields only the current page, taken from the merged list by offsetting PageIndex with
        /// firstPageLoaded. For example, with firstPageLoaded 2, PageIndex 3 and PageSize 20 it
        /// yields items 20 to 39, or fewer when the list ends earlier.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            var startingIndex = ((PageIndex - firstPageLoaded) * PageSize);
            for (var i = startingIndex; i < startingIndex + PageSize && i < internalCollection.Count; i++)
            {
                yield return internalCollection[i];
            }
        }

        #endregion

        #region Implementation of ICollectionView

        public event EventHandler CurrentChanged;
        public event CurrentChangingEventHandler CurrentChanging;
        public event EventHandler<RefreshingEventArgs> Refreshing;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool CanFilter
        {
            get { return false; }
        }

        public bool CanGroup
        {
            get { return false; }
        }

        /// <summary>
        /// In this class SortDescriptions are only passed along in Refreshing events; queries are
        /// ordered by the expression given to Sort.
        /// </summary>
        public bool CanSort
        {
            get { return true; }
        }

        /// <summary>
        /// Searches all loaded pages, not only the current one; an item of another type returns
        /// false instead of failing the cast.
        /// </summary>
        public bool Contains(object item)
        {
            return IsItemValidType(item) && internalCollection.Contains((T)item);
        }

        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                this.RaisePropertyChanged(() => Culture);
            }
        }

        public object CurrentItem
        {
            get { return currentItem; }
            private set
            {
                currentItem = value;
                this.RaisePropertyChanged(() => CurrentItem);
            }
        }

        public int CurrentPosition
        {
            get { return currentPosition; }
            private set
            {
                currentPosition = value;
                this.RaisePropertyChanged(() => CurrentPosition);
            }
        }

        /// <summary>
        /// Refresh runs when the returned object is disposed, once for each Dispose call.
        /// </summary>
        public IDisposable DeferRefresh()
        {
            return new DeferRefreshHelper(Refresh);
        }

        public Predicate<object> Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                this.RaisePropertyChanged(() => Filter);
            }
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return groupDescriptions; }
            set
            {
                groupDescriptions = value;
                this.RaisePropertyChanged(() => GroupDescriptions);
            }
        }

        /// <summary>
        /// Grouping is not supported, so a new empty read-only collection is returned on every
        /// read.
        /// </summary>
        public ReadOnlyObservableCollection<object> Groups
        {
            get { return new ReadOnlyObservableCollection<object>(new ObservableCollection<object>()); }
        }

        /// <summary>
        /// Positions index the whole merged list, not the current page, so this compares against
        /// all loaded items.
        /// </summary>
        public bool IsCurrentAfterLast
        {
            get { return CurrentPosition >= internalCollection.Count; }
        }

        public bool IsCurrentBeforeFirst
        {
            get { return IsEmpty || CurrentPosition < 0; }
        }

        public bool IsEmpty
        {
            get { return internalCollection.Count < 1; }
        }

        public bool MoveCurrentTo(object item)
        {
            if (!IsEmpty && IsItemValidType(item) && internalCollection.Contains((T)item))
            {
                var itemIndex = internalCollection.IndexOf((T)item);
                return MoveCurrentToPosition(itemIndex);
            }

            return false;
        }

        public bool MoveCurrentToFirst()
        {
            return !IsEmpty && MoveCurrentToPosition(0);
        }

        public bool MoveCurrentToLast()
        {
            return !IsEmpty && MoveCurrentToPosition(internalCollection.Count - 1);
        }

        public bool MoveCurrentToNext()
        {
            return !IsEmpty && CurrentPosition < internalCollection.Count - 1 && MoveCurrentToPosition(CurrentPosition + 1);
        }

        /// <summary>
        /// Unlike the other MoveCurrent methods, which check bounds first and return false, an
        /// empty list or a position outside 0..Count-1 throws IndexOutOfRangeException here.
        /// CurrentChanging and CurrentChanged are raised around the change; CurrentPosition only
        /// follows when the item at that index is not null, and the return value reports whether it
        /// was.
        /// </summary>
        public bool MoveCurrentToPosition(int position)
        {
            if (!IsEmpty && position < internalCollection.Count && position >= 0)
            {
                RaiseCurrentChanging();
                CurrentItem = internalCollection[position];
                if (CurrentItem != null)
                {
                    CurrentPosition = position;
                }

                RaiseCurrentChanged();
                return CurrentItem != null;
            }
            throw new IndexOutOfRangeException("at ObservableCollectionView.MoveCurrentToPosition(int position)");
        }

        public bool MoveCurrentToPrevious()
        {
            return !IsEmpty && CurrentPosition > 0 && MoveCurrentToPosition(CurrentPosition - 1);
        }

        /// <summary>
        /// Raises Refreshing with the current sort descriptions, then Clear reloads from page 0
        /// with the current filter arguments.
        /// </summary>
        public void Refresh()
        {
            if (Refreshing != null)
            {
                Refreshing(this, new RefreshingEventArgs() { SortDescriptions = this.SortDescriptions });
            }

            Clear();
        }

        /// <summary>
        /// Replaces the filter arguments, with null too when called with a null array, then reloads
        /// page 0.
        /// </summary>
        public void Refresh(params object[] newFilters)
        {
            filters = newFilters;
            Refresh();
        }

        /// <summary>
        /// A null newFilters keeps the previous filter arguments; the reload starts at the given
        /// page instead of page 0.
        /// </summary>
        public void Refresh(int page, params object[] newFilters)
        {
            if (newFilters != null)
            {
                filters = newFilters;
            }

            if (Refreshing != null)
            {
                Refreshing(this, new RefreshingEventArgs {SortDescriptions = SortDescriptions});
            }
            
            Clear(page);
        }

        /// <summary>
        /// Switches the division used by every later query and reloads the page currently shown;
        /// passing null keeps the filter arguments.
        /// </summary>
        public void Refresh(long divisionId)
        {
            division = divisionId;
            Refresh(PageIndex, null);
        }

        /// <summary>
        /// Gets the sort descriptions that describe how the items in the collection are sorted in the view.
        /// </summary>
        public SortDescriptionCollection SortDescriptions
        {
            get { return sortDescriptions; }
            private set
            {
                sortDescriptions = value;
                this.RaisePropertyChanged(() => SortDescriptions);
            }
        }

        public IEnumerable SourceCollection
        {
            get { return internalCollection; }
        } 

        private static bool IsItemValidType(object item)
        {
            return item is T;
        }
        
        #endregion

        #region Custom methods

        /// <summary>
        /// Cancels any load in flight and clears the busy flags itself, since that load's
        /// PageChanged will not arrive once its subscription is disposed. totalItemCount is reset
        /// through the field, so no TotalItemCount change is announced. With the list empty and the
        /// total unknown, LoadedLocally returns false for any page, so MoveToPage goes to the
        /// server unless a page change is still flagged.
        /// </summary>
        public void Clear(int page = 0)
        {
            if (pendingQuery != null)
            {
                pendingQuery.Dispose();
                pendingQuery = null;
                IsBusy = false;
                IsPageChanging = false;
            }
            internalCollection.Clear();
            totalItemCount = -1;
            MoveToPage(page);
        }

        /// <summary>
        /// Appends without touching firstPageLoaded, PageIndex or TotalItemCount and raises a Reset
        /// notification; the completion handler of ExecuteQueryInternal uses it to append later
        /// pages.
        /// </summary>
        public void AddRange(IEnumerable<T> newItems)
        {
            internalCollection.AddRange(newItems);
            RaiseCollectionChanged();
        }
        #endregion

        #endregion

        #region IEditableCollectionView



        #region Custom Indexer

        /// <summary>
        /// Needs a public parameterless constructor on T and no add or edit in progress, otherwise
        /// returns null. The new item is only held in CurrentAddItem; the list receives a copy of
        /// it on CommitNew and nothing on CancelNew. CanAddNew still reports false.
        /// </summary>
        public object AddNew()
        {
            if (!IsAddingNew && !IsEditingItem)
            {
                var ctor = typeof(T).GetConstructor(Type.EmptyTypes);
                if (ctor != null)
                {
                    var item = (T) ctor.Invoke(null);
                    if (item != null)
                    {
                        IsAddingNew = true;
                        CurrentAddItem = item;
                        NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtEnd;
                        RaiseCollectionChanged();

                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Appends straight to the merged list, outside any page bookkeeping, and raises a Reset
        /// notification.
        /// </summary>
        public void Add(T item)
        {
            internalCollection.Add(item);
            RaiseCollectionChanged();
        }


        /// <summary>
        /// The index is into the whole merged list, not the current page.
        /// </summary>
        public T ElementAt(int index)
        {
            if (index < 0 || index >= internalCollection.Count)
            {
                throw new IndexOutOfRangeException();
            }
            return internalCollection.ElementAt(index);
        }


        public int IndexOf(T item)
        {
            return item == null ? -1 : internalCollection.IndexOf(item);
        }


        /// <summary>
        /// Counts all loaded items across pages; ItemCount is the paging count.
        /// </summary>
        public int Count
        {
            get { return internalCollection.Count; }
        }

        #endregion

        
        public bool CanAddNew
        {
            get { return false; }
        }

        public bool CanCancelEdit
        {
            get { return false; }
        }

        public bool CanRemove
        {
            get { return false; }
        }

        /// <summary>
        /// Writes the snapshot taken by EditItem back onto the live item at editItemIndex, undoing
        /// edits made directly on that item; members that were null in the snapshot are left as
        /// they are.
        /// </summary>
        public void CancelEdit()
        {
            if (editItemIndex >= 0 && editItemIndex < internalCollection.Count)
            {
                object t = internalCollection[editItemIndex];
                CopyProperties(CurrentEditItem, ref t);
            }
            editItemIndex = -1;
            IsEditingItem = false;
        }

        public void CancelNew()
        {
            CurrentAddItem = null;
            IsAddingNew = false;
        }

        /// <summary>
        /// Edits are made on the live item, so committing only drops the snapshot and raises Reset
        /// so views redraw.
        /// </summary>
        public void CommitEdit()
        {
            CurrentEditItem = null;
            editItemIndex = -1;
            IsEditingItem = false;
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Adds a copy of the pending item, not the instance AddNew returned, at the end of the
        /// merged list; later changes to the returned instance do not reach the list.
        /// </summary>
        public void CommitNew()
        {
            if (CurrentAddItem != null && IsItemValidType(CurrentAddItem))
            {
                var item = (T) CopyItem(CurrentAddItem);
                if (item != null)
                {
                    internalCollection.Add(item);
                }
            }

            CurrentAddItem = null;
            IsAddingNew = false;
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Reads null whenever IsAddingNew is false, even if an item is still stored in the field.
        /// </summary>
        public object CurrentAddItem
        {
            get
            {
                if (IsAddingNew)
                {
                    return currentAddItem;
                }
                return null;
            }
            private set
            {
                currentAddItem = value;
                this.RaisePropertyChanged(() => CurrentAddItem);
            }
        }

        public object CurrentEditItem
        {
            get { return currentEditItem; }
            set
            {
                currentEditItem = value;
                this.RaisePropertyChanged(() => CurrentEditItem);
            }
        }

        /// <summary>
        /// Only starts when nothing is being added or edited and the item is in the list.
        /// CurrentEditItem receives a copy that serves as the snapshot CancelEdit restores from,
        /// while the caller keeps editing the original.
        /// </summary>
        public void EditItem(object item)
        {
            if (!IsAddingNew && !IsEditingItem && !IsEmpty && item != null && IsItemValidType(item))
            {
                var index = internalCollection.IndexOf((T)item);
                if (index >= 0 && index < internalCollection.Count)
                {
                    CurrentEditItem = CopyItem(item);
                    editItemIndex = index;
                    IsEditingItem = true;
                }
            }
        }

        public bool IsAddingNew
        {
            get { return isAddingNew; }
            private set
            {
                isAddingNew = value;
                this.RaisePropertyChanged(() => IsAddingNew);
            }
        }

        public bool IsEditingItem
        {
            get { return isEditingItem; }
            set
            {
                isEditingItem = value;
                this.RaisePropertyChanged(() => IsEditingItem);
            }
        }

        public NewItemPlaceholderPosition NewItemPlaceholderPosition
        {
            get { return newItemPlaceholderPosition; }
            set
            {
                newItemPlaceholderPosition = value;
                this.RaisePropertyChanged(() => NewItemPlaceholderPosition);
            }
        }

        /// <summary>
        /// Null items, items of another type and items not in the list are ignored without error.
        /// </summary>
        public void Remove(object item)
        {
            if (item != null && !IsEmpty && IsItemValidType(item))
            {
                var index = internalCollection.IndexOf((T)item);
                if (index >= 0 && index < internalCollection.Count)
                {
                    RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside the list, as
        /// ObservableCollection does.
        /// </summary>
        public void RemoveAt(int index)
        {
            internalCollection.RemoveAt(index);
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Creates a fresh T with Activator.CreateInstance and copies public members onto it;
        /// returns null for null or non-T input.
        /// </summary>
        private static object CopyItem(object item)
        {
            if (item != null && IsItemValidType(item))
            {
                var result = Activator.CreateInstance(typeof (T));
                CopyProperties(item, ref result);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Shallow copy by reflection: public instance fields of T, then public properties that
        /// have a setter and a getter. Values that are null in source are skipped, so they never
        /// clear a value in destination, and reference-typed members end up shared by both objects.
        /// destination is passed by ref but only mutated, never reassigned.
        /// </summary>
        private static void CopyProperties(object source, ref object destination)
        {
            if (source != null && destination != null && IsItemValidType(source) && IsItemValidType(destination))
            {
                var fields = typeof (T).GetFields(BindingFlags.Public | BindingFlags.Instance);
                foreach (var field in fields)
                {
                    if (field != null)
                    {
                        var value = field.GetValue(source);
                        if (value != null)
                        {
                            field.SetValue(destination, value);
                        }
                    }
                }

                var properties = typeof (T).GetProperties().ToArray();
                foreach (var property in properties)
                {
                    if (property != null && property.GetSetMethod() != null)
                    {
                        // For ordinary properties GetIndexParameters is empty, so this reads the
                        // plain value.
                        var value = property.GetGetMethod() != null
                                        ? property.GetValue(source, property.GetIndexParameters())
                                        : null;
                        if (value != null)
                        {
                            property.SetValue(destination, value, property.GetIndexParameters());
                        }
                    }
                }
            }
        }

        #endregion

        #region Implementation of IPagedCollectionView

        public event EventHandler<EventArgs> PageChanged;

        public event EventHandler<PageChangingEventArgs> PageChanging;

        public bool CanChangePage
        {
            get { return true; }
        }

        /// <summary>
        /// Each assignment moves back to page 0, which may start a server query; the loaded list is
        /// kept, so existing items are re-read under the new size by GetEnumerator and
        /// LoadedLocally.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                this.RaisePropertyChanged(() => PageSize);
                this.RaisePropertyChanged(() => ItemCount);
                MoveToPage(0);
            }
        }

        public bool IsPageChanging
        {
            get { return isPageChanging; }
            private set
            {
                isPageChanging = value;
                this.RaisePropertyChanged(() => IsPageChanging);
            }
        }

        /// <summary>
        /// While the first loaded page is page 0 this is the number of loaded items, e.g. 45; once
        /// loading began at a later page it is PageIndex * PageSize, e.g. PageIndex 3 and PageSize
        /// 20 give 60.
        /// </summary>
        public int ItemCount
        {
            get { return firstPageLoaded != 0 ? PageIndex * PageSize : internalCollection.Count; }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            private set
            {
                pageIndex = value;
                this.RaisePropertyChanged(() => PageIndex);
            }
        }

        /// <summary>
        /// -1 while unknown; ExecuteQueryInternal sets it when a load returns fewer than PageSize +
        /// 1 items.
        /// </summary>
        public int TotalItemCount
        {
            get { return totalItemCount; }
            set
            {
                totalItemCount = value;
                this.RaisePropertyChanged(() => TotalItemCount);
            }
        }


        public bool MoveToFirstPage()
        {
            return MoveToPage(0);
        }

        /// <summary>
        /// Always false; jumping to the end is not supported.
        /// </summary>
        public bool MoveToLastPage()
        {
            return false;
        }

        /// <summary>
        /// No upper bound here; MoveToPage refuses pages at or past a known total.
        /// </summary>
        public bool MoveToNextPage()
        {
            return MoveToPage(PageIndex + 1);
        }

        public bool MoveToPreviousPage()
        {
            return PageIndex > 0 && MoveToPage(PageIndex - 1);
        }

        /// <summary>
        /// Returns false while a page change is flagged. A page already in the merged list is shown
        /// at once and the method returns true, unless the known total ends before it. Otherwise a
        /// server load starts and the result is false, since ExecuteQueryInternal always returns
        /// false; completion is signalled by PageChanged.
        /// </summary>
        public bool MoveToPage(int page)
        {
            if (!IsPageChanging)
            {
                if (LoadedLocally(page))
                {
                    // Example with TotalItemCount 45 and PageSize 20: page 2 starts at item 40,
                    // below 45, and is shown; page 3 would start at 60 and is refused.
                    if (TotalItemCount != -1 && TotalItemCount <= page * PageSize)
                    {
                        return false;
                    }
                    else
                    {
                        PageIndex = page;
                        this.RaisePropertyChanged(() => ItemCount);
                        RaiseCollectionChanged();
                        RaisePageChanged();
                        return true;
                    }

                }

                // load data from server, loading PageSize + 1 elements to know how many items we have in total
                if (ExecuteQueryInternal(page, PageSize))
                {
                   return true;
                }
            }
                
            return false;
        }

        /// <summary>
        /// Pages before firstPageLoaded are never local. With a known positive total every later
        /// page counts as local and MoveToPage does the range check. Otherwise only whole pages
        /// count: with firstPageLoaded 2, 45 items and PageSize 20 there are 45 / 20 = 2 whole
        /// pages, so pages 2 and 3 are local and page 4 is not.
        /// </summary>
        private bool LoadedLocally(int page)
        {
            if (page >= 0 && PageSize > 0)
            {
                if (page < firstPageLoaded)
                {
                    return false;
                }

                if (TotalItemCount > 0)
                {
                    return true;
                }

                var pages = internalCollection.Count/PageSize;
                if (firstPageLoaded >= 0)
                {
                    pages += firstPageLoaded;
                }
                return page != 0 || pages != 0 ? page < pages : false;
            }
            return false;
        }

        /// <summary>
        /// Raising PageChanging first sets IsBusy and IsPageChanging through OnPageChanging, which
        /// blocks further MoveToPage calls until the error or completion handler raises
        /// PageChanged. The event carries the current PageIndex, not the requested page.
        /// </summary>
        internal bool ExecuteQueryInternal(int page, int queryPageSize, bool raiseCollectionChanged = false)
        {
            RaisePageChanging(PageIndex);

            // PageIndex keeps track of the 'current' loaded page
            // firstPageLoaded defines the first loaded page that was loaded

            // The below logic and state makes sure the DataGridCollectionView can be used as sort of an "incremental" source
            // loading more pages (page X + 1, X + 2, ... and X - 1, X - 2, ..."

            // firstPageLoaded indicates what the first loaded page is, however, the above allows us to jump to another page, X + 1
            // i.e. firstPageLoaded being the first loaded page, which was 0, but given a datagrid user adjusting the number of rows to display per page
            // a user may move to a different page, X + 1, due to the row limit including a higher number of rows

            var isLoadingFirstPage = false;
            // An empty list starts a new run at this page, and a page before the run's start has
            // to be prepended rather than appended; both cases move firstPageLoaded before the
            // data arrives.
            if (internalCollection.Count == 0)
            {
                firstPageLoaded = page;
                isLoadingFirstPage = true;
            }
            else if (page < firstPageLoaded)
            {
                firstPageLoaded = page;
                isLoadingFirstPage = true;
            }

            var temp = new List<T>();
            // skip counts whole pages of queryPageSize, e.g. page 3 with 20 skips 60;
            // BuildQueryInternal asks for one item more than queryPageSize.
            var query = BuildQueryInternal(queryPageSize, page*queryPageSize);
            if (query != null)
            {
                // Each received item is buffered in temp and announced through ItemLoaded; the
                // page is merged into the list only on completion.
                pendingQuery = query.Subscribe(item =>
                {
                    temp.Add(item);
                    RaiseItemLoaded(item);
                },
               error =>
               {
                   // Errors are logged; temp is not merged and the completion handler does
                   // not run for this query. PageChanged is raised so later page moves are accepted.
                   var stackTrace = "at DataGridCollectionView.ExecuteQueryInternal(int page, int pageSize, bool raiseCollectionChanged = false)";
                   if (!string.IsNullOrEmpty(error.Message))
                   {
                       stackTrace += "\n" + error.Message;
                   }
                   if (!string.IsNullOrEmpty(error.StackTrace))
                   {
                       stackTrace += "\n" + error.StackTrace;
                   }
                   
                   // The logged text joins the method marker, the error message and its stack
                   // trace on separate lines.
                   log.LogException(LogLevel.Error, stackTrace, error);
                   RaisePageChanged();
               },
               () =>
               {
                   // One item beyond PageSize means more data exists; fewer means this is the last
                   // page and fixes the total, e.g. page 2 with PageSize 20 receiving 13 items
                   // gives TotalItemCount 53.
                   if (temp.Count < PageSize + 1)
                   {
                       TotalItemCount = (page * PageSize) + temp.Count;
                   }
                   else
                   {
                       // The look-ahead item is dropped so that exactly PageSize items are merged.
                       temp.Remove(temp.LastOrDefault());
                   }

                   // When prepending, the new page goes in front of the already loaded pages in a
                   // new collection instance, keeping the list in page order.
                   if (isLoadingFirstPage)
                   {
                       if (internalCollection.Count == 0)
                       {
                           internalCollection = new ObservableCollection<T>(temp);
                       }
                       else
                       {
                           var stored = new List<T>(internalCollection.ToList());
                           internalCollection = new ObservableCollection<T>(temp);
                           internalCollection.AddRange(stored);
                       }
                   }
                   else
                   {
                       AddRange(temp);
                   }


                   // PageIndex changes only once the page is merged; then ItemCount, a Reset
                   // notification, DataLoaded with this page's items and PageChanged, which clears
                   // the busy flags, follow in that order.
                   PageIndex = page;
                   this.RaisePropertyChanged(() => ItemCount);
                   RaiseCollectionChanged();
                   RaiseDataLoaded(temp);
                   RaisePageChanged();
               });
            }

            // we just started QBservable, this is the IsPageChanging, OnPageChanged
            return false;
        }

        /// <summary>
        /// Returns null when take is not positive or the provider gives no query. The extra item
        /// added to take is what the completion handler uses to tell whether more pages exist.
        /// </summary>
        internal IQbservable<T> BuildQueryInternal(int take, int skip)
        {
            if (take > 0)
            {
                // The resource name, division, patient id and filter arguments go to the provider,
                // with JSON as the requested format.
                var query = QueryProvider.WebQbservableContext.Query<T>(resourceName, division, patientId, "application/json", filters);

                if (query != null)
                {
                    var predicate = GetWherePredicate();
                  
                    query = query.Take(take + 1).Skip(skip);
                    if (predicate != null)
                    {
                        query = query.Where(predicate);
                    }

                    if (sortExpression != null)
                    {
                        query = query.OrderBy(sortExpression.PropertyType, sortExpression.Expression, sortExpression.SortDirection);
                    }

                    return query;
                }
                    
            }

            return null;
        }

        /// <summary>
        /// Folds the predicates left to right with PredicateBuilder.And, so [a, b, c] gives
        /// And(And(a, b), c); returns null for an empty list so no Where is applied.
        /// </summary>
        internal Expression<Func<T, bool>> GetWherePredicate()
        {
            if (filterExpressions.Count > 0)
            {
                Expression<Func<T, bool>> result = filterExpressions.First();

                foreach (var filterExpression in filterExpressions.Skip(1))
                {
                    result = PredicateBuilder.And(result, filterExpression);
                }

                return result;
            }

            return null;
        }
        #endregion

        #region From ObservableCollectionView

        private void RaiseCurrentChanged()
        {
            if (CurrentChanged != null)
            {
                CurrentChanged(this, new EventArgs());
            }
        }

        private void RaiseCurrentChanging()
        {
            if (CurrentChanging != null)
            {
                // IsEditingItem is passed as the isCancelable flag of the event arguments.
                CurrentChanging(this, new CurrentChangingEventArgs(IsEditingItem));
            }
        }

        #endregion

        #region From ObservableCollectionViewPageable

        /// <summary>
        /// Handlers include this instance's own OnPageChanging, attached in the constructor.
        /// </summary>
        private void RaisePageChanging(int page)
        {
            if (PageChanging != null)
            {
                PageChanging(this, new PageChangingEventArgs(page));
            }
        }

        private void RaisePageChanged()
        {
            if (PageChanged != null)
            {
                PageChanged(this, new EventArgs());
            }
        }

        #endregion

        #region From ObservableCollectionViewCRUD

        /// <summary>
        /// Raises Add at index 0 when items are given and Reset otherwise; every call in this class
        /// passes none, so consumers always see Reset.
        /// </summary>
        private void RaiseCollectionChanged(IEnumerable newItems = null)
        {
            var args = (newItems == null) 
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset) 
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, 0);

            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
        }

        #endregion



        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <typeparam name="TProperty">The return type of your property.</typeparam>
        /// <param name="propertyExpression">A member expression that returns your property.</param>
        /// <exception cref="ArgumentException">The expression provided was not a member expression.</exception>
        /// <example>
        /// <para>To raise a property changed event you'd call: </para>
        /// <para>RaisePropertyChanged(() => YourPropertyName);</para>
        /// </example>
        protected void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Bodies that are not a plain member access, such as a boxing conversion, are ignored
            // and raise nothing.
            if (propertyExpression.Body.NodeType == ExpressionType.MemberAccess)
            {
                var memberExpression = propertyExpression.Body as MemberExpression;
                if (memberExpression == null)
                {
                    throw new ArgumentException("at DataGridCollectionView.RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)\npropertyExpression is invalid");
                }
                var propertyName = memberExpression.Member.Name;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        #endregion
        #region DataLoaded
        public event DataLoadedEventHandler DataLoaded;
        public event ItemLoadedEventHandler ItemLoaded;
        /// <summary>
        /// Raise events
        /// </summary>
        protected virtual void RaiseDataLoaded(IList newItems)
        {
            if (DataLoaded != null)
                DataLoaded(this, new DataLoadedEventArgs(newItems));
        }

        /// <summary>
        /// Called once per item as it arrives from the query, before the page is merged.
        /// </summary>
        protected virtual void RaiseItemLoaded(T item)
        {
            if (ItemLoaded != null)
                ItemLoaded(this, new ItemLoadedEventArgs(item));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The instance subscribes to its own paging events; within this class only these two
        /// handlers and Clear change IsBusy and IsPageChanging.
        /// </summary>
        private void OnPageChanging(object sender, PageChangingEventArgs e)
        {
            IsBusy = true;
            IsPageChanging = true;
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            IsBusy = false;
            IsPageChanging = false;
        }

        /// <summary>
        /// Detaches the self-subscriptions, cancels any pending load, then clears and nulls the
        /// collections; later calls that read internalCollection, SortDescriptions or
        /// GroupDescriptions hit null, so the instance must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            PageChanging -= OnPageChanging;
            PageChanged -= OnPageChanged;

            if (pendingQuery != null)
            {
                pendingQuery.Dispose();
                pendingQuery = null;
            }

            if (internalCollection != null)
            {
                internalCollection.Clear();
            }
            if (SortDescriptions != null)
            {
                SortDescriptions.Clear();
            }
            if (GroupDescriptions != null)
            {
                GroupDescriptions.Clear();
            }
            internalCollection = null;
            SortDescriptions = null;
            GroupDescriptions = null;
        }

        /// <summary>
        /// Runs the callback on every Dispose call, with no guard against a second call.
        /// </summary>
        internal class DeferRefreshHelper : IDisposable
        {
            private readonly Action callback;

            public DeferRefreshHelper(Action callback)
            {
                this.callback = callback;
            }

            public void Dispose()
            {
                callback();
            }
        }

        #endregion

        #region Implementation of ISortedCollection

        /// <summary>
        /// A null expression removes the ordering; Clear then drops all loaded pages and reloads
        /// page 0 in the new order.
        /// </summary>
        public void Sort(ISortExpression expression)
        {
            sortExpression = expression;
            Clear();
        }

        #endregion 

        #region Implementation of IFilteredCollection

        /// <summary>
        /// Rebuilds the predicate list: the constructor predicate is kept unless any entry has
        /// FilterMode.Override, and entries whose Predicate is not an Expression&lt;Func&lt;T,
        /// bool&gt;&gt; are skipped. A null collection throws from Any, and an empty one leaves
        /// only the constructor predicate. Clear then reloads page 0.
        /// </summary>
        public void FilterData(ICollection<IFilterExpression> expression)
        {
            filterExpressions.Clear();

            if (!expression.Any(x => x.Mode == FilterMode.Override) && wherePredicate != null)
            {
                filterExpressions.Add(wherePredicate);
            }

            foreach (var filterExpression in expression.Select(filterExpression => filterExpression.Predicate as Expression<Func<T, bool>>))
            {
                if (filterExpression != null)
                {
                    filterExpressions.Add(filterExpression);
                }
            }

            Clear();
        }
        #endregion
    }
}
