/*
 * Drives the edit form for a single local flag, used both to add and to change one. Initialize
 * reads PrfLocalFlagId from the navigation parameters. With an id, it waits for both the type list
 * and the stored flag, then copies the flag onto this object's properties. Without an id, it loads
 * only the type list and marks the flag as new. Most property setters re-run the validator, and
 * ExecuteDefaultCommand turns the validated state into one add or change message. On success it
 * tells other listeners and leaves the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using FluentValidation;
using Microsoft.Practices.Prism.Modularity;

using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;

using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Common.Messages;

using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class PrfLocalFlagMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
	{
		private List<ReferenceData> prfTypeList;
		private string prfLocalFlagId;
		private string name;
		private bool status;
		private string typeId;
		private int reviewFrequencyDays;
		private int notificationDays;
		private string description;
		private string reasonForEdit;
		private bool isNewLocalFlag;

		public PrfLocalFlagMaintenanceItemEditViewModel()
		{
			// Set first, because the validating setters below call Validate from the moment any
			// value is assigned, including during mapping.
			this.Validator = new PrfLocalFlagMaintenanceItemEditViewModelValidator();
		}

		public List<ReferenceData> PrfTypeList
		{
			get
			{
				return this.prfTypeList;
			}

			set
			{
                this.prfTypeList = value;
				this.RaisePropertyChanged(() => this.PrfTypeList);
			}
		}

		/// <summary>
		/// Write-only. AutoMapper copies the flag's matching members through this object's setters,
		/// so each one raises its change notice and re-runs validation. A null flag is ignored and
		/// leaves the fields as they were.
		/// </summary>
		public PrfLocalFlag PrfLocalFlag
        {
			set
			{
				if (value != null )
				{
					AutoMapper.Mapper.Map(value, this);
				}
			}
		}

		public string PrfLocalFlagId
		{
			get
			{
				return this.prfLocalFlagId;
			}

			set
			{
				this.prfLocalFlagId = value;
				this.RaisePropertyChanged(() => this.PrfLocalFlagId);
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
				this.RaisePropertyChanged(() => this.Name);
				// Every edit re-runs the validator, so the error state always matches the current
				// values.
				this.Validate();
			}
		}

		public bool Status
		{
			get
			{
				return this.status;
			}

			set
			{
				this.status = value;
				this.RaisePropertyChanged(() => this.Status);
				this.Validate();
			}
		}

		public string TypeId
		{
			get
			{
				return this.typeId;
			}

			set
			{
				this.typeId = value;
				this.RaisePropertyChanged(() => this.TypeId);
				this.Validate();
			}
		}

		public int ReviewFrequencyDays
		{
			get
			{
				return this.reviewFrequencyDays;
			}

			set
			{
				this.reviewFrequencyDays = value;
				this.RaisePropertyChanged(() => this.ReviewFrequencyDays);
				this.Validate();
			}
		}

		public int NotificationDays
		{
			get
			{
				return this.notificationDays;
			}

			set
			{
				this.notificationDays = value;
				this.RaisePropertyChanged(() => this.NotificationDays);
				this.Validate();
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}

			set
			{
				this.description = value;
                this.RaisePropertyChanged(() => this.Description);
				this.Validate();
			}
		}

		public string ReasonForEdit
		{
			get
			{
				return this.reasonForEdit;
			}

			set
			{
				this.reasonForEdit = value;
				this.RaisePropertyChanged(() => this.ReasonForEdit);
				this.Validate();
			}
		}

		/// <summary>
		/// Only tells the view whether this is a new flag; saving chooses between add and change by
		/// PrfLocalFlagId instead.
		/// </summary>
		public bool IsNewLocalFlag
		{
			get
			{
				return this.isNewLocalFlag;
			}

			set
			{
				this.isNewLocalFlag = value;
				this.RaisePropertyChanged(() => this.IsNewLocalFlag);
			}
		}

		public override void Initialize(NavigationContext navigationContext)
		{
			// Stays busy until the completion handler below runs, which happens only when every
			// source stream has completed.
			this.IsBusy = true;
			// A missing or empty id means a new flag is being created.
			this.PrfLocalFlagId = navigationContext.Parameters["PrfLocalFlagId"];

			if (!string.IsNullOrEmpty(this.PrfLocalFlagId))
			{
				var selectedLocalFlag = this.DataQueryService.GetDataItem<PrfLocalFlag>("LocalFlag", this.PrfLocalFlagId, true, 5);

				// CombineLatest yields values in source order, so index 0 is the type list and
				// index 1 is the flag. Dirty tracking starts only in the completion handler, after
				// the loaded values have been mapped in.
				new IObservable<object>[] { this.Ref.PrfType, selectedLocalFlag }.CombineLatest()
						.Subscribe(xlist =>
						{
							this.PrfTypeList = (List<ReferenceData>)xlist[0];
							this.PrfLocalFlag = (PrfLocalFlag)xlist[1];
						},
						() =>
						{
							this.IsNewLocalFlag = false;

							this.IsBusy = false;
							this.BeginDirtyTracking();
							this.SetDefaultFocus = true;
							this.SetSecondaryFocus = false;
						});
			}
			else
			{
                // status is combobox therefor initialize NewFlag to true
				this.Ref.PrfType
						.Subscribe(x =>
						{
							this.PrfTypeList = x.ToList();
						},
						() =>
						{
							// The chained assignment sets IsNewLocalFlag to true and then Status
							// to true. The Status setter also validates, so a new flag starts with
							// Status true.
							this.Status = this.IsNewLocalFlag = true;
							this.IsBusy = false;
							this.BeginDirtyTracking();
							this.SetDefaultFocus = true;
							this.SetSecondaryFocus = false;
						});
			}
		}

		protected override void ExecuteDefaultCommand(object obj)
		{
			// With nothing changed, the form closes without validating or sending anything.
			if (!this.IsDirty)
			{
				this.KeepAlive = false;
				this.GoBack();
				return;
			}

			// Invalid input keeps the form open with its errors showing.
			if (this.Validate() == false)
			{
				return;
			}

			var messages = new List<IMessage>();

			// An empty id sends an add message; otherwise a change message is sent.
			if (string.IsNullOrEmpty(this.PrfLocalFlagId))
			{
				var localFlag = new AddLocalFlag();
				AutoMapper.Mapper.Map(this, localFlag);
				messages.Add(localFlag);
			}
			else
			{
				var localFlag = new ChangeLocalFlag();
				AutoMapper.Mapper.Map(this, localFlag);
				// The id travels as a string through navigation and is parsed back here; for
				// example, "42" becomes 42L. A non-numeric id makes Convert.ToInt64 throw.
				localFlag.LocalFlagId = Convert.ToInt64(this.PrfLocalFlagId);
				messages.Add(localFlag);
			}

			if (messages.Count == 0)
			{
				return;
			}

			this.MessageService.Execute(messages.ToArray()).Subscribe(resp =>
			{
				// Only the first response is checked, matching the single message sent. On failure
				// the form stays open and an error is shown.
				if (resp[0].ResponseType == ResponseType.Success)
				{
					this.EventAggregator.Publish(new TableMaintenanceItemChangedEvent());

					this.KeepAlive = false;
					this.GoBack();
				}
				else
				{
					this.RaiseErrorNotification("Category I (Local Flag)", resp[0].ResponseCode, null);
				}

				// Raise observer event to indicate completion of task
				this.DefaultCommandCompletedObserver.OnCompleted();
			});
		}
	}
}
