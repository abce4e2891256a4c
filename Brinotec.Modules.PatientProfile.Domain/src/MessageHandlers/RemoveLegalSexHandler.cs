/*
 * Handles a RemoveLegalSex message by calling the patient profile service's SetLegalSex with the
 * text, source, effective date and entry date. The service's caret-separated result is then mapped
 * to a bus reply. No patient entity is loaded or saved here, and a PatientUpdatedEvent is raised
 * whatever the outcome. A result with exactly two fields yields a Failed reply carrying the second
 * field, and any other field count yields a Success reply.
 */
using System;
using System.Globalization;
using Brinotec.Common.Constants;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;
using NHibernate.Cache.Extensions.Exceptions;


namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
	public class RemoveLegalSexHandler : IMessageHandler<RemoveLegalSex>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;
		private readonly IPatientProfileService patientProfileService;

		public RemoveLegalSexHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
			this.patientProfileService = patientProfileService;
		}

		public void Handle(RemoveLegalSex message)
		{
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.Value.ToString());
			}
			
			var legalSexResult = patientProfileService.SetLegalSex(message.PatientId, message.LegalSexText, message.Source, message.EffectiveDate, message.DateEntered);
			// Example: "0^text" splits into ["0","text"], and the second field becomes the failure code.
			String[] legalSexResultArr = legalSexResult.Split('^');
			// With two or more fields, the result is replaced by its second field, which becomes
			// the failure text below.
			if (legalSexResultArr.Length >= 2)
			{
				legalSexResult = legalSexResultArr[1];
			}
			// The event is raised before the result is examined, so Failed outcomes also raise it.
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

			// Only the field count decides the outcome, not the first field's value. "1^x" also
			// gives a Failed reply with text x, while "ok" or "a^b^c" gives Success with the
			// message id and patient id.
			if (legalSexResult != null && legalSexResultArr.Length==2)
			{
				try
				{
					bus.Reply(new Common.Messages.MessageResponse(null, null, Common.Messages.ResponseType.Failed, legalSexResult.ToString(CultureInfo.InvariantCulture)));
				}
				catch (Exception ex)
				{
					// When sending the Failed reply throws, the inner exception picks the
					// replacement reply. An exact RowLockingException, or an inner message
					// containing CANNOT ACQUIRE LOCK or LOCKING CONFLICT regardless of case,
					// yields DBSERVERERROR.
					if (ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))
					{
						bus.Reply(new Common.Messages.MessageResponse(null,null, Common.Messages.ResponseType.Failed, CommonErrorCodes.DBSERVERERROR.ToString()));
					}
					else if (ex.InnerException != null && ((ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")) || (ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))))
					{
						bus.Reply(new Common.Messages.MessageResponse(null,null, Common.Messages.ResponseType.Failed, CommonErrorCodes.DBSERVERERROR.ToString()));
					}
					else
					{
						// Types derived from NHibernate.ADOException, but not ADOException itself,
						// map to PARAMETERNOTAVAILABLE.
						if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
						{
							bus.Reply(new Common.Messages.MessageResponse(null,null, Common.Messages.ResponseType.Failed, CommonErrorCodes.PARAMETERNOTAVAILABLE.ToString()));
						}
						else
						{
							// All other cases, including no inner exception, reply Success with
							// EXCEPTIONFORREPROCESSING as the first field and no id.
							bus.Reply(new Common.Messages.MessageResponse(CommonErrorCodes.EXCEPTIONFORREPROCESSING.ToString(),null, Common.Messages.ResponseType.Success));
						}
					}
				}
			}
			else
			{
				bus.Reply(new Common.Messages.MessageResponse(message.MessageId, message.PatientId, Common.Messages.ResponseType.Success));
			}
			
		}
	}
}
