using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;

using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.ExtensionMethods;
using FluentDateTime;
using Brinotec.Modules.Scheduling.Messages;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// ScheduleBlockViewModel.  Manages the building of a scheduling block.  Scheduling blocks
    /// allow reserving time in a clinic.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ScheduleBlockViewModel : ScheduleEditViewModelBase
    {
        #region Fields (3)

        private DateTime startDate;
        private DateTime endDate;
        private string clinicId;

        #endregion

        #region Public Properties (3)

        /// <summary>
        /// Gets or sets the clinic id.
        /// </summary>
        /// <value>The clinic id.</value>
        public string ClinicId
        {
            get
            {
                return this.clinicId;
            }

            set
            {
                this.clinicId = value;
                RaisePropertyChanged(() => this.ClinicId);
            }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }

            set
            {
                this.endDate = value;
                RaisePropertyChanged(() => this.EndDate);
                // Changing either date revalidates the block, so start and end are checked as a
                // pair.
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }

            set
            {
                this.startDate = value;
                RaisePropertyChanged(() => this.StartDate);
                Validate();
            }
        }

        #endregion Public Properties

        #region Methods (4)

        /// <summary>
        /// Initializes the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        public override void Initialize(params object[] args)
        {
            // A null argument list leaves the default title unset; an empty array is treated as
            // no slot.
            if (args == null)
            {
                return;
            }

            var slot = args.Length > 0 ? args[0] as Slot : null;

            // Default title, kept when no slot is passed.
            Title = $"Schedule Block";

            if (slot is { })
            {
                var resource = slot.Resources[0];
                Title = $"Schedule Block - {resource.DisplayName}";
                // The clinic id is the part of the resource name before the first hyphen; a name
                // with no hyphen is used whole.
                ClinicId = resource.ResourceName.Split(new[] { '-' })[0];
                // Start and end come from the slot that was clicked, each setter triggering
                // validation.
                StartDate = slot.Start;
                EndDate = slot.End;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Schedule Block";
        }

        /// <summary>
        /// Handles the logic for saving the schedule block.
        /// </summary>
        /// <param name="obj">The obj.</param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            IsBusy = true;
            // The week bounds run from the Sunday before the start to the Saturday after the end,
            // so a Tuesday-to-Thursday block covers Sunday through Saturday of that week.
            AddAvailabilityTemporaryBlock args = new()
            {
                ClinicId = ClinicId,
                StartOfBlockDateTime = StartDate,
                EndOfBlockDateTime = EndDate,
                WeekStartDateTime = StartDate.StartOfWeek(DayOfWeek.Sunday),
                WeekEndDateTime = EndDate.EndOfWeek(DayOfWeek.Saturday)
            };

            MessageService.Execute(args).Subscribe(
                result =>
                {
                    IsBusy = false;
                    // Only the first response is inspected; its code is looked up as the key of a
                    // localized error string.
                    if (result[0].ResponseType != ResponseType.Success)
                    {
                        var errorcode = result[0].ResponseCode;
                        WorkspaceService.ShowError(ToString(),
                            Resources.SchedulingErrorStrings.ResourceManager.GetString(errorcode));
                    }

                    // The popup closes on success and on failure alike; closing is marshalled to
                    // the UI thread because the reply may arrive on another thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                });
        }

        /// <summary>
        /// Handles the logic for a cancel.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            // Cancelling closes the popup without sending anything.
            PopupUseCaseService.CloseChildUseCase(this);
        }

        #endregion Methods
    }
}
