/*
 * Exercises what the ADT view models do without a UI: which authorizations the ward screen shows,
 * when the transfer facility box appears, what the admission detail sends, a command's busy state,
 * the chart editor's actions, the dashboard pie and bed removal on the ward editor. The ward
 * member maps are reached by reflection on AdtModule's nested Lambdas instance and handed a
 * Recorder, which keeps the function AutoMapper would be given and applies it to a source.
 * Collaborators are small fakes set on the view models: Unanswered for the message service and
 * Answers for the data query service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Xml.Linq;
using AutoMapper;
using Brinotec.Client.Infrastructure.Messages;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Xunit;

namespace Brinotec.Modules.Adt.Client.Tests
{
    /// <summary>
    /// The rules the module's view models apply to what they show and send. The module's AutoMapper
    /// maps are not run here (AutoMapper reflects over every view model member, some of them WPF types
    /// Mono does not have); the member maps of AdtModule.Lambdas are called as AutoMapper calls them.
    /// </summary>
    public class ViewModelRuleTests
    {
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// The day picks a day within one fixed month, so larger days are later authorizations.
        /// </summary>
        private static AuthorizationDate Authorization(string bedType, int beds, int day)
        {
            return new AuthorizationDate { BedType = new AuthorizationDateBedType { Code = bedType }, NumberOfBeds = beds, DateOfAuthorization = new DateTime(2024, 1, day) };
        }

        /// <summary>
        /// Hands one of the module's member maps (AdtModule.Lambdas) a recorder and returns what
        /// it maps the source to.
        /// </summary>
        private static object WardMember(string lambda, WardLocationConfiguration ward)
        {
            // Lambdas is a non-public nested type; GetValue(null) reads its static Instance field,
            // whose non-public instance methods each configure one member.
            var lambdas = typeof(AdtModule).GetNestedType("Lambdas", BindingFlags.NonPublic);
            var instance = lambdas.GetField("Instance").GetValue(null);
            var recorder = new Recorder<WardLocationConfiguration>();
            // The named method gets the recorder as its only argument and is expected to call
            // MapFrom or Ignore on it. If it calls neither, Map stays null and the next line
            // throws.
            lambdas.GetMethod(lambda, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, new object[] { recorder });
            return recorder.Map(ward);
        }

        private class Recorder<T> : IMemberConfigurationExpression<T>
        {
            public Func<T, object> Map { get; private set; }

            public void MapFrom<TMember>(Func<T, TMember> sourceMember)
            {
                // Wraps the typed function so its result is boxed to object; a numeric result such
                // as a bed count comes back boxed.
                Map = s => sourceMember(s);
            }

            public void Ignore()
            {
                // An ignored member maps every source to null.
                Map = s => null;
            }
        }

        [Fact]
        public void TheWardScreenShowsTheLatestAuthorizationOfEachBedType()
        {
            var ward = new WardLocationConfiguration { WardDefinition = new GarralinWardDefinition() };
            // Six entries in no order: PM once, AM four times with two of them on the latest day,
            // and a type XX.
            ward.WardDefinition.AuthorizationDates = new List<AuthorizationDate>
            {
                Authorization("PM", 4, 2), Authorization("AM", 10, 1), Authorization("AM", 12, 5), Authorization("AM", 11, 3), Authorization("XX", 9, 9), Authorization("AM", 7, 5)
            };

            // One entry per shown bed type, AM before PM. Of the two AM entries on day 5 the
            // 12-bed one is kept, not the 7-bed one, and XX is left out.
            var shown = (List<AuthorizationDate>)WardMember("MapWardAuthorizationDates", ward);
            Assert.Equal(new[] { "AM:12", "PM:4" }, shown.Select(a => a.BedType.Code + ":" + a.NumberOfBeds));
            // The AM bed count follows the same pick, 12; with no OB authorization the OB count is
            // 0.
            Assert.Equal(12, WardMember("MapWardAmBeds", ward));
            Assert.Equal(0, WardMember("MapWardObBeds", ward));

            // A bare ward configuration gives an empty list, zero beds and not inactive, rather
            // than throwing.
            Assert.Empty((List<AuthorizationDate>)WardMember("MapWardAuthorizationDates", new WardLocationConfiguration()));
            Assert.Equal(0, WardMember("MapWardAmBeds", new WardLocationConfiguration()));
            Assert.Equal(false, WardMember("MapWardInactive", new WardLocationConfiguration()));
        }

        [Fact]
        public void TheAdmitScreenAsksForTheTransferFacilityOnlyForATransferIn()
        {
            var vm = new AdmitPatientViewModel();
            // A TransferIn MAS type shows the transfer facility box.
            vm.SelectedFacilityMovementType = new FacilityMovementType { ID = 2, MovementType = new MasMovementType { ID = MasMovementType.TransferIn } };
            Assert.True(vm.ShowTransferTextBox);
            vm.SelectedTransferFacility = new TransferFacility { ID = 101, Name = "COUNTY GENERAL HOSPITAL" };

            // A MAS type other than TransferIn hides the box and also clears the facility picked
            // before.
            vm.SelectedFacilityMovementType = new FacilityMovementType { ID = 1, MovementType = new MasMovementType { ID = 1 } };
            Assert.False(vm.ShowTransferTextBox);
            Assert.Null(vm.SelectedTransferFacility);
        }

        [Fact]
        public void TheSpecialtyPopupForgetsAClearedSpecialtyAndItsSearchText()
        {
            var vm = new TransferSpecialtyViewModel { SelectedFacilityTreatingSpecialty = new FacilityTreatingSpecialty { ID = "101" } };
            var cleared = 0;
            vm.RequestClearLastSearch += (s, e) => cleared++;

            // A non-null item leaves the current selection unchanged and raises no clear request.
            vm.FtsSelectedItemCommand.Execute(new FacilityTreatingSpecialty { ID = "102" });
            Assert.Equal("101", vm.SelectedFacilityTreatingSpecialty.ID);
            Assert.Equal(0, cleared);

            // A null item clears the selection and raises RequestClearLastSearch exactly once.
            vm.FtsSelectedItemCommand.Execute(null);
            Assert.Null(vm.SelectedFacilityTreatingSpecialty);
            Assert.Equal(1, cleared);
        }

        /// <summary>
        /// Each movement is placed at the given hour three days ago; the facility movement type
        /// defaults to 0.
        /// </summary>
        private static InpatientMovement Movement(long id, string transaction, int hour, long type = 0)
        {
            return new InpatientMovement
            {
                ID = id,
                Datetime = Today.AddDays(-3).AddHours(hour),
                TransactionType = new MasMovementTransactionType { Id = transaction },
                TypeOfMovement = new FacilityMovementType { ID = type }
            };
        }

        [Fact]
        public void TheAdmissionDetailShowsTheStayAndSendsTheDischargeOnlyWhenItWasEdited()
        {
            var stay = new InpatientAdmission
            {
                ID = 1005,
                Datetime = Today.AddDays(-3),
                Patient = new PatientBanner { ID = "101" },
                TypeOfMovement = new FacilityMovementType { ID = 1 },
                ShortDiagnosis = "FLU",
                DischargeCheckOutMovement = 1010
            };
            // Movements listed out of time order. 1006 (transaction 2) and 1009 and 1008
            // (transaction 6) become the transfers. 1010 is the movement DischargeCheckOutMovement
            // names.
            stay.InpatientMovements = new List<InpatientMovement> { Movement(1005, "1", 0), Movement(1008, "6", 5), Movement(1006, "2", 2), Movement(1009, "6", 3), Movement(1010, "3", 9, 16) };
            var vm = new PatientAdmissionDetailViewModel();
            // Load selects from these the type matching the discharge movement's, 16.
            vm.DischargeMovementTypes = new List<FacilityMovementType>
            {
                new FacilityMovementType { ID = 16, MovementType = new MasMovementType { ID = 16 } },
                new FacilityMovementType { ID = 18, MovementType = new MasMovementType { ID = MasMovementType.TransferOut } }
            };
            vm.Load(stay);

            // Ordered by time, hours 2, 3 and 5, not by id or by list position.
            Assert.Equal(new long[] { 1006, 1009, 1008 }, vm.Transfers.Select(m => m.ID));
            // The last provider or specialty change is the latest transaction 6 movement, at hour
            // 5.
            Assert.Equal(Today.AddDays(-3).AddHours(5), vm.LastProviderSpecialtyChangeDateTime);
            // The discharge is found through DischargeCheckOutMovement, giving the time at hour 9
            // and type 16.
            Assert.True(vm.IsDischarged);
            Assert.Equal(Today.AddDays(-3).AddHours(9), vm.DischargeDatetime);
            Assert.Equal(16, vm.SelectedDischargeMovementType.ID);

            // Unedited, the detail builds exactly one message, the admission change.
            var admission = (ChangePatientAdmission)vm.BuildMessages().Single();
            Assert.Equal(1005, admission.AdmissionId);
            Assert.Equal("1", admission.TransactionType);
            Assert.Equal("FLU", admission.ShortDiagnosis);

            // Choosing the TransferOut type shows the transfer box. Once a facility is picked, the
            // built messages include a discharge change with the discharge movement id, the new
            // type and the facility.
            vm.SelectedDischargeMovementType = vm.DischargeMovementTypes[1];
            Assert.True(vm.ShowTransferTextBox);
            vm.SelectedTransferFacility = new TransferFacility { ID = 101 };
            var discharge = vm.BuildMessages().OfType<ChangeDischargeMovement>().Single();
            Assert.Equal(1010, discharge.DischargeId);
            Assert.Equal(18, discharge.FacilityMovementTypeId);
            Assert.Equal(101, discharge.TransferFacilityId);
        }

        [Fact]
        public void TheReactivateBedCommandStaysBusyUntilTheReactivationIsAnswered()
        {
            var messages = new Unanswered();
            // Unanswered records the sent message and never replies, so the save stays pending.
            var vm = new ReactivateBedViewModel { MessageService = messages, RoomBedId = 7, InactivationRecord = new OutOfServiceDate { ID = "7||1" } };
            Assert.True(vm.DefaultValidatingCommand.CanExecute(null));

            // Executing sends a ReactivateBed carrying the inactivation record's id.
            vm.DefaultValidatingCommand.Execute(null);

            Assert.Equal("7||1", Assert.IsType<ReactivateBed>(messages.Sent.Single()).OutOfServiceDateId);
            // While the reply is outstanding the command refuses to run again.
            Assert.False(vm.DefaultValidatingCommand.CanExecute(null));
        }

        /// <summary>
        /// Keeps the messages a save sends and never answers them.
        /// </summary>
        private class Unanswered : IMessageService
        {
            /// <summary>
            /// Public so the test can read what was sent after the command runs.
            /// </summary>
            public readonly List<IMessage> Sent = new List<IMessage>();

            public IObservable<List<MessageResponse>> Execute(params IMessage[] messages)
            {
                Sent.AddRange(messages);
                // Observable.Never neither emits nor completes, so a subscriber waits forever.
                return Observable.Never<List<MessageResponse>>();
            }
        }

        [Fact]
        public void TheChartEditorListsTheActionsTakenAndOffersTheOthers()
        {
            var vm = new PatientIncompleteChartEditViewModel();
            // A chart received two days ago and coded yesterday, with no other action dates.
            vm.Load(new IncompleteChart
            {
                ID = 1000,
                DateChartCoded = Today.AddDays(-1),
                ChartCodedBy = new Person { Id = "1", Name = "CODER" },
                DateChartReceived = Today.AddDays(-2)
            });

            Assert.Equal("1000", vm.IncompleteChartId);
            // Only the two dated actions are listed, received first; the last one shows who took
            // it.
            Assert.Equal(new[] { "Recieved", "Coded" }, vm.ChartActions.Select(a => a.ActionType.ToString()));
            Assert.True(vm.ChartActions.Last().ShowActionBy);
            // An action already taken is not offered again, while one not yet taken, Billed, is.
            Assert.DoesNotContain(ChartActionType.Coded, vm.AvailableActions);
            Assert.Contains(ChartActionType.Billed, vm.AvailableActions);

            // Removing the coded action clears both its date and the coder, and Coded is offered
            // again.
            vm.RemoveActionCommand.Execute(vm.ChartActions.Last());
            Assert.Null(vm.DateChartCoded);
            Assert.Null(vm.ChartCodedBy);
            Assert.Contains(ChartActionType.Coded, vm.AvailableActions);

            // With a null person, SetActionDate still sets the billed date and adds Billed as the
            // last action.
            vm.SetActionDate(ChartActionType.Billed, Today, null);
            Assert.Equal(Today, vm.DateBilled);
            Assert.Equal(ChartActionType.Billed, vm.ChartActions.Last().ActionType);
        }

        [Fact]
        public void TheDashboardPieCountsNewbornsOnlyAsNewborns()
        {
            var vm = new AdmissionAndDischargeDashboardViewModel();
            // Answers returns this list for a single-item request and no rows for list requests.
            vm.DataQueryService = new Answers(new List<ClientModel>
            {
                new ClientModel { Service = new FacilityTreatingSpecialty { ID = "1", Name = "MEDICINE", Specialty = 1 }, RemainingCount = 12 },
                new ClientModel { Service = new FacilityTreatingSpecialty { ID = "18", Name = "OBSERVATION", Specialty = 18 }, RemainingCount = 4 },
                new ClientModel { Service = new FacilityTreatingSpecialty { ID = "7", Name = "NEWBORN", Specialty = 7 }, RemainingCount = 4 }
            });

            vm.OnDivisionChanged(null);

            // The values come back in an order different from the input counts; the test pins that
            // order.
            Assert.Equal(new double[] { 4, 12, 4 }, ((List<PieChartData>)vm.AdsPieChartData).Select(x => x.Value));
            // IsBusy is already false when OnDivisionChanged returns, so the load finished within
            // the call.
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public void PickingAnIncompleteChartLetsItsDetailOpen()
        {
            var vm = new AdtIncompleteChartViewModel();
            var asked = 0;
            // Counts every CanExecuteChanged the command raises.
            vm.ViewIncompleteChartDetailCommand.CanExecuteChanged += (s, e) => asked++;
            Assert.False(vm.ViewIncompleteChartDetailCommand.CanExecute(null));

            // Selecting a chart raises CanExecuteChanged exactly once and enables the command.
            vm.SelectedIncompleteChart = new IncompleteChart { ID = 1000, Patient = new Patient { ID = "101" } };
            Assert.Equal(1, asked);
            Assert.True(vm.ViewIncompleteChartDetailCommand.CanExecute(null));
        }

        [Fact]
        public void ABedRemovedFromAWardAndAddedBackStaysOnIt()
        {
            var parent = new WardConfigurationEditViewModel();
            // Confirms every request and calls its callback at once, so a removal goes ahead
            // within the command's Execute.
            parent.ConfirmationRequest.Raised += (s, e) =>
            {
                ((Confirmation)e.Context).Confirmed = true;
                e.Callback();
            };
            var beds = parent.RoombedConfiguration;
            // Parent is set by hand; the confirmation handler above is attached to that parent.
            beds.Parent = parent;
            var bed = new RoomBed { ID = 104, Name = "D101-A" };
            beds.RoomBedsList = new ObservableCollection<RoomBed> { bed };

            beds.SelectedRoomBed = bed;
            beds.RemoveBedFromWardCommand.Execute(null);
            // The confirmed removal puts the bed on the removed list.
            Assert.Equal(new long[] { 104 }, beds.GetRemovedRoomBeds().Select(x => x.ID));

            beds.AddBedToWardCommand.Execute(null);
            beds.SelectedAddBed = new RoomBed { ID = 104, Name = "D101-A" };
            // Saving a bed with the same ID, even as a new object, takes it off the removed list
            // and leaves it once on the ward.
            beds.SaveBedToWardCommand.Execute(null);
            Assert.Empty(beds.GetRemovedRoomBeds());
            Assert.Equal(new long[] { 104 }, beds.RoomBedsList.Select(x => x.ID));
        }

        /// <summary>
        /// The data service as the dashboard asks it: the one record given for a single item, no
        /// rows for a list.
        /// </summary>
        private class Answers : IDataQueryService
        {
            private readonly object record;

            public Answers(object record)
            {
                this.record = record;
            }

            public IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class
            {
                // The cast runs before Observable.Return, so asking for a type the record is not
                // throws InvalidCastException at the call itself.
                return Observable.Return((T)record);
            }

            public IQbservable<T> GetDataItems<T>(string resourceName, params string[] filters) where T : class
            {
                // List requests get an empty sequence that completes at once.
                return Observable.Empty<T>().AsQbservable();
            }

            public IQbservable<T> GetDataItems<T>(string resourceName, string searchText = null) where T : class
            {
                return Observable.Empty<T>().AsQbservable();
            }

            /// <summary>
            /// Members the dashboard test does not use throw NotSupportedException.
            /// </summary>
            public IObservable<XElement> GetModuleCatalog() { throw new NotSupportedException(); }

            public IObservable<IList<ReferenceData>> GetReferenceData(string resourceName, string searchText = "~all") { throw new NotSupportedException(); }

            public IObservable<IList<T>> GetCachedDataItems<T>(string resourceName, string searchText = null, bool refresh = false, int minutesInCache = 5) where T : class { throw new NotSupportedException(); }

            public void RemoveCachedReferenceData(string resourceName) { throw new NotSupportedException(); }

            public IObservable<TResult> GetData<T, TResult>(string resourceName, T searchParams) where T : class where TResult : class { throw new NotSupportedException(); }
        }
    }
}
