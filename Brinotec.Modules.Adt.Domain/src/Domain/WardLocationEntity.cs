/*
 * Ward location aggregate that ties a named ward to its division, hospital location, ward
 * definition and list of room beds. CreateWardLocation assigns its fields and then writes itself
 * into the hospital location and the ward definition, so both of those objects point back to this
 * ward. ChangeWardLocation edits only the name, nursing service, seriously-ill setting and print
 * order. The division is changed separately through ChangeDivision. AddRoomBed and RemoveRoomBed
 * use Contains, so the bed list holds no duplicates under RoomBed equality.
 */
#region

using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;

#endregion

namespace Brinotec.Modules.Adt.Domain.Domain {
    public class WardLocationEntity : AggregateRoot<long> {
        /// <summary>
        /// Defaults make a fresh instance usable: PrimaryLocation reads "UNKNOWN" and Beds is an
        /// empty list.
        /// </summary>
        public WardLocationEntity() {
            PrimaryLocation = "UNKNOWN";
            Beds = new List<RoomBed>();
        }

        public virtual string Name { get; set; }
        public virtual WardLocationNursingService NServ { get; set; }
        public virtual SeriouslyIll SeriouslyIll { get; set; }
        public virtual double PrintOrder { get; set; }
        public virtual MedicalCenterDivision Division { get; set; }
        public virtual WardDefinitionEntity WardDefinition { get; set; }
        public virtual HospitalLocationEntity HospitalLocation { get; set; }
        public virtual WardLocationSpecialty Specialty { get; set; }
        public virtual bool PrintWardOnWristband { get; set; }
        public virtual string PrimaryLocation { get; set; }
        public virtual SpecialtyService Service { get; set; }
        public virtual bool? RaiMdsWard { get; set; }
        public virtual bool? IntermediateMedicine { get; set; }
        public virtual string BedSection { get; set; }
        public virtual int? FyTarget { get; set; }
        public virtual int? Terminal { get; set; }
        public virtual string GlHeader { get; set; }
        public virtual string NodeHeader { get; set; }
        public virtual bool CurrentlyOutOfService { get; set; }
        public virtual int BedsOutOfService { get; set; }
        public virtual int AuthorizedBeds { get; set; }
        public virtual int OperatingBeds { get; set; }
        public virtual string AcuityClass { get; set; }
        public virtual IList<RoomBed> Beds { get; set; }

        /// <summary>
        /// Both hospitalLocation and wardDefinition must be non-null. The back-links below
        /// dereference them after the fields are already assigned, so a null argument throws and
        /// leaves this object partly set.
        /// </summary>
        public virtual void CreateWardLocation(string name, MedicalCenterDivision division, WardLocationNursingService nserv, SeriouslyIll seriouslyIll,
                                       double printOrder, HospitalLocationEntity hospitalLocation, WardDefinitionEntity wardDefinition) {
            Name = name;
            Division = division;
            NServ = nserv;
            SeriouslyIll = seriouslyIll;
            PrintOrder = printOrder;
            HospitalLocation = hospitalLocation;
            WardDefinition = wardDefinition;

            HospitalLocation.WardLocationFilePointer = this;
            WardDefinition.WardLocation = this;
        }

        public virtual void ChangeDivision(MedicalCenterDivision division) {
            // Assigns only when the new division differs by Equals, so passing an equal value
            // leaves the property unchanged.
            if (!Division.Equals(division)) {
                Division = division;
            }
        }

        public virtual void ChangeWardLocation(string name, WardLocationNursingService nserv, SeriouslyIll seriouslyIll,
                                       double printOrder) {
            Name = name;
            NServ = nserv;
            SeriouslyIll = seriouslyIll;
            PrintOrder = printOrder;
        }

        /// <summary>
        /// A bed already present by equality is ignored, so repeated calls with the same bed add it
        /// once.
        /// </summary>
        public virtual void AddRoomBed(RoomBed bed) {
            if (!Beds.Contains(bed)) {
                Beds.Add(bed);
            }
        }


        /// <summary>
        /// Removing a bed that is not in the list is a no-op.
        /// </summary>
        public virtual void RemoveRoomBed(RoomBed bed) {
            if (Beds.Contains(bed)) {
                Beds.Remove(bed);
            }
        }
    }
}
