/*
 * Persistent holiday with a name and a date. Change and Add both just overwrite Name and Date, so
 * they behave the same, and neither checks for another holiday on that date.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class HolidayEntity : AggregateRoot<long>
    {
        public virtual DateTime Date { get; set; }
        public virtual string Name { get; set; }
        public virtual void Change( string name, DateTime date)
        {
            this.Name = name;
            this.Date = date;
        }

        public virtual void Add(string name, DateTime date)
        {
            this.Name = name;
            this.Date = date;
        }
    }
}
