/*
 * In-memory version of the filtered collection: items come from a supplied sequence instead of a
 * server query. FilterData replaces the predicate list, GetWherePredicate joins the predicates
 * with And, and DoFilterData applies the result to the private source list. IsBusy and DataLoaded
 * follow the same property and event pattern as the server-backed version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Util;
using NLog;

namespace Brinotec.Client.Infrastructure
{
    public partial class FilteredObservableCollectionLocal<T> : ObservableCollection<T>, IFilteredCollection, INotifyPropertyChanged, INotifyDataLoaded, IBusyIndication
    {
        #region - Variables -
        private readonly List<Expression<Func<T, bool>>> filterExpressions;
        /// <summary>
        /// Holds all source items; the collection itself shows only the items that pass the current
        /// filters.
        /// </summary>
        private readonly List<T> innerCollection;
        private readonly Logger log;

        private bool isBusy;

        #endregion

        #region - Constructor -

        /// <summary>
        /// Starts with an empty source list. Nothing becomes visible until Reset supplies items and
        /// FilterData runs.
        /// </summary>
        public FilteredObservableCollectionLocal()
        {
            filterExpressions = new List<Expression<Func<T, bool>>>();
            innerCollection = new List<T>();
        }

        public FilteredObservableCollectionLocal(IEnumerable<T> collection)
        {
            filterExpressions = new List<Expression<Func<T, bool>>>();
            // Copies the sequence, so later changes to the caller's collection do not reach this
            // list. A null argument throws.
            innerCollection = new List<T>(collection);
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

            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        #endregion

        /// <summary>
        /// There is no base predicate here, so FilterMode.Override has no effect. Predicates that
        /// are not Expression&lt;Func&lt;T, bool&gt;&gt; are skipped.
        /// </summary>
        public void FilterData(ICollection<IFilterExpression> expression)
        {
            filterExpressions.Clear();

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
        /// Replaces only the source list and does not refilter. The visible items stay as they were
        /// until FilterData is called again.
        /// </summary>
        public void Reset(IEnumerable<T> collection)
        {
            innerCollection.Clear();
            innerCollection.AddRange(collection);
        }

        /// <summary>
        /// Left fold with And: filters A and B give And(A, B), a single filter is returned as is,
        /// and an empty list gives null.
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

        #endregion

        #region - INotifyPropertyChanged -
        /// <summary>
        /// Re-exposes ObservableCollection's protected PropertyChanged as a public event.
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
            // Lambdas that are not a direct member access raise nothing.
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
            // Does nothing when no handler is attached.
            if (DataLoaded != null)
            {
                DataLoaded(this, new DataLoadedEventArgs(newItems));
            }
        }
    }
}
