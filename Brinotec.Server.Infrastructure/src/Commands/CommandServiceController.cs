/*
 * Runs a batch of client messages through the message bus inside one unit-of-work transaction and
 * returns the responses the bus reports back. Post sends each message in order and gathers
 * responses through the bus callback. For patient messages it also queues a tracking item and may
 * write a log line. An error response stops the batch and rolls back. Otherwise the queued
 * tracking items are written and the transaction is ended. An exception is turned into a single
 * error response, chosen by the type of its inner exception, and HandleException rolls back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Infrastructure.Commands
{
    public class CommandServiceController : ApiController
    {
        private readonly IMessageBus messageBus;
        private readonly IUnitOfWork unitOfWork;
        private readonly ILogger logger;
        private readonly IBusaTrackingService busaTrackingService;
        /// <summary>
        /// Supplies the user, facility and client session id that go into tracking items and log
        /// lines.
        /// </summary>
        private readonly RequestContext context;

        public CommandServiceController(IMessageBus messageBus, IUnitOfWork unitOfWork, ILogger logger, IBusaTrackingService busaTrackingService, RequestContext context)
        {
            this.messageBus = messageBus;
            this.unitOfWork = unitOfWork;
            this.logger = logger;
            this.busaTrackingService = busaTrackingService;
            this.context = context;
        }

        [ApiDoc("Processes IMessages sent from the client and returns a message response to indicate success or failure")]
        public MessageResponse[] Post(IMessage[] messages)
        {
            // Only the bus callback fills this list. An error response clears it first, so the
            // error always ends up as the first element, which the check after each send relies
            // on.
            var response = new List<MessageResponse>();
            // Tracking items are held here and written only after the loop. A batch that stops at
            // an error response or an exception therefore records no tracking at all.
            List<BusaTrackingToDo> busaTrackingList = new List<BusaTrackingToDo>();
            // A single transaction spans every message in the batch, so a failure in a later
            // message also undoes the work of earlier ones.
            unitOfWork.BeginTransaction();
            try
            {
                foreach (var message in messages)
                {
                    if (message is IPatientMessage)
                    {
                        // The user id stays null when the request context has no user, and it is
                        // passed on as null to both tracking and logging.
                        string userId = context.User == null ? null : context.User.ToString();

                        //Add to busa Tracking
                        IPatientMessage patientMessage = message as IPatientMessage;
                        var messageType = message.GetType();
                        string messageName = messageType.Name;
                        // Both lookups pass inherit false, so only attributes declared on the
                        // concrete message type are found, not those on a base class.
                        var messageAttribute = messageType.GetCustomAttributes(typeof(MessageDocAttribute), false).FirstOrDefault();
                        var categoryAttribute = messageType.GetCustomAttributes(typeof(AuditCategoryAttribute), false).FirstOrDefault();
                        string controllerDescription = null;
                        if (messageAttribute != null)
                        {
                            controllerDescription = ((MessageDocAttribute) messageAttribute).Documentation;
                        }


                        // When the message type has no MessageDocAttribute, the description falls
                        // back to the type name. When it has no audit category, GetBusaAction
                        // yields "A".
                        var busaItem = new BusaTrackingToDo
                                       {
                                           ControllerName = messageName,
                                           ControllerDescription = controllerDescription ?? messageName,
                                           FacilityIen = context.Facility,
                                           UserIen = userId,
                                           PatientIen = patientMessage.PatientId,
                                           Action = GetBusaAction(categoryAttribute)
                                       };

                        busaTrackingList.Add(busaItem);

                        // Log writes a line only for messages whose type is named
                        // ScheduleAppointment.
                        Log(messageName, userId, patientMessage);

                    }

                    // Each callback invocation appends its response, so responses from earlier
                    // messages accumulate across the loop. An error response replaces everything
                    // gathered so far. The "as" cast adds null for a response that is not a
                    // MessageResponse.
                    messageBus.Send(message, x =>
                                             {
                                                     if (x.ResponseType == ResponseType.ContainsErrors)
                                                     {
                                                         response.Clear();
                                                         response.Add(x as MessageResponse);
                                                     }
                                                     else
                                                         response.Add(x as MessageResponse);
                                             
                                             });
                    
                    // Example: messages A and B. After A succeeds the list is [A]. When B reports
                    // errors the callback clears the list and adds B's error, giving [Berr]. The
                    // check then rolls back and returns only [Berr].
                    if (response.FirstOrDefault().ResponseType == ResponseType.ContainsErrors)
                    {
                        unitOfWork.RollbackTransaction();
                        return response.ToArray();
                    }


                }

                foreach (var busaTrackingItem in busaTrackingList)
                {
                    busaTrackingService.SetBusaTracking(busaTrackingItem.UserIen, busaTrackingItem.FacilityIen, busaTrackingItem.PatientIen, busaTrackingItem.ControllerName, busaTrackingItem.ControllerDescription, busaTrackingItem.Action);
                }
                
                // The transaction is ended only when every message passed the error check and
                // every tracking item has been written.
                unitOfWork.EndTransaction();
                

            }
            catch (Exception exception)
            {
                // Any responses gathered before the exception are discarded, so the caller always
                // receives exactly one error response.
                response.Clear();
                // Only the immediate inner exception is inspected. RowLockingException must match
                // its exact type. The database branch uses IsSubclassOf, so an inner ADOException
                // of exactly that type falls through to the business-rules error, as does an
                // exception with no inner exception.
                if (exception.InnerException !=null && exception.InnerException.GetType() == typeof(RowLockingException))
                {
                    response.Add(HandleException(exception, CommonErrorCodes.LockingException));
                    
                }
                else if (exception.InnerException != null && exception.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                {
                    response.Add(HandleException(exception, CommonErrorCodes.DatabaseError));
                   
                }
                else
                    response.Add(HandleException(exception, CommonErrorCodes.BusinessRulesNotSatisfied));
            }

            return response.ToArray();
        }

        private void Log(string messageName, string userId, IPatientMessage patientMessage)
        {
            // The name comparison is exact and case-sensitive. Every other message type is not
            // logged.
            if (messageName == "ScheduleAppointment")
            {
                // The placeholder order differs from the argument order: {0} is the session, {1}
                // the client IP, {2} the user, {3} the patient and {4} the facility.
                // HttpContext.Current must be available here.
                logger.Info("SESSION: {0} | IEN: {2} | PATIENT: {3} | IP: {1} | DIVISION: {4}", context.ClientSessionId, HttpContext.Current.Request.UserHostAddress, userId, patientMessage.PatientId, context.Facility);
            }
            
        }

        private MessageResponse HandleException(Exception exception, CommonErrorCodes errorCode)
        {
            logger.Error(string.Format("Transaction Failed. Rollig Back -- {0}", exception));
            // Every catch branch goes through this method, so the rollback happens once per failed
            // batch.
            unitOfWork.RollbackTransaction();
            return new MessageResponse(null, null, ResponseType.ContainsErrors, errorCode.ToString());
        }

        /// <summary>
        /// Insert maps to "A", Update to "E", Delete to "D" and Query to "Q". A missing attribute
        /// or any other category also yields "A".
        /// </summary>
        private string GetBusaAction(object auditAttribute)
        {
            if (auditAttribute != null)
            {
                switch (((AuditCategoryAttribute) auditAttribute).Category)
                {
                    case AuditCategory.Insert:
                        return "A";
                    case AuditCategory.Update:
                        return "E";
                    case AuditCategory.Delete:
                        return "D";
                    case AuditCategory.Query:
                        return "Q";
                    default:
                        return "A";
                }
            }
            return "A";
        }


    }
}
