/*
 * Holds the fields of a short survey edit form. After each survey field changes, the setter raises
 * a change notification and then revalidates the whole view model. The constructor attaches the
 * validator and fixes the two dates before dirty tracking begins. ID, MinDate and TodayDate are
 * the settable members that never trigger validation.
 */
using System;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class MspShortSurveyViewModel : EditViewModel
    {
        private string id;
        private DateTime dateSurveyGiven;
        private DateTime? signatureDate;
        private bool? isMspPatient;
        private string medicareSecondaryReasonId;
        private Person completedBy;

        public MspShortSurveyViewModel()
        {
            Validator = new MspShortSurveyViewModelValidator();
            
            // Both dates are fixed once at construction, so TodayDate keeps the creation day even
            // if the view model lives past midnight.
            MinDate = new DateTime(1870, 12, 31);
            TodayDate = DateTime.Today;
            
            // Called last, so the validator and date assignments above happen before tracking
            // starts.
            BeginDirtyTracking();
        } 
        
        public string ID
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged(() => ID);
            }
        }
        /// <summary>
        /// Returns the outcome of Validate to callers, whereas the setters discard it.
        /// </summary>
        public bool IsViewModelValid()
        {
            return Validate();
        }

        public DateTime DateSurveyGiven
        {
            get { return dateSurveyGiven; }
            set
            {
                dateSurveyGiven = value;
                RaisePropertyChanged(() => DateSurveyGiven);
                
                // Validation runs after the notification. The result is ignored here; callers read
                // it through IsViewModelValid.
                Validate();
            }
        }

        public DateTime? SignatureDate
        {
            get { return signatureDate; }
            set
            {
                signatureDate = value;
                RaisePropertyChanged(() => SignatureDate);
                
                Validate();
            }
        }

        public bool? IsMspPatient
        {
            get { return isMspPatient; }
            set
            {
                isMspPatient = value;
                RaisePropertyChanged(() => IsMspPatient);
                
                Validate();
            }
        }

        public string MedicareSecondaryReasonId
        {
            get { return medicareSecondaryReasonId; }
            set
            {
                medicareSecondaryReasonId = value;
                RaisePropertyChanged(() => MedicareSecondaryReasonId);
                
                Validate();
            }
        }
        
        public Person CompletedBy
        {
            get { return completedBy; }
            set
            {
                completedBy = value;
                RaisePropertyChanged(() => CompletedBy);

                Validate();
            }
        }

        /// <summary>
        /// Plain auto-properties: setting them raises no notification and runs no validation.
        /// </summary>
        public DateTime MinDate { get; set; }
        public DateTime TodayDate { get; set; }    
    }
}
