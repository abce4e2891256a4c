/*
 * Records one eligibility inquiry: the patient, insurer, date range and service type that were
 * asked about, who sent the inquiry and when, how it was transmitted, and who reviewed the answer.
 * The answer is not kept in a single field. It is stored as an ordered list of
 * EligibilityTransactionLog rows, and the Response property reassembles them when read and
 * rebuilds them when set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EligibilityTransactionEntity : AggregateRoot<long>
    {
        public EligibilityTransactionEntity()
        {
            ResponseChunks = new List<EligibilityTransactionLog>();
        }
        public virtual InterchangeReceiverEntity InterchangeReceiverEntity { get; set; }

        public virtual EligibilityLocationEntity Location { get; set; }

        public virtual int TransactionId { get; set; }

        [CanBeNull]
        public virtual InsuredPatient Patient { get; set; }

        public virtual DateTime EligibilityStartDate { get; set; }

        public virtual DateTime EligibilityEndDate { get; set; }

        [CanBeNull]
        public virtual string InsurerType { get; set; }

        public virtual Insurer Insurer { get; set; }

        public virtual Person InquiredBy { get; set; }

        public virtual DateTime InquiredOn { get; set; }

        public virtual string InquiryComment { get; set; }

        public virtual DateTime ResponseTime { get; set; }

        public virtual Person ReviewedBy { get; set; }

        public virtual DateTime ReviewedOn { get; set; }

        public virtual string ReviewComment { get; set; }

        public virtual EligibilityServiceType ServiceType { get; set; }

        public virtual TransmissionMode TransmissionMode { get; set; }

        public virtual TransmissionStatus TransmissionStatus { get; set; }
        /// <summary>
        /// Reading builds a new string on every access by concatenating the chunks in list order.
        /// The order of ResponseChunks must therefore be preserved whenever it is loaded or
        /// changed.
        /// </summary>
        public virtual string Response
        {
            get
            {
                var responseBuilder = new StringBuilder();

                foreach (var eligibilityTransactionLog in ResponseChunks)
                {
                    responseBuilder.Append(eligibilityTransactionLog.Response);
                }

                return responseBuilder.ToString();
            }
            set
            {
                // Setting replaces the whole response. Old chunks are removed first, so a shorter
                // new value leaves no stale text behind.
                ResponseChunks.Clear();

                // Each piece that Splice(256) returns becomes one log row, in the order returned.
                foreach (var responseChunk in value.Splice(256))
                {
                    // Every chunk points back to this transaction so it can be stored with its
                    // owner.
                    ResponseChunks.Add(new EligibilityTransactionLog
                    {
                        EligibilityTransactionEntity = this,
                        Response = responseChunk
                    });                    
                }
            }
        }

        public virtual IList<EligibilityTransactionLog> ResponseChunks { get; set; }
    }
}
