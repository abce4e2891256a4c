/*
 * A bindable record of one chart action, holding its type, label, date and the person who took it.
 * Each notifying setter stores the value and then raises a property-changed notification through
 * Prism's NotificationObject, so bound views refresh.
 */
using System;

using Brinotec.Common.Models;

using Microsoft.Practices.Prism.ViewModel;

namespace Brinotec.Modules.Adt.ViewModels
{
    public class ChartAction : NotificationObject
    {
        private string actionLabel;
        private DateTime actionDate;
        private bool showActionBy;
        private string actionByLabel;
        private Person actionBy;

        public ChartAction()
        {
            // Set through the property so a notification fires; the field would already be false
            // by default.
            ShowActionBy = false;
        }

        /// <summary>
        /// Plain auto-property with no notification, so changing it after binding does not refresh
        /// views.
        /// </summary>
        public ChartActionType ActionType { get; set; }

        public string ActionLabel
        {
            get
            {
                return actionLabel;
            }

            set
            {
                actionLabel = value;
                // The lambda form lets Prism read the property name from the expression instead of
                // from a string literal.
                RaisePropertyChanged(() => ActionLabel);
            }
        }

        public DateTime ActionDate
        {
            get
            {
                return actionDate;
            }

            set
            {
                actionDate = value;
                RaisePropertyChanged(() => ActionDate);
            }
        }

        public bool ShowActionBy
        {
            get
            {
                return showActionBy;
            }

            set
            {
                showActionBy = value;
                RaisePropertyChanged(() => ShowActionBy);
            }
        }

        public string ActionByLabel
        {
            get
            {
                return actionByLabel;
            }

            set
            {
                actionByLabel = value;
                RaisePropertyChanged(() => ActionByLabel);
            }
        }

        public Person ActionBy
        {
            get
            {
                return actionBy;
            }

            set
            {
                actionBy = value;
                RaisePropertyChanged(() => ActionBy);
            }
        }
    }
}
