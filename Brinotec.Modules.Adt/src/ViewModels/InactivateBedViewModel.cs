/*
 * Collects an out-of-service date, reason and comments for one bed in a popup, then sends a single
 * InactivateBed message. Initialize reads the bed from its first argument, loads the reason list,
 * and starts dirty tracking once loading completes. The default command validates, sends the
 * message, and then either publishes a change event or shows the response code as an error before
 * closing the popup. Cancel asks for confirmation only when there are edits, and the setters for
 * the editable fields re-run validation on every change.
 */
using System;
using System.Collections.Generic;
using Brinotec.Client.Infrastructure.Extensions;
using System.ComponentModel.Composition;
using System.Windows;
using AutoMapper;
using FluentValidation;
using Brinotec.Client.Infrastructure;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Validators;

namespace Brinotec.Modules.Adt.ViewModels
{
	[Export] [PartCreationPolicy(CreationPolicy.NonShared)]
	public class InactivateBedViewModel : AdtEditViewModelBase
	{
		#region Data Members

		private long roomBedId;
		private long wardId;
		private DateTime outOfServiceDate;
		private string outOfServiceReasonId;
		private string comments;
		private List<ReferenceData> outOfServiceReasons;

		#endregion

		#region Constructor(s)

		public InactivateBedViewModel()
		{
			OutOfServiceDate = DateTime.Today;
			Validator = new InactivateBedViewModelValidator();
		}

		#endregion

		#region Public Method(s)

		public override void Initialize(params object[] args)
		{
			// If the first argument is not a BedWrapper, the method returns with no title, no
			// reason list and no dirty tracking, while an empty args array throws on args[0].
			var room = args[0] as BedWrapper;
			if (room == null)
				return;
			RoomBedId = room.RoomBedId;
			WardId = room.WardLocationId;
			Title = "Inactivate Bed: " + room.Name;


			IsBusy = true;
			// Dirty tracking starts only in the completion callback, so loading the reasons and
			// setting the defaults are not counted as user edits.
			DataQueryService.GetReferenceData("MasOutOfService", "~all")
				.Subscribe(refList =>
				{
					// The "as" cast leaves the list null if the result is not a
					// List<ReferenceData>.
					OutOfServiceReasons = refList as List<ReferenceData>;
				}, () =>
				{
					IsBusy = false;
					SetDefaultFocus = true;
					BeginDirtyTracking();
				});
		}

		public override string ToString()
		{
			return "Inactivate Bed";
		}

		#endregion

		#region Overriden Method(s)

		protected override void ExecuteDefaultCommand(object obj)
		{
			// When validation fails, the method returns with the popup still open and nothing
			// sent.
			if (!Validate())
				return;

			IsBusy = true;
			var messageInactivate = new InactivateBed
			{
				RoomBedId = RoomBedId.ToString(),
				Comments = Comments,
				OutOfServiceDate = OutOfServiceDate,
				OutOfServiceReasonId = OutOfServiceReasonId
			};

			IMessage[] queryObject =
			{
				messageInactivate
			};

			MessageService.Execute(queryObject)
				.Subscribe(resp =>
				{
					
					IsBusy = false;
					// Only the first response is read, which matches the single message in the
					// array.
					if (resp[0].ResponseType == ResponseType.Success)
					{
						// Other views learn of the change through this event, which carries the
						// ward and bed ids.
						EventAggregator.Publish(new RoombedActivationChangedEvent(WardId, RoomBedId, true));
					}
					else
					{
						var errorMsg = resp[0].ResponseCode;
						WorkspaceService.ShowError(ToString(), errorMsg);
					}
					// Closing goes through the UI dispatcher and happens after both success and
					// failure.
					Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
					DefaultCommandCompletedObserver.OnCompleted();
				}, () => IsBusy = false);

		}

		protected override void ExecuteCancelCommand()
		{
			// If nothing has been edited since tracking began, the popup closes without asking.
			if (IsDirty)
			{
				ConfirmationRequest.Raise(ConfirmationItem,
										  conf =>
										  {
											  if (conf.Confirmed)
											  {
												  PopupUseCaseService.CloseChildUseCase(this);
											  }
										  });
			}
			else
			{
				PopupUseCaseService.CloseChildUseCase(this);
			}
		}

		#endregion

		#region Public Properies

		public long RoomBedId
		{
			get { return roomBedId; }
			set
			{
				roomBedId = value;
				RaisePropertyChanged(() => RoomBedId);
			}
		}

		public long WardId
		{
			get { return wardId; }
			set
			{
				wardId = value;
				RaisePropertyChanged( () => WardId);
			}
		}

		public DateTime OutOfServiceDate
		{
			get { return outOfServiceDate; }
			set
			{
				outOfServiceDate = value;
				RaisePropertyChanged(() => OutOfServiceDate);
				Validate();
			}
		}

		public string OutOfServiceReasonId
		{
			get { return outOfServiceReasonId; }
			set
			{
				outOfServiceReasonId = value;
				RaisePropertyChanged(()=> OutOfServiceReasonId);
				Validate();

			}
		}

		public string Comments
		{
			get { return comments; }
			set
			{
				comments = value;
				RaisePropertyChanged(() => Comments);
				Validate();

			}
		}

		public List<ReferenceData> OutOfServiceReasons
		{
			get { return outOfServiceReasons; }
			set
			{
				outOfServiceReasons = value;
				RaisePropertyChanged(() => OutOfServiceReasons);
			}
		}

		#endregion

	}
}
