/*
 * Handles a RemoveGenderIdentity message by calling the patient profile service's
 * SetGenderIdentity with the message's text, other value and entry date. The service's
 * caret-separated result is then turned into a bus reply. The patient entity is not loaded or
 * saved here; the service call does the work. A PatientUpdatedEvent is raised whatever the result.
 * A first field of "0" yields a Failed reply whose text is the second field, and any other result
 * yields a Success reply with the message id and patient id.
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
	public class RemoveGenderIdentityHandler : IMessageHandler<RemoveGenderIdentity>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;
		private readonly IPatientProfileService patientProfileService;

		public RemoveGenderIdentityHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
			this.patientProfileService = patientProfileService;
		}

		public void Handle(RemoveGenderIdentity message)
		{
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.Value.ToString());
			}
			
			var genderIdentityResult = patientProfileService.SetGenderIdentity(message.PatientId, message.GenderIdentityText, message.Other, message.DateEntered);
			// For example, "0^abc" splits into "0" and "abc" and ends in a Failed reply with text
			// abc. A result such as "done", with no caret, has one field and gets a Success reply.
			String[] genderIdentityResultArr = genderIdentityResult.Split('^');
			if (genderIdentityResultArr.Length >= 2)
			{
				genderIdentityResult = genderIdentityResultArr[1];
			}
			// The event is raised before the result is checked, so it fires on Failed outcomes as
			// well.
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

			if (genderIdentityResult != null && genderIdentityResultArr[0] == "0")
			{
				try
				{
					bus.Reply(new Common.Messages.MessageResponse(null, null, Common.Messages.ResponseType.Failed, genderIdentityResultArr[1].ToString(CultureInfo.InvariantCulture)));
				}
				catch (Exception ex)
				{
					// If sending the Failed reply throws, a second reply is chosen from the inner
					// exception. An exact RowLockingException, or an inner message containing
					// CANNOT ACQUIRE LOCK or LOCKING CONFLICT in any letter case, gives
					// DBSERVERERROR.
					if (ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))
					{
						bus.Reply(new Common.Messages.MessageResponse(null, null, Common.Messages.ResponseType.Failed, CommonErrorCodes.DBSERVERERROR.ToString()));
					}
					else if (ex.InnerException != null && ((ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")) || (ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))))
					{
						bus.Reply(new Common.Messages.MessageResponse(null, null, Common.Messages.ResponseType.Failed, CommonErrorCodes.DBSERVERERROR.ToString()));
					}
					else
					{
						// IsSubclassOf matches only types derived from NHibernate.ADOException,
						// not ADOException itself, and these map to PARAMETERNOTAVAILABLE.
						if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
						{
							bus.Reply(new Common.Messages.MessageResponse(null, null, Common.Messages.ResponseType.Failed, CommonErrorCodes.PARAMETERNOTAVAILABLE.ToString()));
						}
						else
						{
							// Any other exception, including one with no inner exception, is
							// answered as Success with EXCEPTIONFORREPROCESSING in the first field
							// and no id.
							bus.Reply(new Common.Messages.MessageResponse(CommonErrorCodes.EXCEPTIONFORREPROCESSING.ToString(), null, Common.Messages.ResponseType.Success));
						}
					}
				}
			}
			else
			{
				// The success reply echoes the message id and the patient id taken straight from
				// the message.
				bus.Reply(new Common.Messages.MessageResponse(message.MessageId, message.PatientId, Common.Messages.ResponseType.Success));
			}
			
		}
	}
}
