/*
 * Holds one clinic's settings: name, contact and location details, activation dates, stop codes,
 * division and institution links, appointment length and display options, booking and no-show
 * limits, letter texts and check-in behaviour. Every member is a plain auto-property except
 * Providers, whose getter hands out a copy of the stored list, so callers change the providers
 * only by assigning a whole list.
 */
namespace Brinotec.Modules.Scheduling.Models
{
    using System;
    using System.Collections.Generic;

    using System.Linq;

    using Common;
    using Common.Models;

    public class ClinicConfigurationParameters : Model<string>
    {
        /// <summary>
        /// Backing store for Providers; it starts null, but the constructor replaces it with an
        /// empty list before any caller can read it.
        /// </summary>
        private IList<ClinicProvider> providers = null;

        /// <summary>
        /// Seeding an empty list through the setter gives ToList in the getter a non-null source,
        /// so a new instance reports zero providers.
        /// </summary>
        public ClinicConfigurationParameters()
        {
            this.Providers = new List<ClinicProvider>();
        }

        public HospitalLocationService Service { get; set; }

        // These are from Hospital Location object
        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public string PhysicalLocation { get; set; }

        public string Telephone { get; set; }

        public bool ProhibitAccessToClinic { get; set; }

        public bool NonCountClinic { get; set; }

        public bool IncludeOnFileRoomLists { get; set; }

        public bool ClinicMeetsAtThisFacility { get; set; }
        
        public DateTime? InactivateDate { get; set; }
        
        public DateTime? ReactivateDate { get; set; }

        public ClinicStop CreditStopCode { get; set; }

        public HospitalLocation PrincipalClinic { get; set; }

        public FacilityTreatingSpecialty TreatingSpecialty { get; set; }

        public MedicalCenterDivision Division { get; set; }

        public Institution Institution { get; set; }

        public ClinicStop StopCode { get; set; }

        public int LengthOfAppointment { get; set; }

        public int HourClinicDisplayBegins { get; set; }

        public DisplayIncrementsPerHour DisplayIncrementsPerHour { get; set; }

        public int MaxOverbooksPerDay { get; set; }

        public int AllowableConsecutiveNoShows { get; set; }

        public int? MaxDaysForFutureBooking { get; set; }

        public bool? VariableAppointmentLength { get; set; }

        public bool? AskForCheckInCheckOutTime { get; set; }
        
        public bool? ScheduleOnHolidays { get; set; }

        public bool? RequiredXrayFilms { get; set; }
        
        public bool CollateralVisits { get; set; }
        
        /// <summary>
        /// Reads and writes behave differently: the getter returns a new list built by ToList,
        /// while the setter keeps the caller's list reference itself.
        /// </summary>
        public List<ClinicProvider> Providers
        {
            get
            {
                // Adding to or removing from the returned copy leaves the stored providers
                // unchanged; to change them, build a list and assign it back.
                return this.providers.ToList();
            }
            set
            {
                // Stores the given list without copying, so later edits the caller makes to that
                // same list show up in the next read.
                this.providers = value;
            }
        }

        public string PreAppointmentLetter { get; set; }

        public string NoShowLetter { get; set; }

        public string ClinicCancellationLetter { get; set; }

        public string AppointmentCancellationLetter { get; set; }
        
        public bool PrintHealthSummary { get; set; }
        
        public bool PrintAddressInsuranceUpdate { get; set; }

        public bool CreateVisitAtCheckin { get; set; }

        public bool MultipleClinicCodesUsed { get; set; }
        
        public bool VisitProviderRequired { get; set; }
        
        public bool OtherInfoOnCheckin { get; set; }
        
        public ServiceSection HospitalServiceSection { get; set; }
        
        public int WaitingPeriodForNoShows { get; set; }
        
        public PrintRxProfiles PrintRxProfiles { get; set; }

        public ClinicServiceCategory ClinicServiceCategory { get; set; }
        
        public string PyxisLocation { get; set; }
    }
}
