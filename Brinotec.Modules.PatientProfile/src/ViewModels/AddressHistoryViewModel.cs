/*
 * Loads a patient's address history and demographics and fills three lists for display: address
 * changes, previous communities and PHR access history. Initialize clears the lists and combines
 * two data queries with CombineLatest. On each combined result it sorts every list newest first.
 * IsBusy is set when loading starts and cleared only when the combined stream completes.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Modules.PatientProfile.Models;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddressHistoryViewModel : PatientWorkspaceEditViewModel
    {
        #region Constructors

        /// <summary>
        /// Both lists are created here because Initialize clears them before any data arrives.
        /// </summary>
        public AddressHistoryViewModel()
        {
            AddressHistoryList = new ObservableCollection<PatientAddressHistory>();
            PreviousCommunities = new List<PreviousCommunityModel>();
        }

        #endregion Constructors

        #region Properties (1)

        private ObservableCollection<PatientAddressHistory> _addressHistoryList;

        public ObservableCollection<PatientAddressHistory> AddressHistoryList
        {
            get
            {
                return _addressHistoryList;
            }
            set
            {
                _addressHistoryList = value;
                RaisePropertyChanged(() => AddressHistoryList);
            }
        }

        private List<PreviousCommunityModel> _previousCommunities;

        public List<PreviousCommunityModel> PreviousCommunities
        {
            get
            {
                return _previousCommunities;
            }
            set
            {
                _previousCommunities = value;
                RaisePropertyChanged(() => PreviousCommunities);
            }
        }

        private List<PhrAccess> phrAccessHistory;

        public List<PhrAccess> PhrAccessHistory
        {
            get
            {
                return phrAccessHistory;
            }
            set
            {
                phrAccessHistory = value;
                RaisePropertyChanged(() => PhrAccessHistory);
            }
        }
        #endregion Properties (1)

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            
            var addressHistory = DataQueryService.GetCachedDataItems<PatientAddressHistory>("PatientAddressHistory", PatientId, true, 5);
            var demographics = DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId, false, 5);
            // CombineLatest emits once both queries have produced a value and again whenever
            // either produces another, with address history at index 0 and demographics at index
            // 1.
            var queryItems = Observable.CombineLatest<object>(addressHistory, demographics);
            // The lists are emptied before subscribing; the callback only appends to them, the
            // previous communities as a new list so that a bound view sees them.
            AddressHistoryList.Clear();
            PreviousCommunities.Clear();

            // IsBusy is cleared only in the completion callback, so the view stays busy until both
            // queries have completed.
            queryItems.Subscribe(
                xlist =>
                    {
                        // The casts depend on the order in which the two sources were passed to
                        // CombineLatest.
                        var list = (List<PatientAddressHistory>)xlist[0];
                        // With no address history an empty list is used, so previous
                        // communities and access history are still filled.
                        if (list == null || list.Count <= 0)
                        {
                            list = new List<PatientAddressHistory>();
                        }

                        var prevCommuinty = ((PatientDemographics)xlist[1]).PreviousCommunities;
                        // Example: communities with three different DateMoved values come out with
                        // the most recent move first; a null or empty list becomes an empty one.
                        prevCommuinty = prevCommuinty != null && prevCommuinty.Count > 0
                                            ? prevCommuinty.OrderByDescending(x => x.DateMoved).ToList()
                                            : new List<PreviousCommunityModel>();
                        PreviousCommunities = PreviousCommunities.Concat(prevCommuinty).ToList();

                        // Address changes are sorted by DateChanged, newest first, before being
                        // added to the observable collection.
                        list = list.OrderByDescending(x => x.DateChanged).ToList();
                        AddressHistoryList.AddRange(list);

                        // Access history is sorted by PhrAccessDate, newest first, and replaces
                        // the previous list on each emission instead of being appended to it.
                        PhrAccessHistory = ((PatientDemographics) xlist[1]).PhrAccessHistory.OrderByDescending(x => x.PhrAccessDate).ToList();
                    },
                () =>{IsBusy = false; });
        }
        
    }
}
