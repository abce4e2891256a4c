/*
 * Records patient admission, transfer, update, cancellation and discharge movements by running
 * named NHibernate queries on the unit of work's session, and checks discharge eligibility by
 * reading movement and visit records through a query repository. Each write method fetches a named
 * query, binds its arguments by position, and returns the query's single result as a string or as
 * a parsed number. DateTime arguments are first turned into a compact numeric text by the
 * ConvertToInternalDateTimeString extension at the end of the file. The service keeps no state
 * beyond the two injected dependencies.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;
using NHibernate;
using System;
using System.Globalization;
using System.Linq;

namespace Brinotec.Modules.Adt.Services
{
    /// <summary>
    /// Write operations share the session held by the injected unit of work, while
    /// CanDischargePatient reads only through the query repository.
    /// </summary>
    public class AdtVisitService : IAdtVisitService
    {
        /// <summary>
        /// Supplies the session whose named queries perform every movement operation.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;
        /// <summary>
        /// Used only for the LINQ lookups in CanDischargePatient.
        /// </summary>
        private readonly IQueryRepository queryRepository;

        public AdtVisitService(IUnitOfWork unitOfWork, IQueryRepository queryRepository)
        {
            this.unitOfWork = unitOfWork;
            this.queryRepository = queryRepository;
        }
                
        /// <summary>
        /// These strings are the names that GetNamedQuery looks up, so they must match the named
        /// queries registered with the session. The property name need not match its string;
        /// CancelPatientMovement resolves to "CancelMovement".
        /// </summary>
        private static string AdmitMovement { get { return "AdmitMovement"; } }
        private static string TransferMovement { get { return "TransferMovement"; } }
        private static string SpecialtyTransferMovement { get { return "SpecialtyTransferMovement"; } }
        private static string AddPatientMovement { get { return "AddPatientMovement"; } }
        private static string UpdatePatientMovement { get { return "UpdatePatientMovement"; } }
        private static string CancelPatientMovement { get { return "CancelMovement"; } }
        private static string DischargePatientMovement { get { return "DischargePatientMovement"; } }

        /// <summary>
        /// Finds the movement whose ID equals admissionIen, then the visit whose ID equals that
        /// movement's VisitFileEntry. Returns true only when both exist and the visit's
        /// DependentEntryCount is above zero; a missing movement or a missing visit yields false.
        /// </summary>
        public bool CanDischargePatient(string admissionIen)
        {
            var movement = queryRepository.Query<PatientMovement>()
                .FirstOrDefault(x => x.ID == admissionIen);

            if (movement != null)
            {
                var visitIen = movement.VisitFileEntry;
                var visit = queryRepository.Query<AdtVisit>()
                    .FirstOrDefault(x => x.ID == visitIen);
                
                if (visit != null)
                {
                    return visit.DependentEntryCount > 0;
                }
            }

            return false;
        }

        public string AdmitPatient(string userId, string facilityId, string patientId, DateTime movementDatimeTime, string shortDiagnosis, string wardId, string roomId,
            string admissionSourceCode, string admissionType, string specialtyId, string admittingPhyscian, string attendingPhysician, string admissionCode,
            string conditionId, string excludeFromDir, string referringProvider, string transferFacilityId, string diagnosis)
        {
            // The parameters are bound by position from 0 to 17, so their order must match the
            // placeholders in the named query's definition.
            var query = unitOfWork.Session.GetNamedQuery(AdmitMovement);
            query.SetParameter<string>(0, userId);
            query.SetParameter<string>(1, facilityId);
            query.SetParameter<string>(2, patientId);
            // The movement time is sent as text in the internal date format produced by the
            // extension below, not as a DateTime.
            query.SetParameter<string>(3, movementDatimeTime.ConvertToInternalDateTimeString());
            query.SetParameter<string>(4, shortDiagnosis);
            query.SetParameter<string>(5, wardId);
            query.SetParameter<string>(6, roomId);
            query.SetParameter<string>(7, admissionSourceCode);
            query.SetParameter<string>(8, admissionType);
            query.SetParameter<string>(9, specialtyId);
            query.SetParameter<string>(10, admittingPhyscian);
            query.SetParameter<string>(11, attendingPhysician);
            query.SetParameter<string>(12, admissionCode);
            query.SetParameter<string>(13, conditionId);
            query.SetParameter<string>(14, excludeFromDir);
            query.SetParameter<string>(15, referringProvider);
            query.SetParameter<string>(16, transferFacilityId);
            query.SetParameter<string>(17, diagnosis);
            
            // ToString is called on the result without a null check, so the query must return a
            // value.
            return query.UniqueResult().ToString();
        }

        public string TransferWard(string userId, string facilityId, string patientId, DateTime movementDatimeTime, string wardId, string roomId, string admissionId)
        {
            // Binds seven positional parameters in the order the TransferMovement query expects.
            var query = unitOfWork.Session.GetNamedQuery(TransferMovement);
            query.SetParameter<string>(0, userId);
            query.SetParameter<string>(1, facilityId);
            query.SetParameter<string>(2, patientId);
            query.SetParameter<string>(3, movementDatimeTime.ConvertToInternalDateTimeString());
            query.SetParameter<string>(4, wardId);
            query.SetParameter<string>(5, roomId);
            query.SetParameter<string>(6, admissionId);

            return query.UniqueResult().ToString();
        }

        public string TransferSpecialty(string userId, string facilityId, string patientId, DateTime movementDatimeTime,
            string movementSpecialityId, string attendingPhysicianId, string diagnosis, string admissionId)
        {
            // Binds eight positional parameters. The admission identifier comes last, at index 7.
            var query = unitOfWork.Session.GetNamedQuery(SpecialtyTransferMovement);
            query.SetParameter<string>(0, userId);
            query.SetParameter<string>(1, facilityId);
            query.SetParameter<string>(2, patientId);
            query.SetParameter<string>(3, movementDatimeTime.ConvertToInternalDateTimeString());
            query.SetParameter<string>(4, movementSpecialityId);
            query.SetParameter<string>(5, attendingPhysicianId);
            query.SetParameter<string>(6, diagnosis);
            query.SetParameter<string>(7, admissionId);
            
            return query.UniqueResult().ToString();
        }

        /// <summary>
        /// This function is used to call the add movement query, which moves the patient based on the movement type.
        /// </summary>
        /// <param name="patientIen">IEN of the patient in the patient file</param>
        /// <param name="patientMovementType">Type of movement that's occurring</param>
        /// <param name="movementIen">IEN of the movement record</param>
        /// <param name="specialtyMovementIen">IEN of the movement in the specialty transfer file</param>
        public long AddMovement(string patientIen, int patientMovementType, string movementIen, string specialtyMovementIen)
        {
            // Each identifier is parsed only to validate it, and any unparsable value returns 0
            // without running the query. The patient argument is still bound as the original
            // string.
            long patientId;
            if (!long.TryParse(patientIen, out patientId))
                return 0;

            double movementId;
            if (!double.TryParse(movementIen, out movementId))
                return 0;

            // The specialty movement is optional. Null, empty or whitespace text leaves it at 0,
            // but text that is present and not numeric causes an early return of 0.
            double specialtyMvmtId = 0;
            if (!string.IsNullOrWhiteSpace(specialtyMovementIen) && !double.TryParse(specialtyMovementIen, out specialtyMvmtId))
                return 0;

            var query = unitOfWork.Session.GetNamedQuery(AddPatientMovement);
            query.SetParameter(0, patientIen);
            // The movement type is bound as invariant-culture text, for example 3 becomes "3".
            query.SetParameter(1, patientMovementType.ToString(CultureInfo.InvariantCulture));
            // The movement identifiers are bound as doubles rather than as strings.
            query.SetParameter(2, movementId);
            query.SetParameter(3, specialtyMvmtId);

            var result = query.UniqueResult();

            // A return value of 0 covers every failure path: a failed parse, a null result, or a
            // result that is not a whole number. For example, a result of "1234" returns 1234,
            // while "12.5" returns 0.
            if (result == null)
                return 0;

            long tempAdmissionId;
            return long.TryParse(result.ToString(), out tempAdmissionId) ? tempAdmissionId : 0;
        }

        /// <summary>
        /// This function is used to call the update movement query, which will
        /// update the admission
        /// </summary>
        /// <param name="patientIen">IEN of the patient in the patient file</param>
        /// <param name="admitDate">Date and time patient was admitted</param>
        public string UpdateMovement(string patientIen, string admissionId, string diagnosis, DateTime admitDate, string admitTypeSource04,
            string ub92Code, string wardId, string roomBed, string treatingSpecialtyGarralinCode, string admittingMdGarralinAdc,
            string primaryMdGarralinAdc, string attendingMdGarralinAdc, string exludeDir, string admittingDiag, string movementType,
            string userId, string facilityId)
        {
            // Unlike the earlier methods, these calls use the untyped SetParameter overload. Each
            // parameter's type is therefore taken from its argument, and every argument except the
            // admit date is already a string.
            var query = unitOfWork.Session.GetNamedQuery(UpdatePatientMovement);


            query.SetParameter(0, patientIen);
            query.SetParameter(1, admissionId);
            query.SetParameter(2, diagnosis);
            // Only the admit date goes through the internal date conversion.
            query.SetParameter(3, admitDate.ConvertToInternalDateTimeString());
            query.SetParameter(4, admitTypeSource04);
            query.SetParameter(5, ub92Code);
            query.SetParameter(6, wardId);
            query.SetParameter(7, roomBed);
            query.SetParameter(8, treatingSpecialtyGarralinCode);
            query.SetParameter(9, admittingMdGarralinAdc);
            query.SetParameter(10, primaryMdGarralinAdc);
            query.SetParameter(11, attendingMdGarralinAdc);
            query.SetParameter(12, exludeDir);
            query.SetParameter(13, admittingDiag);
            query.SetParameter(14, movementType);
            query.SetParameter(15, userId);
            query.SetParameter(16, facilityId);
            
            return query.UniqueResult().ToString();
        }

        /// <param name="patientIen">IEN of the patient in the patient file</param>
        /// <param name="admissionDateTime">Admit date time of patient movement</param>
        public long CancelMovement(string patientIen, DateTime admissionDateTime, int transaction, string admissionId)
        {
            // The transaction number is bound as an int, not as text.
            var query = unitOfWork.Session.GetNamedQuery(CancelPatientMovement);
            query.SetParameter(0, patientIen);
            query.SetParameter(1, admissionDateTime.ConvertToInternalDateTimeString());
            query.SetParameter(2, transaction);
            query.SetParameter(3, admissionId);

            var result = query.UniqueResult();

            // Follows the same rule as AddMovement: a null or non-integer result is reported as 0.
            if (result == null)
                return 0;

            long tempAdmissionId;

            return long.TryParse(result.ToString(), out tempAdmissionId) ? tempAdmissionId : 0;
        }

        /// <summary>
        /// This function is used to call the discharge movement query, which discharges the patient
        /// and creates an adt movement.
        /// </summary>
        /// <param name="patientIen">IEN for admitted patient</param>
        /// <param name="eventDateTime">Date and time of discharge</param>
        /// <param name="typeOfDischarge">Type of discharge: A - Against Medical Advice, X - Expired, Blank - Regular, or T - Transfer to another facility</param>
        public string DischargeMovement(string patientIen, DateTime eventDateTime, long dischargeStatusId, string typeOfDischarge, long transferFacility, string userId, string facilityId, string admissionId, bool isReAdmit)
        {
            // The nine parameters mix types: the status and transfer facility are bound as longs,
            // the readmit flag as a bool, and the rest as strings.
            var query = unitOfWork.Session.GetNamedQuery(DischargePatientMovement);
            query.SetParameter(0, patientIen);
            query.SetParameter(1, eventDateTime.ConvertToInternalDateTimeString());
            query.SetParameter(2, dischargeStatusId);
            query.SetParameter(3, typeOfDischarge);
            query.SetParameter(4, transferFacility);
            query.SetParameter(5, userId);
            query.SetParameter(6, facilityId);
            query.SetParameter(7, admissionId);
            query.SetParameter(8, isReAdmit);

            // As in the other string-returning methods, the query must produce a non-null result.
            return query.UniqueResult().ToString();
        }
    }

    /// <summary>
    /// Produces the date-time text bound by every movement query in AdtVisitService.
    /// </summary>
    public static class InternalStringExtension
    {
        /// <summary>
        /// Builds the year minus 1700 followed by a two-digit month and a two-digit day, then a dot
        /// and HHMMSS with trailing zeros removed. For 2015-03-07 14:30:00 this gives 315 then "03"
        /// and "07", so "3150307", and then "143000" trimmed to "1430", for "3150307.1430".
        /// </summary>
        public static string ConvertToInternalDateTimeString(this DateTime dateTime)
        {
            string mth, dts;
            string dt;

            mth = dateTime.Month.ToString(CultureInfo.InvariantCulture);
            dts = dateTime.Day.ToString(CultureInfo.InvariantCulture);
            // Month and day are padded to two digits by prepending "0" when they are single
            // digits. The year offset is not padded, so 1999 becomes "299".
            dt = (dateTime.Year - 1700) + (mth.Length == 2 ? mth : ("0" + mth))
                + (dts.Length == 2 ? dts : ("0" + dts));

            var ts1 = dateTime.Hour.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            var ts2 = dateTime.Minute.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            var ts3 = dateTime.Second.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            var ts = ts1 + ts2 + ts3;
            // TrimEnd strips every trailing zero, not just the seconds field. For example,
            // 14:30:10 becomes "14301", and exactly midnight leaves nothing after the dot, giving
            // a result such as "3150307.".
            return dt + "." + ts.TrimEnd('0');
        }
    }
}
