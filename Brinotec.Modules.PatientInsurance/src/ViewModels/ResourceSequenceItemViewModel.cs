/*
 * Holds one resource sequence entry, its category id and the effective date of priority, for
 * editing on top of EditViewModel. Each setter stores the value, raises change notification and
 * then runs validation. Valid and Dirty expose the base class's validation and dirty state for
 * callers that check the entry before saving.
 */
using System;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.PatientInsurance.Models;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class ResourceSequenceItemViewModel : EditViewModel
    {
        private string categoryId;
        private DateTime effectiveDateOfPriority;
        #region Constructors

        public ResourceSequenceItemViewModel()
        {
        }

        #endregion
        /// <summary>
        /// Only passes through to the base BeginDirtyTracking, so Dirty reports whatever IsDirty
        /// the base class tracks from this point.
        /// </summary>
        public void BeginTracking()
        {
            BeginDirtyTracking();
        }

        /// <summary>
        /// Runs Validate again on every read rather than caching, so each check reflects the
        /// current values.
        /// </summary>
        public bool Valid
        {
            get
            {
                return Validate();
            }
        }

        public bool Dirty
        {
            get
            {
                return IsDirty;
            }
        }

        public string CategoryId
        {
            get
            {
                return this.categoryId;
            }
            set
            {
                // Stores and notifies before validating, so validation sees the new value.
                this.categoryId = value;
                this.RaisePropertyChanged(() => this.CategoryId);

                // The result is discarded here, and callers read Valid to get the outcome.
                this.Validate();
            }
        }

        public DateTime EffectiveDateOfPriority
        {
            get
            {
                return this.effectiveDateOfPriority;
            }
            set
            {
                this.effectiveDateOfPriority = value;
                this.RaisePropertyChanged(() => this.EffectiveDateOfPriority);

                // Same order as CategoryId: store, notify, then validate the new date.
                this.Validate();
            }
        }

        /// <summary>
        /// The entry's coverage type, policy number and policy holder, which the validator requires.
        /// </summary>
        public string CoverageType { get; set; }

        public string PolicyNumber { get; set; }

        public string PolicyHolder { get; set; }
    }
}
