/*
 * Lets a user pick a letter type, shows that letter for the clinic being configured in a report
 * viewer, and opens a popup editor for it. A selection change stores SelectedLetter and rebuilds
 * ReportItem. EditLetterCommand sends the stored letter id for the selected code, with the clinic
 * id, to the popup service. A ClinicLetterChangedEvent for the same clinic updates the matching id
 * and rebuilds the report. The four letter-id properties are shared by all these paths and are
 * keyed by single-letter codes. ConfigurationEditViewModel must be set before events arrive or a
 * report is built, because both read its HospitalLocationId.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Models;
    using Brinotec.Modules.Scheduling.Events;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Views;
    using Telerik.ReportViewer.Silverlight;

    using global::Brinotec.Client.Infrastructure.Extensions;

    /// <summary>
    /// With NonShared creation, each MEF import gets a new instance, so selection and letter ids
    /// are not shared between editors.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LettersConfigViewModel : EditViewModel
    {
        public LettersConfigViewModel()
        {
            // The validator declares no rules.
            this.Validator = new LettersConfigViewModelValidator();

            this.ShouldCloseOnDivisionChange = false;

            this.EditLetterCommand = new DelegateCommand(this.OnEditLetter);
            // Takes the list's SelectionChangedEventArgs, so the view must route its
            // selection-changed event to this command.
            this.SelectedLetterChanged = new DelegateCommand<SelectionChangedEventArgs>(this.OnSelectedLetterChanged);
        }

        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }

        /// <summary>
        /// This is not imported, so the owner must assign it. The event filter and report building
        /// dereference it, and a null value throws there.
        /// </summary>
        public SchedulingConfigurationEditViewModel ConfigurationEditViewModel { get; set; }

         public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Each call to Initialize subscribes again; UnSubscribeEvent removes the handler.
            this.SubscribeEvent();
        }

        public void SubscribeEvent()
        {
            // Handlers run on the UI thread, so the property changes they raise are safe for
            // bindings. Passing false keeps only a weak reference, so the subscription does not
            // keep this instance alive. The filter drops events for other clinics.
            this.EventAggregator.Subscribe<ClinicLetterChangedEvent>(this.OnClinicLetterChangedEvent, ThreadOption.UIThread, false, this.ClinicIdentitiyPredicate);
        }

        public void UnSubscribeEvent()
        {
            this.EventAggregator.Unsubscribe<ClinicLetterChangedEvent>(this.OnClinicLetterChangedEvent);
        }

        /// <summary>
        /// Only events whose ClinicId equals the clinic being configured reach
        /// OnClinicLetterChangedEvent.
        /// </summary>
        public bool ClinicIdentitiyPredicate(ClinicLetterChangedEvent x)
        {
            return x.ClinicId == this.ConfigurationEditViewModel.HospitalLocationId;
        }

        public void OnClinicLetterChangedEvent(ClinicLetterChangedEvent clinicLetterChangedEvent)
        {
            // The codes map to ids as N to no-show, P to pre-appointment, C to clinic cancellation
            // and A to appointment cancellation. An unknown code changes no id, but the report is
            // still rebuilt.
            switch (clinicLetterChangedEvent.LetterType)
            {
                case "N":
                    this.NoShowLetterId = clinicLetterChangedEvent.LetterId;
                    break;
                case "P":
                    this.PreAppointmentLetterId = clinicLetterChangedEvent.LetterId;
                    break;
                case "C":
                    this.ClinicCancellationLetterId = clinicLetterChangedEvent.LetterId;
                    break;
                case "A":
                    this.AppointmentCancellationLetterId = clinicLetterChangedEvent.LetterId;
                    break;
                default:
                    break;
            }

            // The report is rebuilt for the changed letter's code even if another letter is
            // selected, so the viewer switches to the changed letter.
            this.ShowLetterReport(clinicLetterChangedEvent.LetterType);
        }

        public ICommand EditLetterCommand { get; set; }

        public ICommand SelectedLetterChanged { get; set; }

        private void OnEditLetter()
        {
            // An unknown code leaves this empty, and an unset id property passes null, to the
            // popup.
            string letterId = string.Empty;

            if (this.SelectedLetter == null)
            {
                return;
            }

            switch (this.SelectedLetter.Code)
            {
                case "N":
                    letterId = this.NoShowLetterId;
                    break;
                case "P":
                    letterId = this.PreAppointmentLetterId;
                    break;
                case "C":
                    letterId = this.ClinicCancellationLetterId;
                    break;
                case "A":
                    letterId = this.AppointmentCancellationLetterId;
                    break;
                default:
                    break;
            }

            // The popup gets the letter id, the letter code and the clinic id in that order.
            this.PopupUseCaseService.OpenChildUseCase<LetterEditView>("LetterEditView", letterId, this.SelectedLetter.Code, this.ConfigurationEditViewModel.HospitalLocationId);
        }

        private void OnSelectedLetterChanged(SelectionChangedEventArgs e)
        {
            // Only the first added item is used. A pure deselection adds no items, so the current
            // selection and report stay as they are.
            if (e.AddedItems.Count > 0)
            {
                // The as cast gives null for items that are not LetterType, and those items are
                // ignored.
                LetterType letterType = e.AddedItems[0] as LetterType;
                if (letterType != null)
                {
                    this.SelectedLetter = letterType;
                    this.ShowLetterReport(letterType.Code);
                }
            }
        }

        private LetterType selectedLetterType;

        public LetterType SelectedLetterType
        {
            get
            {
                return this.selectedLetterType;
            }

            set
            {
                this.selectedLetterType = value;
                this.RaisePropertyChanged(() => this.SelectedLetterType);
            }
        }

        /// <summary>
        /// This uses the same code-to-id lookup as OnEditLetter. The result goes into rpLetterId,
        /// so an unknown code sends an empty letter id.
        /// </summary>
        private void ShowLetterReport(string letterType)
        {
            string letterId = string.Empty;

            switch (letterType)
            {
                case "N":
                    letterId = this.NoShowLetterId;
                    break;
                case "P":
                    letterId = this.PreAppointmentLetterId;
                    break;
                case "C":
                    letterId = this.ClinicCancellationLetterId;
                    break;
                case "A":
                    letterId = this.AppointmentCancellationLetterId;
                    break;
                default:
                    break;
            }

            // forces the report viewer to render the new report
            this.ReportItem = null;

            // ReportName is an assembly-qualified type name that the viewer resolves. The
            // parameters carry the code, the clinic and the id found above, with an empty patient
            // HRN.
            this.ReportItem = new ReportItem
            {
                Name = "Print Letter(s)",
                ReportName = "Brinotec.Modules.Scheduling.Reports.PrintApptLettersReport, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ReportParam = new ReportParam[]
                {
                    new ReportParam("rpLetterType", letterType),
                    new ReportParam("rpClinicId", this.ConfigurationEditViewModel.HospitalLocationId),
                    new ReportParam("rpLetterId", letterId),
                    new ReportParam("rpPatientHrn", string.Empty)
                }
            };
        }

        private ReportItem reportItem;

        public ReportItem ReportItem
        {
            get
            {
                return this.reportItem;
            }

            set
            {
                this.reportItem = value;
                this.RaisePropertyChanged(() => this.ReportItem);
            }
        }

        private LetterType selectedLetter;

        public LetterType SelectedLetter
        {
            get
            {
                return this.selectedLetter;
            }

            set
            {
                this.selectedLetter = value;
                this.RaisePropertyChanged(() => this.SelectedLetter);
            }
        }

        /// <summary>
        /// The four ids are read through the code switches and written by
        /// OnClinicLetterChangedEvent or by whoever sets these public properties. None of them
        /// raises a change notification.
        /// </summary>
        public string PreAppointmentLetterId { get; set; }

        public string NoShowLetterId { get; set; }

        public string ClinicCancellationLetterId { get; set; }

        public string AppointmentCancellationLetterId { get; set; }

        private List<LetterType> letterTypeList;

        /// <summary>
        /// The setter raises a change notification, so bound lists refresh when the whole list is
        /// replaced, but not when items are added in place.
        /// </summary>
        public List<LetterType> LetterTypeList
        {
            get
            {
                return this.letterTypeList;
            }

            set
            {
                this.letterTypeList = value;
                this.RaisePropertyChanged(() => this.LetterTypeList);
            }
        }

        public Uri ServerPath
        {
            get
            {
                // The host URI's xap path is replaced with the service file name, for example
                // .../ClientBin/Brinotec.Client.xap becomes .../ReportService1.svc. If the segment
                // is absent, the URI stays unchanged.
                return new Uri(Application.Current.Host.Source.AbsoluteUri.Replace("ClientBin/Brinotec.Client.xap", "ReportService1.svc"), UriKind.Absolute);
            }
        }

        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }

        /// <summary>
        /// BeginTracking, Dirty and Valid expose the base class's dirty tracking and validation to
        /// the owning configuration editor.
        /// </summary>
        public void BeginTracking()
        {
            base.BeginDirtyTracking();
        }

        public bool Dirty()
        {
            return base.IsDirty;
        }

        public bool Valid()
        {
            return base.Validate();
        }
    }
}
