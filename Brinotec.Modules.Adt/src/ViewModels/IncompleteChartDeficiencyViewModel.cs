using System;
using System.Collections.Generic;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// One deficiency (provider + chart deficiency) of an incomplete chart, new or loaded from the
    /// chart's providers; the chart editor sends AddDeficiencyToIncompleteChart for a new one and
    /// ChangeIncompleteChartDeficiency for a changed one.
    /// </summary>
    public class IncompleteChartDeficiencyViewModel : ValidatingViewModel
    {
        private string id;
        private Person selectedProvider;
        private ChartDeficiency selectedChartDeficiency;
        private DateTime? dateDelinquent;
        private DateTime? dateResolved;
        private DateTime? dateDeleted;
        private string deleteReason;
        private string comments;

        public IncompleteChartDeficiencyViewModel()
        {
            Validator = new IncompleteChartDeficiencyViewModelValidator();
            Providers = new List<IncompleteChartProvider>();
        }

        /// <summary>
        /// The chart entry this row was loaded from (null for a new one).
        /// </summary>
        public IncompleteChartProvider IncompleteChartProvider { get; set; }

        /// <summary>
        /// The entry the edit began from; a new row that matches it is no duplicate.
        /// </summary>
        public IncompleteChartProvider StartingDeficiency { get; set; }

        /// <summary>
        /// The chart's entries, against which duplicates are checked.
        /// </summary>
        public List<IncompleteChartProvider> Providers { get; set; }

        /// <summary>
        /// True once any field was changed after BeginTracking.
        /// </summary>
        public bool Changed { get; private set; }

        public bool Valid { get { return Validate(); } }

        public string Id
        {
            get { return id; }
            set { id = value; RaisePropertyChanged(() => Id); }
        }

        public Person SelectedProvider
        {
            get { return selectedProvider; }
            set { selectedProvider = value; OnChanged(() => SelectedProvider); }
        }

        public ChartDeficiency SelectedChartDeficiency
        {
            get { return selectedChartDeficiency; }
            set { selectedChartDeficiency = value; OnChanged(() => SelectedChartDeficiency); }
        }

        public DateTime? DateDelinquent
        {
            get { return dateDelinquent; }
            set { dateDelinquent = value; OnChanged(() => DateDelinquent); }
        }

        public DateTime? DateResolved
        {
            get { return dateResolved; }
            set { dateResolved = value; OnChanged(() => DateResolved); }
        }

        public DateTime? DateDeleted
        {
            get { return dateDeleted; }
            set { dateDeleted = value; OnChanged(() => DateDeleted); }
        }

        public string DeleteReason
        {
            get { return deleteReason; }
            set { deleteReason = value; OnChanged(() => DeleteReason); }
        }

        public string Comments
        {
            get { return comments; }
            set { comments = value; OnChanged(() => Comments); }
        }

        public bool IsNew
        {
            get { return string.IsNullOrWhiteSpace(Id); }
        }

        public void BeginTracking()
        {
            BeginDirtyTracking();
            tracking = true;
        }

        private bool tracking;

        private void OnChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            RaisePropertyChanged(property);
            if (tracking)
            {
                Changed = true;
                Validate();
            }
        }
    }
}
