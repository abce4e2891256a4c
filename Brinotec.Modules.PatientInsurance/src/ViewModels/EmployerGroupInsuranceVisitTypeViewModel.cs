/*
 * Holds the editable values for one employer-group insurance visit-type entry: a visit type id,
 * its group number, a record id and a flag for whether group numbers vary by visit type, along
 * with a list of visit types. Each value setter stores its field, raises a change notification and
 * then reruns validation through the base class. Dirty and Valid pass the base class's tracking
 * and validation results to callers, and BeginTracking starts the base class's dirty tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Validators;
using FluentValidation;
using Brinotec.Client.Infrastructure;


namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    public class EmployerGroupInsuranceVisitTypeViewModel : EditViewModel
    {
        private bool groupNumbersVaryByVisitType;
        private List<VisitType> visitTypeList;
        private string employerGroupInsuranceVisitTypeId;
        private Nullable<long> visitTypeId;
        private string visitTypeGroupNumber;


        public EmployerGroupInsuranceVisitTypeViewModel()
        {
            // Every Validate call in the setters, and every read of Valid, runs against this
            // validator.
            this.Validator = new EmployerGroupInsranceVisitTypeViewModelValidator();
        }

        public bool Dirty { get { return base.IsDirty;} }
        /// <summary>
        /// Each read reruns validation instead of returning a stored result.
        /// </summary>
        public bool Valid { get { return base.Validate(); } }

        public void BeginTracking()
        {
            BeginDirtyTracking();
        }


        public bool GroupNumbersVaryByVisitType
        {
            get { return groupNumbersVaryByVisitType; }
            set
            {
                this.groupNumbersVaryByVisitType = value;
                RaisePropertyChanged(() => this.GroupNumbersVaryByVisitType);
                Validate();
            }
        }

        public List<VisitType> VisitTypeList
        {
            get { return visitTypeList; }
            // Unlike the other setters, this one does not call Validate, so replacing the list
            // leaves the validation state as it was.
            set
            {
                this.visitTypeList = value;
                RaisePropertyChanged(() => this.VisitTypeList);
                
            }
        }


        public string EmployerGroupInsuranceVisitTypeId
        {
            get { return employerGroupInsuranceVisitTypeId; }
            set
            {
                this.employerGroupInsuranceVisitTypeId = value;
                RaisePropertyChanged(() => this.EmployerGroupInsuranceVisitTypeId);
                Validate();
            }
        }

        public Nullable<long> VisitTypeId
        {
            get { return visitTypeId; }
            set
            {
                this.visitTypeId = value;
                RaisePropertyChanged(() => this.VisitTypeId);
                Validate();
            }
        }

        public string VisitTypeGroupNumber
        {
            get { return visitTypeGroupNumber; }
            set
            {
                this.visitTypeGroupNumber = value;
                RaisePropertyChanged(() => this.VisitTypeGroupNumber);
                Validate();
            }
        }
   }
}
