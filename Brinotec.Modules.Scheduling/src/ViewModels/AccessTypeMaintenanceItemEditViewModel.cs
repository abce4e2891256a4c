/*
 * Backs the full-page editor for one access type. Initialize either loads the type named by the
 * AccessTypeId navigation parameter and maps it onto these properties, or leaves them empty for a
 * new type. Dirty tracking starts only after that, so the loaded values do not count as edits. The
 * default command then sends AddAccessType when AccessTypeId is still 0, or ChangeAccessType
 * otherwise. On success it announces the change through the event aggregator and navigates back;
 * on failure it shows the localized error for the response code.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using AutoMapper;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Edits one access type (navigation parameter AccessTypeId; GET AccessType/{id}) or adds a
    /// new one: ChangeAccessType or AddAccessType.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AccessTypeMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
    {
        private long accessTypeId;
        private string name;
        private bool inactive;
        private bool preventAccess;
        private int r;
        private int g;
        private int b;

        public AccessTypeMaintenanceItemEditViewModel()
        {
            // The validator is set in the constructor because the Name setter runs validation on
            // every change, even during the initial mapping.
            Validator = new AccessTypeMaintenanceItemEditViewModelValidator();
        }

        public long AccessTypeId
        {
            get { return accessTypeId; }
            set { accessTypeId = value; RaisePropertyChanged(() => AccessTypeId); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(() => Name); Validate(); }
        }

        public bool Inactive
        {
            get { return inactive; }
            set { inactive = value; RaisePropertyChanged(() => Inactive); }
        }

        public bool PreventAccess
        {
            get { return preventAccess; }
            set { preventAccess = value; RaisePropertyChanged(() => PreventAccess); }
        }

        public int R
        {
            get { return r; }
            // R, G and B each also raise Color, so a binding to the combined colour follows edits
            // of any single channel.
            set { r = value; RaisePropertyChanged(() => R); RaisePropertyChanged(() => Color); }
        }

        public int G
        {
            get { return g; }
            set { g = value; RaisePropertyChanged(() => G); RaisePropertyChanged(() => Color); }
        }

        public int B
        {
            get { return b; }
            set { b = value; RaisePropertyChanged(() => B); RaisePropertyChanged(() => Color); }
        }

        /// <summary>
        /// The colour the schedule draws the type's blocks in; setting it sets R, G and B.
        /// </summary>
        public Color Color
        {
            // Alpha is always 255. In the default unchecked context a channel outside 0–255 is cut
            // to its low byte: 300 becomes 44.
            get { return Color.FromArgb(255, (byte)R, (byte)G, (byte)B); }
            set { Mapper.Map(value, this); }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            var id = navigationContext.Parameters["AccessTypeId"];
            // No id means a new access type: nothing is loaded and dirty tracking begins at once,
            // with AccessTypeId left at 0.
            if (string.IsNullOrEmpty(id))
            {
                BeginDirtyTracking();
                return;
            }

            // IsBusy is cleared only in the completion handler, so the view stays busy until the
            // whole load has finished.
            IsBusy = true;
            // The loaded type is mapped straight onto this view model; dirty tracking begins on
            // completion, after the mapping, so the page opens clean.
            DataQueryService.GetDataItem<AccessType>("AccessType", id, true).Subscribe(
                x => Mapper.Map(x, this),
                () =>
                    {
                        IsBusy = false;
                        BeginDirtyTracking();
                    });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits nothing is sent. KeepAlive is cleared before GoBack so the region does
            // not keep this instance for reuse.
            if (!IsDirty)
            {
                KeepAlive = false;
                GoBack();
                return;
            }

            if (!Validate())
            {
                return;
            }

            // AccessTypeId 0 is the marker for a type not yet saved, whether the page was opened
            // without an id or the id never loaded.
            IMessage message = AccessTypeId == 0
                                   ? (IMessage)Mapper.Map(this, new AddAccessType())
                                   : Mapper.Map(this, new ChangeAccessType());

            MessageService.Execute(message).Subscribe(x =>
                {
                    // Only the first response is read. A success tells other maintenance lists
                    // through TableMaintenanceItemChangedEvent that they may need refreshing.
                    if (x[0].ResponseType == ResponseType.Success)
                    {
                        EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                        KeepAlive = false;
                        GoBack();
                    }
                    else
                    {
                        // The error text is looked up by the response code in the scheduling error
                        // resources, with ToString as the dialog title.
                        RaiseErrorNotification(ToString(), SchedulingErrorStrings.ResourceManager.GetString(x[0].ResponseCode));
                    }

                    // Completed after both outcomes, so the default command is released whether
                    // the save succeeded or not.
                    DefaultCommandCompletedObserver.OnCompleted();
                });
        }

        public override string ToString()
        {
            // Used as the title of error notifications.
            return "Access Type";
        }
    }
}
