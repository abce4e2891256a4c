/*
 * A view model for adding or editing a patient alias that is stored as one name string. Initialize
 * loads the suffix reference list. When a PatientAliasName parameter is present, it then splits
 * that name into last, first, middle and suffix parts. Each part's setter rebuilds FullName as
 * "Last,First Middle Suffix" and re-validates. ExecuteDefaultCommand rebuilds the name, validates
 * it and rejects names longer than 30 characters. It then sends an add message when no original
 * alias name is held, or a change message otherwise. Success publishes a profile-changed event and
 * resets the workspace; failure shows the error text for the response code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AddAliasViewModel : PatientWorkspaceEditViewModel
    {       
        public AddAliasViewModel() : base()
        {
            this.Validator = new AddAliasViewModelValidator();
            // Starts as an empty list so that IsSuffix can iterate before the reference data
            // arrives.
            SuffixList=new List<ReferenceData>();
        }

        public AddAlias AddMessage { get; private set; }
        public ChangeAlias ChangeMessage { get; private set; }
        /// <summary>
        /// Derived value recomputed by every name-part setter and again at save; it raises no
        /// change notification of its own.
        /// </summary>
        public string FullName { get; private set; }

        private string lastName;
        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                this.lastName = value;
                this.RaisePropertyChanged(() => this.LastName);
                this.FullName = BuildFullName();
                this.Validate();                                             
            }
        }

        private string firstName;
        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                this.firstName = value;
                this.RaisePropertyChanged(() => this.FirstName);
                this.FullName = BuildFullName();
                this.Validate();
            }
        }

        private string middleName;
        public string MiddleName
        {
            get
            {
                return this.middleName;
            }
            set
            {
                this.middleName = value;
                this.RaisePropertyChanged(() => this.MiddleName);
                this.FullName = BuildFullName();
                this.Validate();
            }
        }

        /// <summary>
        /// Holds the alias name passed in by navigation. A non-empty value selects the change path
        /// in ExecuteDefaultCommand.
        /// </summary>
        private string editAliasName;
        public string EditAliasName
        {
            get
            {
                return this.editAliasName;
            }
            set
            {
                this.editAliasName = value;
                this.RaisePropertyChanged(() => this.EditAliasName);                                
            }
        }

        private List<ReferenceData> suffixList;
        public List<ReferenceData> SuffixList
        {
            get
            {
                return this.suffixList;
            }
            set
            {
                this.suffixList = value;
                this.RaisePropertyChanged(() => this.SuffixList);
            }
        }

        private string suffixId;
        public string SuffixId
        {
            get
            {
                return this.suffixId;
            }
            set
            {
                this.suffixId = value;
                this.RaisePropertyChanged(() => this.SuffixId);
                this.FullName = BuildFullName();
                this.Validate();
            }
        }


        public override string ToString()
        {
            return "Alias";
        }

        /// <summary>
        /// When overridden in a derived class, will be invoked when the view model is instantiated as a view for the given navigation
        /// context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;

            // The existing alias is parsed in the completion handler, after the suffix list has
            // arrived, because ToNameComponents relies on IsSuffix and therefore needs SuffixList
            // filled.
            Ref.Suffix.Subscribe(x =>
            {
                SuffixList = x as List<ReferenceData>;
            }, () =>
            {
                // If a patient alias is specified in the request, populate the existing alias.
                if (navigationContext.Parameters != null && !String.IsNullOrEmpty(navigationContext.Parameters["PatientAliasName"]))
                {
                    EditAliasName = navigationContext.Parameters["PatientAliasName"];
                    ToNameComponents(EditAliasName);
                }
                IsBusy = false;
            });

           
            this.BeginDirtyTracking();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // FullName is rebuilt before validation so that both the validator and the length
            // check below see the current parts.
            FullName = BuildFullName();
            if (!this.Validate())
            {
                return;
            }

            // Example: "Doe,Jane Ann Jr" is 15 characters and passes, while any name over 30
            // characters is rejected. The notification and the completion signal are dispatched to
            // the UI thread.
            if(!string.IsNullOrEmpty(FullName) && FullName.Length>30)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.RaiseErrorNotification("Name Validation", "Full name must be 3-30 characters in length", null);
                    this.DefaultCommandCompletedObserver.OnCompleted();
                });
                return;
            }


            // With no original alias name the alias is new; otherwise the change message is built
            // from the same mapped fields.
            if (string.IsNullOrEmpty(EditAliasName))
            {
                //Add
                AddMessage = new AddAlias();
                Mapper.Map<AddAliasViewModel, AddAlias>(this, AddMessage);

                this.MessageService.Execute(AddMessage).Subscribe(res =>
                {
                    // Only the first response decides success; the workspace is reset only on
                    // success.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.Alias));

                        this.KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                    }
                    else
                    {
                        this.RaiseErrorNotification(this.ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }
                }, () =>
                {
                    // The completion observer is signalled after the response is handled, whether
                    // it succeeded or failed, and only if one is attached.
                    if (this.DefaultCommandCompletedObserver != null)
                    {
                        this.DefaultCommandCompletedObserver.OnCompleted();
                    }
                });
            }
            else
            {
                //Edit
                ChangeMessage = new ChangeAlias();
                Mapper.Map<AddAliasViewModel, ChangeAlias>(this, ChangeMessage);

                this.MessageService.Execute(ChangeMessage).Subscribe(res =>
                {
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.Alias));

                        this.KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                    }
                    else
                    {
                        this.RaiseErrorNotification(this.ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }
                }, () =>
                {
                    if (this.DefaultCommandCompletedObserver != null)
                    {
                        this.DefaultCommandCompletedObserver.OnCompleted();
                    }
                });
            }
        }

        /// <summary>
        /// Example: Last "Doe", First "Jane", Middle "Ann", Suffix "Jr" gives "Doe,Jane Ann Jr".
        /// Parts that are null or whitespace are skipped, so a first name alone gives ",Jane". The
        /// suffix is skipped only when null or empty.
        /// </summary>
        private string BuildFullName()
        {
            var fulname=new StringBuilder();

            if (!string.IsNullOrWhiteSpace(LastName))
            {
                fulname.Append(LastName);
            }
            if (!string.IsNullOrWhiteSpace(FirstName))
            {
                fulname.Append("," + FirstName);
            }
            if (!string.IsNullOrWhiteSpace(MiddleName))
            {
                fulname.Append(" " + MiddleName);
            }
            if (!string.IsNullOrEmpty(SuffixId))
            {
                fulname.Append(" " + SuffixId);
            }

            // A result that is still blank comes back as an empty string rather than whitespace.
            if (string.IsNullOrWhiteSpace(fulname.ToString()))
            {
               return string.Empty;
            }

            return fulname.ToString();
        }


        /// <summary>
        /// Reverses BuildFullName. Example: "Doe,Jane Ann Jr" splits on the comma into "Doe" and
        /// "Jane Ann Jr". The second piece splits on spaces into "Jane", "Ann" and "Jr", giving
        /// LastName "Doe", FirstName "Jane", MiddleName "Ann" and SuffixId "Jr". Every assignment
        /// goes through a setter, so FullName is rebuilt and validation re-runs at each step.
        /// </summary>
        private void ToNameComponents(string fulName)
        {
            if (fulName == null)
            {
                return;
            }
            var nameArrayByComma = Regex.Split(fulName, ",");
            // Only names with one or two comma-separated pieces are parsed; three or more leave
            // every field unchanged.
            if (nameArrayByComma.Length != 0 && nameArrayByComma.Length < 3)
            {
                LastName = nameArrayByComma[0];
                // A name with no comma sets only LastName.
                if (nameArrayByComma.Length < 2)
                {
                    return;
                }
                // The split is on single spaces, so consecutive spaces produce empty pieces that
                // shift the positions read below.
                var nameArray = Regex.Split(nameArrayByComma[1], " ");

                if (nameArray.Length != 0)
                {
                    FirstName = nameArray[0];
                }

                // With three or more pieces, the second becomes the middle name and the third the
                // suffix; any further pieces are dropped.
                if (nameArray.Length > 2)
                {
                    MiddleName = nameArray[1];
                    SuffixId = nameArray[2];
                }

                // This runs after the block above, so the second piece is checked again: if it
                // matches a suffix name it becomes SuffixId, overwriting a suffix set above;
                // otherwise it is reassigned as MiddleName.
                if (nameArray.Length > 1)
                {
                    if (IsSuffix(nameArray[1]))
                    {
                        SuffixId = nameArray[1];
                    }
                    else
                    {
                        MiddleName = nameArray[1];
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only on an exact, case-sensitive match with the Name of an entry in
        /// SuffixList; an empty list always gives false.
        /// </summary>
        private bool IsSuffix(string pieceOfName)
        {
            foreach(var suffix in SuffixList)
            {
                if (suffix.Name== pieceOfName)
                {
                    return true;
                }                
            }
            return false;
        }
    }

}
