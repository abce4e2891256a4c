/*
 * Observable collection that streams items of T from a named server resource into a private
 * buffer, then exposes the filtered subset. Loading starts in the constructor and sets IsBusy
 * until the stream completes or fails. FilterData rebuilds the filter list, which
 * GetWherePredicate folds into one predicate. DoFilterData then applies it to the buffer.
 * PropertyChanged is made public so bindings can watch IsBusy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Util;
using NLog;
using QueryProvider;

namespace Brinotec.Client.Infrastructure
{
    public partial class FilteredObservableCollection<T> : ObservableCollection<T>, IFilteredCollection, INotifyPropertyChanged, INotifyDataLoaded, IBusyIndication
    {
        #region - Variables -
        /// <summary>
        /// Current predicates, combined with And in list order by GetWherePredicate.
        /// </summary>
        private readonly List<Expression<Func<T, bool>>> filterExpressions;
        /// <summary>
        /// Base predicate from the constructor, kept apart so FilterData can add it back after
        /// clearing the list.
        /// </summary>
        private readonly Expression<Func<T, bool>> wherePredicate;
        /// <summary>
        /// Every item received from the server, unfiltered; the collection itself holds only what
        /// passes the filters.
        /// </summary>
        private readonly ICollection<T> innerCollection;
        private readonly object[] filters;
        private readonly string resourceName;
        private readonly long division;
        private readonly string patientId;
        private readonly Logger log;

        private bool isBusy;

        #endregion

        #region - Constructor -

        public FilteredObservableCollection(string resourceName,
                                            long division,
                                            Expression<Func<T, bool>> predicate = null,
                                            params object[] filters)
        {
            // Both null and an empty name throw, and the exception carries no parameter name.
            if (string.IsNullOrEmpty(resourceName))
            {
                throw new ArgumentNullException();
            }

            this.resourceName = resourceName;
            log = LogManager.GetCurrentClassLogger();

            filterExpressions = new List<Expression<Func<T, bool>>>();
            wherePredicate = predicate;
            if (predicate != null)
            {
                filterExpressions.Add(predicate);
            }
            this.filters = filters;
            innerCollection = new Collection<T>();
            this.division = division;
            
            // Loading starts before the constructor returns, so IsBusy is already true when a
            // caller first reads it.
            LoadData();
        }

        #endregion

        #region - Public Method -

        #region - IsBusy -

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }

            // Raises PropertyChanged on every set, even when the value does not change.
            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the filters from scratch on each call. If any expression has
        /// FilterMode.Override, the constructor predicate is left out. Expressions whose Predicate
        /// is not an Expression&lt;Func&lt;T, bool&gt;&gt; are skipped silently. A null collection
        /// throws from Any.
        /// </summary>
        public void FilterData(ICollection<IFilterExpression> expression)
        {
            filterExpressions.Clear();

            if (!expression.Any(x => x.Mode == FilterMode.Override) && (wherePredicate != null))
            {
                filterExpressions.Add(wherePredicate);    
            }

            foreach (var filterExpression in from filterExpression in expression
                                             let predicate = filterExpression.Predicate as Expression<Func<T, bool>>
                                             where predicate != null
                                             select predicate)
            {
                filterExpressions.Add(filterExpression);    
            }

            DoFilterData();
        }

        /// <summary>
        /// Folds the filters left to right. For three filters A, B and C the result is And(And(A,
        /// B), C). With no filters it returns null.
        /// </summary>
        private Expression<Func<T, bool>> GetWherePredicate()
        {
            if (filterExpressions.Count > 0)
            {
                var firstFilter = filterExpressions.First();
                var predicate = filterExpressions.Skip(1).Aggregate(
                    firstFilter,
                    (current, filterExpression) =>
                        current.And(filterExpression));   

                return predicate;
            }

            return null;
        }

        /// <summary>
        /// Clears the buffer and subscribes to the query stream. Each item is appended as it
        /// arrives, and both completion and error clear IsBusy and run DoFilterData. On error, the
        /// items received so far are still filtered and shown.
        /// </summary>
        private void LoadData()
        {
            IsBusy = true;
            innerCollection.Clear();

            // The query uses patientId, which no shown code assigns.
            var dataProvider = WebQbservableContext.Query<T>(resourceName, division, patientId, "application/json", filters);

            if (dataProvider != null)
            {
                dataProvider.Subscribe(
                    x => innerCollection.Add(x),
                    error =>
                    {
                        string msg = string.Format("at DataGridCollectionView.ExecuteQueryInternal(int page, int pageSize, bool raiseCollectionChanged = false)");

                        if (!String.IsNullOrEmpty(error.Message))
                        {
                            msg += "\n" + error.Message;
                        }

                        if (!String.IsNullOrEmpty(error.StackTrace))
                        {
                            msg += "\n" + error.StackTrace;
                        }

                        log.LogException(LogLevel.Error, msg, error);

                        IsBusy = false;
                        DoFilterData();
                    },
                    () =>
                    {
                        IsBusy = false;
                        DoFilterData();
                    });
            }
        }

        #endregion

        #region - INotifyPropertyChanged -
        /// <summary>
        /// ObservableCollection declares PropertyChanged as protected. This public event forwards
        /// to it so callers can subscribe directly without the interface cast.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        /// <summary>
        /// Raise PropertyChanged event for specified property
        /// </summary>
        /// <typeparam name="TProperty">
        /// Type of property
        /// </typeparam>
        /// <param name="propertyExpression">
        /// Property expression
        /// </param>
        protected void RaisePropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Only bodies that are a plain member access raise the event. Any other lambda shape
            // is ignored silently. For () => IsBusy the name sent is "IsBusy".
            if (propertyExpression.Body.NodeType == ExpressionType.MemberAccess)
            {
                var propertyName = (propertyExpression.Body as MemberExpression).Member.Name;
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public event DataLoadedEventHandler DataLoaded;

        /// <summary>
        /// Raise DataLoaded event
        /// </summary>
        /// <param name="newItems"></param>
        protected virtual void RaiseDataLoaded(IList newItems)
        {
            // With no subscribers nothing is raised.
            if (DataLoaded != null)
            {
                DataLoaded(this, new DataLoadedEventArgs(newItems));
            }
        }
    }
}
