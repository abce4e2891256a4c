/*
 * Drives the insurance module's edit view models the way region navigation does, against
 * in-process hosts that stand in for the client's query, message and workspace services. The
 * static constructor installs an assembly resolver that builds empty WPF types, then runs the
 * module's Initialize once, so every test shares the same maps. Each test builds a host holding a
 * record and search items, wires it into a view model and passes a NavigationContext whose query
 * names the record. It then executes commands as a user would and asserts on the messages the host
 * captured. Host keeps only the latest batch in Sent, while AnsweringHost keeps every batch and
 * can answer the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Threading;
using System.Xml.Linq;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Messages;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Xunit;

// EditMapTests answers the WPF assemblies while its static constructor builds the module's maps; a test of another
// class loading one of them at that time would wait on that constructor while holding the loader. One test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brinotec.Modules.PatientInsurance.Client.Tests
{
    /// <summary>
    /// The guarantor and Medicare edit screens with the maps the insurance module's Initialize creates: opened as
    /// region navigation opens them on the record the host returns, edited and saved. Mono has no PresentationCore
    /// or PresentationFramework, whose types some client classes keep in fields that AutoMapper's reflection loads;
    /// here those assemblies resolve to empty types of the same names, and to an Application whose Current is null
    /// (no WPF application runs).
    /// </summary>
    public class EditMapTests
    {
        /// <summary>
        /// Each entry pairs an assembly's simple name with the full name of a type to define in it.
        /// The resolver picks entries by the first element, so a new entry is used only if that
        /// element matches the requested name exactly, case included.
        /// </summary>
        private static readonly string[][] wpfFieldTypes =
        {
            new[] { "PresentationFramework", "System.Windows.Controls.Image" },
            new[] { "PresentationFramework", "System.Windows.Window" },
            new[] { "PresentationCore", "System.Windows.Input.MouseButtonEventHandler" },
            new[] { "PresentationCore", "System.Windows.Input.KeyEventHandler" },
        };

        /// <summary>
        /// Runs once, before the first test of this class. The handler has to be registered before
        /// Initialize, because building the maps is what makes the runtime look for these
        /// assemblies.
        /// </summary>
        static EditMapTests()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                // The requested name is a display name such as "PresentationCore, Version=...,
                // Culture=...", so the part before the first comma is the simple name compared
                // against the table.
                var name = args.Name.Split(',')[0];
                var types = wpfFieldTypes.Where(type => type[0] == name).ToList();
                if (types.Count == 0)
                {
                    // Returning null leaves every other assembly to load or fail as it would
                    // without this handler.
                    return null;
                }
                // Run access keeps the assembly in memory; it is never written to disk.
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
                var module = assembly.DefineDynamicModule(name);
                // Each type is a public class with no members deriving from object, which is
                // enough for a field of that type to resolve. CreateType completes it before the
                // assembly is handed back.
                types.ForEach(type => module.DefineType(type[1], TypeAttributes.Public).CreateType());
                if (name == "PresentationFramework")
                {
                    var application = module.DefineType("System.Windows.Application", TypeAttributes.Public, typeof(DispatcherObject));
                    // Only the getter method is emitted, with no property around it. Code compiled
                    // against Application.Current calls get_Current by name and signature, so it
                    // lands here and receives null.
                    var current = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static, application, Type.EmptyTypes).GetILGenerator();
                    current.Emit(OpCodes.Ldnull);
                    current.Emit(OpCodes.Ret);
                    // Without CreateType the type stays incomplete and could not be loaded from
                    // the returned assembly.
                    application.CreateType();
                }
                return assembly;
            };
            // Called once here rather than in each test, so the maps it creates are shared by
            // every test in the class.
            new PatientInsuranceModule().Initialize();
        }

        [Fact]
        public void GuarantorIsLoadedAndSavedWithAnAddedEligibility()
        {
            // The employer with ID 1 is what the screen shows as insurer "1-E", as the first
            // assertion checks.
            var host = new Host(new Guarantor
            {
                ID = "301||1", ReferenceNumber = "R-1", PoNumber = "PO-1", DateOfBirth = new DateTime(1960, 1, 2), Gender = new Sex { Id = "M" },
                Relation = new Relationship { Id = "2" }, Employer = new Employer { ID = 1, Name = "ACME CONSTRUCTION" },
                Eligibilities = { new GuarantorEligibility { ID = "301||1||1", StartDate = new DateTime(2024, 1, 1) } }
            });
            // %7C%7C is the escaped "||", so the query names insurance 301||1. Host returns its
            // record whatever id is asked.
            var vm = host.Open(new GuarantorEditViewModel(), "GuarantorEditView?InsuranceId=301%7C%7C1");
            // Gender and relation come through as their ids, not as whole objects.
            Assert.Equal(new object[] { "R-1", "M", "2", "1-E" }, new object[] { vm.ReferenceNumber, vm.GenderId, vm.RelationId, vm.GuarantorInsurer.ID });

            // Adding and saving an eligibility only changes the screen's state; nothing reaches
            // the host until the default command runs.
            vm.AddEligibilityCommand.Execute("");
            vm.EligibilityViewModel.StartDate = new DateTime(2025, 1, 1);
            vm.SaveEligibilityCommand.Execute(null);
            vm.ReferenceNumber = "R-2";
            // One save sends everything, and Host replaces Sent on each Execute, so both messages
            // checked below are in this one batch: the eligibility add first, then the guarantor
            // change.
            vm.DefaultValidatingCommand.Execute(null);

            var add = Assert.IsType<AddGuarantorEligibility>(host.Sent[0]);
            Assert.Equal(new object[] { "301||1", new DateTime(2025, 1, 1) }, new object[] { add.ParentId, add.StartDate });
            var change = Assert.IsType<ChangePatientGuarantor>(host.Sent[1]);
            // PatientId "301" is the one Open set on the view model, and EmployerId is the
            // employer's numeric ID 1 as a string.
            Assert.Equal(new object[] { "301||1", "301", "R-2", "PO-1", "M", "2", "1", new DateTime(1960, 1, 2) },
                new object[] { change.GuarantorId, change.PatientId, change.ReferenceNumber, change.PoNumber, change.GenderId, change.RelationId, change.EmployerId, change.DateOfBirth });
        }

        [Fact]
        public void EmployerGroupSendsAVisitTypeAddedBeforeTheGroupNumberChangedAsAnAdd()
        {
            // The group record answers GetDataItem, and the INPATIENT visit type answers the visit
            // type search.
            var host = new ListHost(new EmployerGroupInsurance { ID = 301, GroupName = "ACME GROUP PLAN", GroupNumber = "G-12345" }, new VisitType { ID = 1, Name = "INPATIENT" });
            // Wired by hand rather than through Open, with the list host serving as both query and
            // message service.
            var vm = new EmployerGroupInsuranceMaintenanceItemEditViewModel { DataQueryService = host, MessageService = host, EventAggregator = new EventAggregator() };
            // The navigation service is null; only the URI carrying GroupInsuranceId=301 reaches
            // Initialize.
            vm.Initialize(new NavigationContext(null, new Uri("EmployerGroupInsuranceMaintenanceItemEditView?GroupInsuranceId=301", UriKind.Relative)));

            vm.AddVisitTypeCommand.Execute(null);
            vm.VisitTypeViewModel.VisitTypeId = 1;
            vm.SaveVisitTypeCommand.Execute(null);
            vm.GroupNumber = "G-54321";
            vm.DefaultValidatingCommand.Execute(null);

            // The visit type was added before the group number changed, yet the group change is
            // sent first and the visit type follows it as an add.
            Assert.Equal(new[] { typeof(ChangeEmployerGroupInsurance), typeof(AddEmployerGroupInsuranceVisitType) }, host.Sent.Select(x => x.GetType()));
            var add = (AddEmployerGroupInsuranceVisitType)host.Sent[1];
            // The group id travels as the string "301" and the visit type id as a long. No visit
            // type group number was entered, so it is null.
            Assert.Equal(new object[] { "301", 1L, null }, new object[] { add.GroupInsuranceId, add.VisitTypeId, add.VisitTypeGroupNumber });
        }

        [Fact]
        public void ANewEmployerGroupSendsItsVisitTypesOnceItHasItsId()
        {
            // No record: the URI below has no query, so the screen opens for a new group, which
            // has no id until the host answers.
            var host = new AnsweringHost(new VisitType { ID = 1, Name = "INPATIENT" });
            var vm = new EmployerGroupInsuranceMaintenanceItemEditViewModel { DataQueryService = host, MessageService = host, EventAggregator = new EventAggregator() };
            vm.Initialize(new NavigationContext(null, new Uri("EmployerGroupInsuranceMaintenanceItemEditView", UriKind.Relative)));

            vm.GroupName = "NEW GROUP PLAN";
            vm.AddVisitTypeCommand.Execute(null);
            vm.VisitTypeViewModel.VisitTypeId = 1;
            vm.VisitTypeViewModel.VisitTypeGroupNumber = "V-1";
            vm.SaveVisitTypeCommand.Execute(null);
            vm.DefaultValidatingCommand.Execute(null);
            // Answers the first batch with id 302; only after this does the screen send its second
            // batch.
            host.AnswerDone("302");

            // Flattened over both batches: the first holds only the group add, the second the
            // group change followed by the visit type add.
            Assert.Equal(new[] { typeof(AddEmployerGroupInsurance), typeof(ChangeEmployerGroupInsurance), typeof(AddEmployerGroupInsuranceVisitType) }, host.Batches.SelectMany(x => x).Select(x => x.GetType()));
            var add = (AddEmployerGroupInsuranceVisitType)host.Batches[1][1];
            // The visit type add carries the id from the answer, which was not yet known when the
            // user saved the visit type.
            Assert.Equal(new object[] { "302", 1L, "V-1" }, new object[] { add.GroupInsuranceId, add.VisitTypeId, add.VisitTypeGroupNumber });
        }

        [Fact]
        public void GuarantorSearchOfTheInsuranceSelectorListsWhatItFinds()
        {
            // No record is needed. The search returns every GuarantorInsurer the host holds,
            // because ListHost ignores the search text.
            var host = new ListHost(null, new GuarantorInsurer { ID = "1-E", Name = "ACME CONSTRUCTION", Type = "EMPLOYER" });
            var vm = new InsuranceSearchSelectorViewModel { DataQueryService = host };
            vm.Initialize(new NavigationContext(null, new Uri("InsuranceSearchSelectorView?PatientId=301&IsAddGurantor=True", UriKind.Relative)));

            vm.GuarantorSearchCommand.Execute("ACME");

            // The found insurer is listed in Insurers under its ID.
            Assert.Equal(new[] { "1-E" }, vm.Insurers.Select(x => x.ID));
        }

        [Fact]
        public void MedicareIsLoadedAndSavedWithAChangedEligibility()
        {
            // The suffix and the eligibility's gender are objects; the screen shows their Id.
            var host = new Host(new MedicareEligible
            {
                ID = "302", Insurer = new Insurer { ID = 5, Name = "MEDICARE" }, MedicareNumber = "123456789", MedicareName = "DOE,JANE",
                Suffix = new MedicareSuffix { Id = "A" }, MedReleaseDate = new DateTime(2024, 4, 1),
                Eligibilities = { new MedicareEligibility { ID = "302||1", CoverageType = "A", StartDate = new DateTime(2015, 1, 1), Gender = new Sex { Id = "F" } } }
            });
            var vm = host.Open(new MedicareEditViewModel(), "MedicareEditView?InsuranceId=302");
            // Checks that the number and suffix loaded, along with the record's single
            // eligibility.
            Assert.Equal(new object[] { "123456789", "A", 1 }, new object[] { vm.MedicareNumber, vm.SuffixId, vm.Eligibilities.Count });

            // The edit command works on SelectedEligibility, so that is set first.
            vm.SelectedEligibility = vm.Eligibilities[0];
            vm.EditEligibilityCommand.Execute("");
            // The form is filled from the selected eligibility, gender F included.
            Assert.Equal("F", vm.EligibilityViewModel.GenderId);
            vm.EligibilityViewModel.EndDate = new DateTime(2025, 12, 31);
            vm.SaveEligibilityCommand.Execute(null);
            vm.MedicareName = "DOE,JANE B";
            vm.DefaultValidatingCommand.Execute(null);

            // The Medicare change is sent before the eligibility change, in one batch. InsurerId
            // is the insurer's ID 5 as a long.
            var change = Assert.IsType<ChangeMedicareEligible>(host.Sent[0]);
            Assert.Equal(new object[] { "302", 5L, "A", "123456789", "DOE,JANE B", new DateTime(2024, 4, 1) },
                new object[] { change.MedicareId, change.InsurerId, change.SuffixId, change.MedicareNumber, change.MedicareName, change.MedReleaseDate });
            var eligibility = Assert.IsType<ChangeMedicareEligibility>(host.Sent[1]);
            // Fields the test did not touch, such as coverage type and start date, are sent as
            // loaded; only EndDate is new.
            Assert.Equal(new object[] { "302", "302||1", "A", "F", new DateTime(2015, 1, 1), new DateTime(2025, 12, 31) },
                new object[] { eligibility.ParentId, eligibility.EligibilityId, eligibility.CoverageType, eligibility.GenderId, eligibility.StartDate, eligibility.EndDate });
        }

        [Fact]
        public void PriorAuthorizationSendsEachAddedContactWithItsOwnFields()
        {
            var host = new Host(new PriorAuthorization
            {
                ID = "301||1", Patient = new Patient { ID = "301", Name = "INSURED,ALICE" }, EncounterDate = new DateTime(2024, 1, 20), AuthorizationNumber = "AUTH-1",
                InsuranceCompany = new Insurer { ID = 3 }, AuthorizationType = new AuthorizationType { Id = "I" }, AuthorizationStatus = new AuthorizationStatus { Id = "P" }
            });
            // Wired by hand with all three host services, reference data and an event aggregator.
            var vm = new AddPreAuthViewModel { DataQueryService = host, MessageService = host, PatientWorkspaceService = host, Ref = new ReferenceDataBase { DataQueryService = host }, EventAggregator = new EventAggregator() };
            vm.Initialize(new NavigationContext(null, new Uri("AddPreAuthView?PriorAuthorizationId=301%7C%7C1", UriKind.Relative)));
            // Each round opens the add-contact form, fills it and saves it. The assertion checks
            // that the second round does not overwrite the first, so each contact keeps its own
            // person.
            foreach (var person in new[] { "REVIEWER,ANN", "REVIEWER,BOB" })
            {
                vm.OpenAddContactCommand.Execute(null);
                vm.ContactViewModel.ContactDate = new DateTime(2024, 1, 25);
                vm.ContactViewModel.ContactPerson = person;
                vm.SaveContactCommand.Execute(null);
            }
            vm.DefaultValidatingCommand.Execute(null);

            // Only the contact adds are compared, in order; the batch may hold other messages.
            Assert.Equal(new[] { "REVIEWER,ANN", "REVIEWER,BOB" }, host.Sent.OfType<AddAuthorizationContact>().Select(contact => contact.ContactPerson));
        }

        /// <summary>
        /// What the screens ask of the client's services: the record the host returns, empty reference lists, no
        /// mandatory fields, no open patient tile; the messages a save sends are kept and never answered.
        /// </summary>
        private class Host : IDataQueryService, IMessageService, IPatientWorkspaceService
        {
            /// <summary>
            /// Returned by every GetDataItem whatever resource or id is asked. The cast throws
            /// InvalidCastException if a screen asks for another type, and a null record comes back
            /// as null.
            /// </summary>
            private readonly object record;

            public Host(object record)
            {
                this.record = record;
            }

            /// <summary>
            /// Null until the first Execute, then replaced by each batch, so only the latest batch
            /// is visible.
            /// </summary>
            public List<IMessage> Sent { get; private set; }

            /// <summary>
            /// Sets every service, an application context with division 500 and patient 301 before
            /// Initialize, which receives the URI as region navigation would pass it. The view
            /// model is returned so the test can keep using it.
            /// </summary>
            public T Open<T>(T vm, string uri) where T : InsuranceViewModelBase
            {
                vm.DataQueryService = this;
                vm.MessageService = this;
                vm.PatientWorkspaceService = this;
                vm.Ref = new ReferenceDataBase { DataQueryService = this };
                vm.EventAggregator = new EventAggregator();
                vm.AppContext = new ApplicationContext { CurrentDivision = new Institution { ID = 500 } };
                vm.PatientId = "301";
                vm.Initialize(new NavigationContext(null, new Uri(uri, UriKind.Relative)));
                return vm;
            }

            /// <summary>
            /// Every reference list is empty, so lookups find nothing.
            /// </summary>
            public IObservable<IList<ReferenceData>> GetReferenceData(string resourceName, string searchText = "~all")
            {
                return Observable.Return(new List<ReferenceData>());
            }

            public IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class
            {
                return Observable.Return((T)record);
            }

            public IObservable<IList<T>> GetCachedDataItems<T>(string resourceName, string searchText = null, bool refresh = false, int minutesInCache = 5) where T : class
            {
                return Observable.Return(new List<T>());
            }

            /// <summary>
            /// The observable never emits or completes, so whatever a screen does after a reply
            /// never runs in these tests.
            /// </summary>
            public IObservable<List<MessageResponse>> Execute(params IMessage[] messages)
            {
                Sent = messages.ToList();
                return Observable.Never<List<MessageResponse>>();
            }

            /// <summary>
            /// Builds a new empty dictionary on each get, so no patient tile is ever open.
            /// </summary>
            public Dictionary<string, PatientBanner> OpenPatientTiles
            {
                get { return new Dictionary<string, PatientBanner>(); }
            }

            /// <summary>
            /// This and the other members that throw NotSupportedException make a test fail at the
            /// call if a screen reaches one of them.
            /// </summary>
            public IObservable<XElement> GetModuleCatalog() { throw new NotSupportedException(); }

            public IQbservable<T> GetDataItems<T>(string resourceName, params string[] filters) where T : class { throw new NotSupportedException(); }

            public IQbservable<T> GetDataItems<T>(string resourceName, string searchText = null) where T : class { throw new NotSupportedException(); }

            public void RemoveCachedReferenceData(string resourceName) { throw new NotSupportedException(); }

            public IObservable<TResult> GetData<T, TResult>(string resourceName, T searchParams) where T : class where TResult : class { throw new NotSupportedException(); }

            public void OpenPatientWorkspace(string patientId) { throw new NotSupportedException(); }

            public void OpenPatientWorkspace(string patientId, Action<NavigationResult> navigationCallback) { throw new NotSupportedException(); }

            public void OpenPatientWorkspace(PatientBanner patient) { throw new NotSupportedException(); }

            public void OpenPatientWorkspace(PatientBanner patient, Action<NavigationResult> navigationCallback) { throw new NotSupportedException(); }

            public void ClosePatientWorkspace(string patientId) { throw new NotSupportedException(); }

            public void AddPatientWorkspaceItem(string patientId, string itemUri, UriQuery query = null) { throw new NotSupportedException(); }

            public void OpenPatientUseCase(string patientId, string usecaseUri, UriQuery query = null) { throw new NotSupportedException(); }

            public void OpenPatientUseCase(string patientId, string usecaseUri, Action<NavigationResult> navigationCallback, UriQuery query = null) { throw new NotSupportedException(); }

            public void OpenPendingTask(PendingTaskNavigationItem item, Action<NavigationResult> navigationCallback) { throw new NotSupportedException(); }

            public void AddPatientRegionManager(string patientId, IRegionManager regionManager) { throw new NotSupportedException(); }

            public void RemovePatientRegionManager(string patientId) { throw new NotSupportedException(); }

            /// <summary>
            /// The settable properties keep whatever is assigned and start as null.
            /// </summary>
            public IRegionManager PatientWorkspaceRegionManager { get; set; }

            public Dictionary<string, WeakReference> PatientActiveInsuranceCache { get; set; }

            public PatientBanner SelectedPatient { get { return null; } }

            public bool IsPatientWorkspaceInEditMode { get { return false; } }

            public IRegionManager GetPatientRegionManager(string patientId) { throw new NotSupportedException(); }

            public void ResetPatientWorkspace(string patientId) { throw new NotSupportedException(); }

            public void OpenQuickRegister(PopupValidatingViewModel popupValidatingViewModel, string name) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The host whose searches answer the given items of the type asked for.
        /// </summary>
        private class ListHost : Host, IDataQueryService
        {
            /// <summary>
            /// Search answers of any types; each search picks out those of the type asked.
            /// </summary>
            private readonly object[] items;

            public ListHost(object record, params object[] items) : base(record)
            {
                this.items = items;
            }

            /// <summary>
            /// Because ListHost lists IDataQueryService again, this explicit implementation
            /// replaces Host's throwing overload for calls made through the interface. The filters
            /// are ignored, and OfType keeps only the items of type T, in order.
            /// </summary>
            IQbservable<T> IDataQueryService.GetDataItems<T>(string resourceName, params string[] filters)
            {
                return items.OfType<T>().ToObservable().AsQbservable();
            }
        }

        /// <summary>
        /// The list host that keeps every batch a save sends, and answers the last one as done when told to.
        /// </summary>
        private class AnsweringHost : ListHost, IMessageService
        {
            /// <summary>
            /// Each Execute call's messages, in order, so Batches[1] is the second save.
            /// </summary>
            public readonly List<IMessage[]> Batches = new List<IMessage[]>();

            /// <summary>
            /// The subject returned by the latest Execute. Earlier subjects are dropped and can no
            /// longer be answered.
            /// </summary>
            private Subject<List<MessageResponse>> answer;

            public AnsweringHost(params object[] items) : base(null, items)
            {
            }

            /// <summary>
            /// Must follow a save: before any Execute the subject is null and this throws
            /// NullReferenceException. Sends one success response carrying entityId on the latest
            /// subject without completing it.
            /// </summary>
            public void AnswerDone(string entityId)
            {
                answer.OnNext(new List<MessageResponse> { new MessageResponse(null, entityId, ResponseType.Success) });
            }

            /// <summary>
            /// Replaces Host's Execute for calls through IMessageService, so Sent stays null on
            /// this host and only Batches records what was sent.
            /// </summary>
            IObservable<List<MessageResponse>> IMessageService.Execute(params IMessage[] messages)
            {
                Batches.Add(messages);
                return answer = new Subject<List<MessageResponse>>();
            }
        }
    }
}
