/*
 * Groups appointments under one clinic and appointment time; the constructor starts Appointments
 * as an empty list so a new slot accepts additions without a null check.
 */
using System;
using System.Collections.Generic;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ResourceAppointmentSlotEntity : Entity<string>
    {
        public ResourceAppointmentSlotEntity()
        {
            Appointments = new List<ResourceAppointmentEntity>();
        }

        public virtual DateTime IEN { get; set; }
        public virtual Clinic Clinic { get; set; }
        public virtual DateTime AppointmentDateTime { get; set; }
        public virtual IList<ResourceAppointmentEntity> Appointments { get; set; }
    }
}
