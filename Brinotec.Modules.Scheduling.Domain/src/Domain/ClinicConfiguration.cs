/*
 * Holds a clinic's configuration: location and organisational references, booking limits, yes/no
 * flags, letters, and two collections of provider and privileged-user entries. Callers change
 * settings in bulk through the Change methods and SetRequiredFields. Each of these overwrites
 * every property it lists with the given argument, nulls included. The provider and
 * privileged-user lists start empty and are edited through the add, remove and default-provider
 * methods, which match entries by person or by entry id.
 */
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using System;
using Brinotec.Modules.Scheduling.Models;
using System.Linq;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ClinicConfiguration
    {

        public ClinicConfiguration()
        {
            this.Providers = new List<ClinicProviderEntity>();
            this.PrivilegedUsers = new List<ClinicPrivilegedUserEntity>();
        }

        public virtual ClinicStop CreditStopCode { get; set; }

        public virtual FacilityTreatingSpecialty TreatingSpecialty { get; set; }

        public virtual MedicalCenterDivision Division { get; set; }

        public virtual Institution Institution { get; set; }

        public virtual HospitalLocationService Service { get; set; }

        public virtual bool CollateralVisits { get; set; }

        public virtual IList<ClinicPrivilegedUserEntity> PrivilegedUsers { get; set; }
      

        public virtual DateTime? InactivateDate { get; set; }

        public virtual DateTime? ReactivateDate { get; set; }

        public virtual bool ClinicMeetsAtThisFacility { get; set; }

        public virtual bool? NonCountClinic { get; set; }

        public virtual bool? IncludeOnFileRoomLists { get; set; }

        public virtual bool? AskForCheckInOutTime { get; set; }

        public virtual bool? ProhibitAccessToClinic { get; set; }

        public virtual bool? ScheduleOnHolidays { get; set; }

        public virtual bool? RequireXrayFilms { get; set; }

        public virtual bool? VariableApptLength { get; set; }

        public virtual HospitalLocation PrincipalClinic { get; set; }

       
        public virtual string PhysicalLocation { get; set; }

        public virtual int? HourClinicDisplayBegins { get; set; }

        public virtual int? AppointmentLength { get; set; }

        public virtual DisplayIncrementsPerHour DisplayIncrementsPerHour { get; set; }

        public virtual int? OverBooksPerDayMaximum { get; set; }

        public virtual int? MaxNumDaysForFutureBooking { get; set; }

        public virtual int AllowableConsecutiveNoshows { get; set; }

        public virtual ClinicStop ClinicCode { get; set; }

        public virtual IList<ClinicProviderEntity> Providers { get; set; }

        public virtual Letter PreAppointmentLetter { get; set; }

        public virtual Letter ClinicCancellationLetter { get; set; }

        public virtual Letter ApptCancellationLetter { get; set; }

        public virtual Letter NoShowLetter { get; set; }

        /// <summary>
        /// Overwrites every general setting in one call. stopCode goes to ClinicCode while
        /// creditStopCode goes to CreditStopCode. The non-nullable nonCountClinic and
        /// includeOnFileRoomLists leave their nullable properties non-null.
        /// </summary>
        public virtual void ChangeGeneralConfiguration(string physicalLocation, bool? prohibitAccessToClinic, bool nonCountClinic, bool includeOnFileRoomLists,
           bool clinicMeetsAtThisFacility, DateTime? inactivated, DateTime? reactivated, ClinicStop creditStopCode, HospitalLocation principalClinic,
           FacilityTreatingSpecialty treatingSpecialty, MedicalCenterDivision division, Institution institution, ClinicStop stopCode, HospitalLocationService service)
        {
            this.PhysicalLocation = physicalLocation;
            this.ProhibitAccessToClinic = prohibitAccessToClinic;
            this.NonCountClinic = nonCountClinic;
            this.IncludeOnFileRoomLists = includeOnFileRoomLists;
            this.ClinicMeetsAtThisFacility = clinicMeetsAtThisFacility;
            this.InactivateDate = inactivated;
            this.ReactivateDate = reactivated;
            this.CreditStopCode = creditStopCode;
            this.PrincipalClinic = principalClinic;
            this.TreatingSpecialty = treatingSpecialty;
            this.Division = division;
            this.Institution = institution;
            this.ClinicCode = stopCode;
            this.Service = service;
        }

       
        /// <summary>
        /// Overwrites all scheduling settings. The int arguments for appointment length, display
        /// start hour and overbook maximum land in nullable properties, so after this call those
        /// three are not null. maxDaysForFutureBooking and the bool? flags may still be null.
        /// </summary>
        public virtual void ChangeSchdulingConfiguration(int lengthOfAppointment, int hourClinicDisplayBegins, int maxOverbooksPerDay, int allowableConsecutiveNoShows,
          int? maxDaysForFutureBooking, bool? variableAppointmentLength, bool? askForCheckInCheckOutTime, bool? scheduleOnHolidays,
          bool? requiredXrayFilms, bool collateralVisits, DisplayIncrementsPerHour displayIncrementsPerHour)
        {
            this.AppointmentLength = lengthOfAppointment;
            this.HourClinicDisplayBegins = hourClinicDisplayBegins;
            this.OverBooksPerDayMaximum = maxOverbooksPerDay;
            this.AllowableConsecutiveNoshows = allowableConsecutiveNoShows;
            this.MaxNumDaysForFutureBooking = maxDaysForFutureBooking;
            this.VariableApptLength = variableAppointmentLength;
            this.AskForCheckInOutTime = askForCheckInCheckOutTime;
            this.ScheduleOnHolidays = scheduleOnHolidays;
            this.RequireXrayFilms = requiredXrayFilms;
            this.CollateralVisits = collateralVisits;
            this.DisplayIncrementsPerHour = displayIncrementsPerHour;
        }

        /// <summary>
        /// Appends a new provider entry on each call without looking for an existing entry for the
        /// same person, so two calls for one provider yield two entries; compare AddPrivilegedUser.
        /// </summary>
        public virtual void AddProvider(Person provider, bool? defaultProvider, Clinic clinic)
        {
            var newProvider = new ClinicProviderEntity
            {
                Provider = provider,
                DefaultProvider = defaultProvider,
                Clinic = clinic
            };
            this.Providers.Add(newProvider);
        }

        public virtual void AddPrivilegedUser(Person person, Clinic clinic)
        {
            // Looks for an existing entry by comparing persons with ==. A repeat call for the same
            // person is then a no-op, and that entry's Clinic stays as it was.
            var privilegedUserEntity = this.PrivilegedUsers.FirstOrDefault(x => x.PrivilegedUser == person);
            if (privilegedUserEntity == null)
            {   
                privilegedUserEntity = new ClinicPrivilegedUserEntity
                {
                    PrivilegedUser = person,
                    Clinic = clinic
                };
                this.PrivilegedUsers.Add(privilegedUserEntity);
            }
        }

        /// <summary>
        /// Returns the removed entry, or null when no entry has the given id.
        /// </summary>
        public virtual ClinicPrivilegedUserEntity RemovePrivilegedUser(string clinicPrivilegedUserId)
        {
            var user = this.PrivilegedUsers.FirstOrDefault(x => x.Id == clinicPrivilegedUserId);
            this.PrivilegedUsers.Remove(user);
            return user;
        }

        /// <summary>
        /// Expects clinicProviderId to match an entry. The entry's Clinic is cleared before it
        /// leaves the list, so the removed entry no longer points at the clinic.
        /// </summary>
        public virtual void RemoveProvider(string clinicProviderId)
        {
            var privileges = this.Providers.FirstOrDefault(x => x.Id == clinicProviderId);
            privileges.Clinic = null;
            this.Providers.Remove(privileges);
        }

        /// <summary>
        /// Makes one provider the default in a single pass. With a null clinicProviderId the match
        /// is by the provider person's id, otherwise by the entry id. Matching entries become true,
        /// and any other entry that was true becomes false. Example: entries A (true), B (null) and
        /// C (false), called with B's entry id, give A false, B true and C unchanged. Entries whose
        /// flag is null stay null rather than becoming false.
        /// </summary>
        public virtual void SetDefaultProvider(string clinicProviderId, string providerId)
        {
            foreach (var clinicProviderEntity in this.Providers)
            {
                if (clinicProviderId == null && clinicProviderEntity.Provider.Id == providerId)
                {
                    clinicProviderEntity.DefaultProvider = true;
                }else if (clinicProviderEntity.Id == clinicProviderId)
                {
                    clinicProviderEntity.DefaultProvider = true;
                }else if (clinicProviderEntity.DefaultProvider == true)
                {
                    clinicProviderEntity.DefaultProvider = false;
                }
            }
        }


        /// <summary>
        /// Sets only the listed core fields, a subset of what the two Change methods write; every
        /// other setting keeps its current value.
        /// </summary>
        public virtual void SetRequiredFields(MedicalCenterDivision division, Institution institution, ClinicStop stopCode,
          bool clinicMeetsAtThisFacility, bool nonCountClinic, int lengthofAppointment, DisplayIncrementsPerHour displayIncrementsPerHour,
          int maxOverbooksPerDay, int? maxDaysForFutureBooking, int allowableConsecutiveNoShows)
        {
            this.Division = division;
            this.Institution = institution;
            this.ClinicCode = stopCode;
            this.ClinicMeetsAtThisFacility = clinicMeetsAtThisFacility;
            this.NonCountClinic = nonCountClinic;
            this.AppointmentLength = lengthofAppointment;
            this.DisplayIncrementsPerHour = displayIncrementsPerHour;
            this.OverBooksPerDayMaximum = maxOverbooksPerDay;
            this.MaxNumDaysForFutureBooking = maxDaysForFutureBooking;
            this.AllowableConsecutiveNoshows = allowableConsecutiveNoShows;
        }

        /// <summary>
        /// Argument order differs from assignment order: cancelLetter becomes
        /// ClinicCancellationLetter and patCancelLetter becomes ApptCancellationLetter, so check
        /// positions when calling.
        /// </summary>
        public void ChangeLetters(Letter preAppLetter, Letter noShowLetter, Letter cancelLetter, Letter patCancelLetter)
        {
            this.PreAppointmentLetter = preAppLetter;
            this.ClinicCancellationLetter = cancelLetter;
            this.NoShowLetter = noShowLetter;
            this.ApptCancellationLetter = patCancelLetter;
        }
    }
}
