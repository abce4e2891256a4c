using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// ViewModel for Chart Deficiency detail info.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ChartDeficiencyMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
    {
        /// <summary>
        /// Holder for the list of groups.
        /// </summary>
        private List<ReferenceData> groupList;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartDeficiencyMaintenanceItemEditViewModel" /> class.
        /// </summary>
        public ChartDeficiencyMaintenanceItemEditViewModel()
        {
            // The validator is created per instance, and the property setters below run it on
            // every change.
            Validator = new ChartDeficiencyMaintenanceItemEditViewModelValidator();
        }

        #region Properties

        /// <summary>
        /// A list of Groups.
        /// </summary>
        public List<ReferenceData> GroupList
        {
            get { return groupList; }
            set
            {
                groupList = value;
                RaisePropertyChanged(() => GroupList);
            }
        }

        /// <summary>
        /// Gets or sets the chart deficiency.
        /// </summary>
        /// <value>
        /// The chart deficiency.
        /// </value>
        public ChartDeficiency ChartDeficiency
        {
            set
            {
                if (value != null)
                {
                    // AutoMapper copies the entity's fields onto this view model, so each mapped
                    // setter also raises change notification and validates. A null value leaves
                    // the current fields untouched.
                    AutoMapper.Mapper.Map(value, this);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Edit / Update Chart Deficiency";
        }

        /// <summary>
        /// Performs any setup after the view model instance is loaded, and before the view is loaded.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <remarks>It is also recommended that any subscriptions created here be disposed of in
        /// Dispose().</remarks>
        public override void Initialize(NavigationContext navigationContext)
        {
            // IsBusy stays true until the observable below completes. If it never completes, the
            // view stays busy.
            IsBusy = true;

            // Get the chart deficiency id from navigation context.
            string navChartDeficiencyId = navigationContext.Parameters["ChartDeficiencyId"];

            if (!string.IsNullOrWhiteSpace(navChartDeficiencyId))
            {
                // Convert.ToInt64 throws on a non-numeric parameter. A missing or blank id leaves
                // ChartDeficiencyId at its current value, zero for a new instance, which means add
                // mode.
                ChartDeficiencyId = Convert.ToInt64(navChartDeficiencyId);
            }

            // A nonzero id means edit mode: load the entity and the group list together. Zero
            // means add mode, where only groups load.
            if (ChartDeficiencyId != 0)
            {
                // The arguments true and 5 are passed to GetDataItem as they stand.
                var chartDeficiency = DataQueryService.GetDataItem<ChartDeficiency>(
                    "ChartDeficiency", ChartDeficiencyId.ToString(), true, 5);

                // Observe Chart Deficiency Group and chart Deficiency.
                Observable.CombineLatest<object>(Ref.ChartDeficiencyGrouping, chartDeficiency)
                   .Subscribe(
                   xlist =>
                   {
                       // CombineLatest yields values in source order, so index 0 is the group list
                       // and index 1 is the deficiency. Reordering the sources would break these
                       // casts.
                       GroupList = (List<ReferenceData>)xlist[0];

                       // The entity is mapped first, then GroupId is set from Grouping, so this
                       // value wins over anything the mapping put there.
                       ChartDeficiency = (ChartDeficiency)xlist[1];
                       GroupId = ((ChartDeficiency)xlist[1]).Grouping;
                   },
                   () =>
                   {
                       // Done initializing.
                       IsBusy = false;

                       // Begin DirtyState monitoring and reset validation.
                       BeginDirtyTracking();

                       // Set the focus on the first field.
                       SetSecondaryFocus = false;
                       // Dirty tracking begins only after all data is loaded, so the initial
                       // mapping does not count as a user edit.
                       SetDefaultFocus = true;
                   });
            }
            else
            {
                Ref.ChartDeficiencyGrouping.Subscribe(
                        x =>
                        {
                            // ToList copies the sequence, so GroupList is a List instance separate
                            // from the source.
                            GroupList = x.ToList();
                        },
                        () =>
                        {
                            // Done initializing.
                            IsBusy = false;

                            // Begin DirtyState monitoring and reset validation.
                            BeginDirtyTracking();

                            // Set the focus on the first field.
                            SetSecondaryFocus = false;
                            // Add mode ends the same way as edit mode, so both start dirty
                            // tracking from a loaded state.
                            SetDefaultFocus = true;
                        });
            }
        }

        /// <summary>
        /// Executes the default command. 
        /// </summary>
        /// <param name="obj">The object.</param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With nothing changed, the view closes without sending a message.
            if (!IsDirty)
            {
                // DO NOT REMOVE THIS!  Very important or bad juju can happen!
                KeepAlive = false;
                // KeepAlive is cleared before GoBack so the region drops this instance instead of
                // reusing it.
                GoBack();
                return;
            }

            // Validate
            if (!Validate())
            {
                // On failed validation nothing is sent and the view stays open.
                return;
            }

            // Send up the message.
            var messages = new List<IMessage>();
            // A nonzero id sends a change message, and zero sends an add message.
            if (ChartDeficiencyId != 0)
            {
                var message = new ChangeChartDeficiency();
                AutoMapper.Mapper.Map(this, message);
                messages.Add(message);
            }
            else
            {
                var message = new AddChartDeficiency();
                AutoMapper.Mapper.Map(this, message);
                messages.Add(message);
            }
            // One message is always added above, so this return is never reached.
            if (messages.Count == 0)
            {
                return;
            }

            // One message is sent, so only the first response is examined.
            var responseMessage = MessageService.Execute(messages.ToArray());
            responseMessage.Subscribe(
                x =>
                {
                    // Only on success are listeners told the table changed and the view closed.
                    // Otherwise the view stays open with its edits.
                    if (x[0].ResponseType == ResponseType.success)
                    {
                        EventAggregator.Publish(new TableMaintenanceItemChangedEvent());

                        // DO NOT REMOVE THIS!  Very important or bad juju can happen!
                        KeepAlive = false;
                        GoBack();
                    }
                    else
                    {
                        // The response code is looked up as a resource key. An unknown code gives
                        // a null message text.
                        RaiseErrorNotification(ToString(),
                                               AdtErrorStrings.ResourceManager.GetString(x[0].ResponseCode), null);
                    }
                });

        }

        #region Properties
        /// <summary>
        /// Holder for the value of MessageId.
        /// </summary>
        private string _MessageId;
        /// <summary>
        /// Message id.
        /// </summary>
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                // Every property setter revalidates immediately, so the AutoMapper mapping in
                // ChartDeficiency triggers one validation per field it sets.
                Validate();
            }
        }
        /// <summary>
        /// Holder for the value of ChartDeficiencyId.
        /// </summary>
        private long _ChartDeficiencyId;
        /// <summary>
        /// Chart deficiency id.
        /// </summary>
        public long ChartDeficiencyId
        {
            get { return _ChartDeficiencyId; }
            set
            {
                _ChartDeficiencyId = value;
                RaisePropertyChanged(() => ChartDeficiencyId);
                Validate();
            }
        }
        /// <summary>
        /// Holder for the value of Name.
        /// </summary>
        private string _Name;
        /// <summary>
        /// Chart deficiency name.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
                Validate();
            }
        }
        /// <summary>
        /// Holder for the value of Synonym.
        /// </summary>
        private string _Synonym;
        /// <summary>
        /// Synonym.
        /// </summary>
        public string Synonym
        {
            get { return _Synonym; }
            set
            {
                _Synonym = value;
                RaisePropertyChanged(() => Synonym);
                Validate();
            }
        }
        /// <summary>
        /// Holder for the value of GroupId.
        /// </summary>
        private string _GroupId;
        /// <summary>
        /// Group id.
        /// </summary>
        public string GroupId
        {
            get { return _GroupId; }
            set
            {
                _GroupId = value;
                RaisePropertyChanged(() => GroupId);
                Validate();
            }
        }
        /// <summary>
        /// Holder for the value of Active.
        /// </summary>
        private bool? _Active;
        /// <summary>
        /// Chart deficiency active.
        /// </summary>
        public bool? Active
        {
            get { return _Active; }
            set
            {
                _Active = value;
                RaisePropertyChanged(() => Active);
                Validate();
            }
        }
        #endregion
    }   
}
