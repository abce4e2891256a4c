/*
 * Hospital location aggregate keyed by a long id, which CreateWard sets up as a ward. That call
 * fixes the type code and the type extension to the ward values and takes the institution from the
 * given division. ChangeNameAbbreviation and ChangeDivision edit it afterwards, with
 * ChangeDivision keeping Institution in step with the division.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using System;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class HospitalLocationEntity : AggregateRoot<long>
    {
        public virtual string Name { get; set; }
        public virtual string Abbreviation { get; set; }
        public virtual string Type { get; set; }
        public virtual LocationType TypeExtension { get; set; }
        public virtual Institution Institution { get; set; }
        public virtual MedicalCenterDivision Division { get; set; }
        public virtual WardLocationEntity WardLocationFilePointer { get; set; }

        /// <summary>
        /// A null division throws ArgumentNullException before any field is written, so a failed
        /// call leaves the entity as it was.
        /// </summary>
        public virtual void CreateWard(string name, string abbreviation, MedicalCenterDivision division)
        {
            if (division == null)
            {
                throw new ArgumentNullException();
            }

            Name = name;
            Abbreviation = abbreviation;
            Type = "W";
            TypeExtension = new LocationType
            {
                Id = "3",
                Code = "W",
                Name = "WARD"
            };
            Division = division;
            // Read from the division just stored; a division whose Institution is null leaves this
            // location's Institution null.
            Institution = Division.Institution;
        }

        public virtual void ChangeNameAbbreviation(string name, string abbreviation)
        {
            Name = name;
            Abbreviation = abbreviation;
        }

        public virtual void ChangeDivision(MedicalCenterDivision division)
        {
            if (division == null) throw new ArgumentNullException();
            // Expects Division to be set already, as CreateWard does; if it is null, the Equals
            // call throws NullReferenceException.
            if (!Division.Equals(division)) Division = division;
            // Institution follows the new division's institution whether or not the division
            // itself changed.
            if (Institution == null) Institution = division.Institution;
            else
            {
                if (!Institution.Equals(division.Institution)) Institution = division.Institution;

            }
        }
    }
}
