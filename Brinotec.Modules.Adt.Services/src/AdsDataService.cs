/*
 * Builds per-day patient lists for one institution from AdsMovement records read through the
 * injected query repository. GetAdsStats turns its date argument into a one-day inclusive time
 * window, and the type code then picks one of eight queries. Each query filters movements by
 * institution, transaction id and time, and orders them by patient name. The rows that survive
 * become AdsData rows carrying a specialty code, a ward abbreviation, the patient's health record
 * number for that institution and the patient name. Types 7 and 8 instead put a "previous ->
 * current" pair into the specialty code field. The service keeps no state beyond the repository.
 */
namespace Brinotec.Modules.Adt.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.Adt.Shared.Models;

    public class AdsDataService : IAdsDataService
    {
        /// <summary>
        /// Source for every movement query; it is set once by the constructor and never replaced.
        /// </summary>
        private readonly IQueryRepository repository;

        public AdsDataService(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// The type code selects which list is produced, and any value outside 1 to 8 matches no
        /// case and yields an empty list. Rows come out in patient-name order because each query
        /// sorts before ToList, and the filtering done afterwards keeps that order.
        /// </summary>
        public List<AdsData> GetAdsStats(DateTime id, long institutionId, int type)
        {
            // Both bounds are inclusive. For id = midnight on a day, the window runs from 00:00:00
            // to 23:59:59 of that day.
            var start = id;
            // The time of day in id is not stripped, so a start of 08:30 gives a window that ends
            // at 08:29:59 on the next day.
            var end = id.AddDays(1).AddSeconds(-1);
           
            // Collects the rows from whichever case runs; the method returns a copy of it.
            var ms10 = new List<AdsData>();
            switch (type)
            {
                // Type 1 reads movements with transaction id "1" whose WardLocation belongs to the
                // institution.
                case 1:
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.WardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "1" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList())
                    {
                        // Keeps rows whose current specialty name contains neither OBSERVATION nor
                        // NEWBORN and whose previous specialty, if it has one, is not observation;
                        // a null previous specialty passes. The match is an upper-cased substring
                        // test, so "Observation Medicine" counts as observation.
                        if (!a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("OBSERVATION") && !a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("NEWBORN") && (a.PreviousFacilityTreatingSpecialty == null || !a.PreviousFacilityTreatingSpecialty.Name.ToUpper().Contains("OBSERVATION")))
                        {
                            // PatientHrn is the record number from the patient's first health
                            // record number whose facility id equals the institution id as text
                            // (institutionId 500 matches "500"). It is null when none matches, and
                            // every case uses this same mapping.
                            ms10.Add(new AdsData
                            {
                                TreatingSpecialityCode = a.CurrentFacilityTreatingSpecialty.Code,
                                WardAbbreviation = a.CurrentWardLocation.Abbreviation,
                                PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                                PatientName = a.Patient.Name
                            });
                        }
                    }
                    break;
                
                // Type 2 reads transaction id "3", matches the institution through
                // CurrentWardLocation instead of WardLocation, and does not check the previous
                // specialty.
                case 2:
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "3" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList())
                    {
                        if (!a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("OBSERVATION") && !a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("NEWBORN"))
                        {
                            ms10.Add(new AdsData
                            {
                                TreatingSpecialityCode = a.CurrentFacilityTreatingSpecialty.Code,
                                WardAbbreviation = a.CurrentWardLocation.Abbreviation,
                                PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                                PatientName = a.Patient.Name
                            });
                        }
                    }
                    break;

                // Type 3 runs type 1's query but keeps rows where either the current or the
                // previous specialty name contains OBSERVATION.
                case 3:
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.WardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "1" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList())
                    {
                        if (a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("OBSERVATION") || (a.PreviousFacilityTreatingSpecialty != null && a.PreviousFacilityTreatingSpecialty.Name.ToUpper().Contains("OBSERVATION")))
                        {
                            ms10.Add(new AdsData
                            {
                                TreatingSpecialityCode = a.CurrentFacilityTreatingSpecialty.Code,
                                WardAbbreviation = a.CurrentWardLocation.Abbreviation,
                                PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                                PatientName = a.Patient.Name
                            });
                        }
                    }
                    break;

                // Type 4 runs type 2's query and keeps only rows whose current specialty is
                // observation.
                case 4:
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "3" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList())
                    {
                        if (a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("OBSERVATION"))
                        {
                            ms10.Add(new AdsData
                            {
                                TreatingSpecialityCode = a.CurrentFacilityTreatingSpecialty.Code,
                                WardAbbreviation = a.CurrentWardLocation.Abbreviation,
                                PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                                PatientName = a.Patient.Name
                            });
                        }
                    }
                    break;

                // Type 5 runs type 1's query and keeps current newborn specialties. Observation is
                // not checked here, so a name containing both words appears both here and in type
                // 3.
                case 5:
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.WardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "1" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList())
                    {
                        if (a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("NEWBORN"))
                        {
                            ms10.Add(new AdsData
                            {
                                TreatingSpecialityCode = a.CurrentFacilityTreatingSpecialty.Code,
                                WardAbbreviation = a.CurrentWardLocation.Abbreviation,
                                PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                                PatientName = a.Patient.Name
                            });
                        }
                    }
                    break;

                // Type 6 applies type 5's newborn filter to type 2's query.
                case 6:
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.Transaction.Id == "3" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList())
                    {
                        if (a.CurrentFacilityTreatingSpecialty.Name.ToUpper().Contains("NEWBORN"))
                        {
                            ms10.Add(new AdsData
                            {
                                TreatingSpecialityCode = a.CurrentFacilityTreatingSpecialty.Code,
                                WardAbbreviation = a.CurrentWardLocation.Abbreviation,
                                PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                                PatientName = a.Patient.Name
                            });
                        }
                    }
                    break;
                // Type 7 reads institution movements that have no transfer check-out movement and
                // any transaction id except "1".
                case 7:
                    // The ward null checks run in memory after ToList, so only rows that have both
                    // a ward and a previous ward are mapped.
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && x.TransferCheckOutMovement == null && x.Transaction.Id != "1" && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList().Where(x => x.WardLocation != null && x.PreviousWardLocation != null))
                    {
                        // Builds the ward-change text that goes into TreatingSpecialityCode; for
                        // example, previous ward 3W and ward 4E give "3W -> 4E". WardAbbreviation
                        // is left unset for this type.
                        string p1 = a.PreviousWardLocation == null ? "" : a.PreviousWardLocation.Abbreviation;
                        string cw1 = a.WardLocation == null ? "" : a.WardLocation.Abbreviation;

                        ms10.Add(new AdsData
                        {
                            TreatingSpecialityCode = p1 + " -> " + cw1,
                           
                            PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                            PatientName = a.Patient.Name
                        });
                    }
                    break;
                // Type 8 reads institution movements whose transaction id is not "1" and that
                // either have no transfer check-out movement or have transaction id "3".
                case 8:
                    // The in-memory filter keeps rows where both specialties are set and the
                    // previous specialty is a different object from FacilityTreatingSpecialty. The
                    // cast to object makes this a reference comparison, not a comparison of codes.
                    foreach (var a in this.repository.Query<AdsMovement>().Where(x => x.CurrentWardLocation.Division.Institution.ID == institutionId && (x.TransferCheckOutMovement == null || x.Transaction.Id == "3") && (x.Transaction.Id != "1" || x.Transaction.Id == "3") && x.Datetime >= start && x.Datetime <= end).OrderBy(x => x.Patient.Name).ToList().Where(x => x.FacilityTreatingSpecialty != null && x.PreviousFacilityTreatingSpecialty != null && (object)x.PreviousFacilityTreatingSpecialty != (object)x.FacilityTreatingSpecialty))
                    {
                        // The text pairs the previous code with the current specialty's code; for
                        // example, previous MED and current SURG give "MED -> SURG".
                        string ps = a.PreviousFacilityTreatingSpecialty == null ? "" : a.PreviousFacilityTreatingSpecialty.Code;
                        string cs = a.CurrentFacilityTreatingSpecialty == null ? "" : a.CurrentFacilityTreatingSpecialty.Code;
                        ms10.Add(new AdsData
                        {
                            TreatingSpecialityCode = ps + " -> " + cs,

                            PatientHrn = a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()) == null ? null : a.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == institutionId.ToString()).RecordNumber,
                            PatientName = a.Patient.Name
                        });
                    }
                    break;
            }

            // Returns a fresh list, so the caller does not hold ms10 itself.
            return new List<AdsData>(ms10);
        }
    }
}
