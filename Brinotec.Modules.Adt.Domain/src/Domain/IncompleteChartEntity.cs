/*
 * Tracks an incomplete chart's workflow dates and responsible people, along with a list of
 * per-provider deficiency entries. AddChartDeficiency creates an entry linked back to this chart
 * and adds it to Providers. UpdateChartDeficiency later finds an entry by its string Id and
 * patches only the values supplied. UpdateIncompleteChartStatus replaces the status fields as a
 * whole, so callers must pass the current value of any field they mean to keep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;
namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class IncompleteChartEntity : AggregateRoot<long>
    {
        public virtual Patient Patient { get; set; }
        public virtual DateTime? DischargeDate { get; set; }
        public virtual DateTime? BeginDate { get; set; }
        public virtual long? Visit { get; set; }
        public virtual FacilityTreatingSpecialty Service { get; set; }
        public virtual DateTime? SurgeryDate { get; set; }
        public virtual DateTime? DateChartReceived { get; set; }
        public virtual DateTime? ReadyToCodeDate { get; set; }
        public virtual DateTime? DateChartCoded { get; set; }
        public virtual DateTime? DateChartCompleted { get; set; }
        public virtual DateTime? DateBillPrepCompleted { get; set; }
        public virtual DateTime? DateBilled { get; set; }
        public virtual DateTime? DeletedDate { get; set; }
        public virtual string Comments { get; set; }
        public virtual DateTime? DateChartTagged { get; set; }
        public virtual DateTime? DateInsuranceIdentified { get; set; }
        public virtual Person ChartCodedBy { get; set; }
        public virtual Person BillPrepDoneBy { get; set; }
        public virtual IList<IncompleteChartProviderEntity> Providers { get; set; }

        public IncompleteChartEntity()
        {
            // Starts the list empty so that AddChartDeficiency can add to it on a new chart.
            Providers = new List<IncompleteChartProviderEntity>();
        }

        /// <summary>
        /// Sets the entry's back-reference to this chart and returns the same instance that was
        /// added, so the caller can fill in further fields on it.
        /// </summary>
        public virtual IncompleteChartProviderEntity AddChartDeficiency(Person provider, ChartDeficiency chartDeficiency, string comments)
        {
            var newEntity = new IncompleteChartProviderEntity
            {
                IncompleteChart = this,
                Provider=provider,
                ChartDeficiency=chartDeficiency,
                Comments = comments
            };

            Providers.Add(newEntity);
            return newEntity;
        }

        /// <summary>
        /// An unknown deficiencyId returns silently and changes nothing. A null date or a blank
        /// string means "leave as is", so an existing DateResolved cannot be reset to null here.
        /// For example, passing a null dateResolved and the comment "x" changes only Comments.
        /// </summary>
        public virtual void UpdateChartDeficiency(string deficiencyId, DateTime? dateResolved, DateTime? dateDelinquent, DateTime? dateDeleted, string deleteReason, string comments)
        {
            var entity = Providers.FirstOrDefault(x => x.Id == deficiencyId);
            if (entity == null)
            {
                return;
            }

            if (dateResolved.HasValue) entity.DateResolved = dateResolved;
            if (dateDelinquent.HasValue) entity.DateDelinquent = dateDelinquent;
            if (dateDeleted.HasValue) entity.DateDeleted = dateDeleted;
            if (!string.IsNullOrWhiteSpace(deleteReason)) entity.DeleteReason = deleteReason;
            if (!string.IsNullOrWhiteSpace(comments)) entity.Comments = comments;
        }

        /// <summary>
        /// Every date and both people are overwritten even with null, so passing null clears them.
        /// Only Comments is kept when the new value is null or whitespace. Patient, DischargeDate,
        /// Visit and Service are not touched.
        /// </summary>
        public virtual void UpdateIncompleteChartStatus(DateTime? beginDate, DateTime? surgeryDate, DateTime? dateChartReceived, DateTime? readyToCodeDate, 
			DateTime? dateChartCoded, DateTime? dateChartCompleted, DateTime? dateBillPrepCompleted, DateTime? dateBilled, DateTime? deletedDate,
			string comments, DateTime? dateChartTagged, DateTime? dateInsuranceIdentified, Person chartCodedBy, Person billPrepDoneBy)
        {
            BeginDate = beginDate;
            SurgeryDate = surgeryDate;
            DateChartReceived = dateChartReceived;
            ReadyToCodeDate = readyToCodeDate;
            DateChartCoded = dateChartCoded;
            DateChartCompleted = dateChartCompleted;
            DateBillPrepCompleted = dateBillPrepCompleted;
            DateBilled = dateBilled;
            DeletedDate = deletedDate;
            DateChartTagged = dateChartTagged;
            DateInsuranceIdentified = dateInsuranceIdentified;
            if (!string.IsNullOrWhiteSpace(comments)) Comments = comments;
            ChartCodedBy = chartCodedBy;
            BillPrepDoneBy = billPrepDoneBy;
        }
    }
}
