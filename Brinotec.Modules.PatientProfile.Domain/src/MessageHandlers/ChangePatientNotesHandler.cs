/*
 * Stores a patient's free-text notes through ISetWordProcessingFieldService, then raises
 * PatientUpdatedEvent and replies with success. Notes of up to 50 lines go in one call. Longer
 * notes are sent in 50-line chunks from ArrayExtensions.Split: the first chunk replaces the stored
 * field and every later chunk is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brinotec.Common.Messages;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientNotesHandler : IMessageHandler<ChangePatientNotes>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly ISetWordProcessingFieldService service;

        public ChangePatientNotesHandler(IDomainRepository repository, IBus bus, ISetWordProcessingFieldService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }

        public void Handle(ChangePatientNotes message)
        {
            //examine whether the message has more than 50 lines
            var notes = message.Notes.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            // message.Notes is split without a null check, so a null value throws before anything
            // is written. Any of the three line-break forms counts as a break, and empty lines are
            // kept in the count.
            if (notes.Length > 50)
            {
                //marker
                var appendPosition = false;

                //then we loop
                foreach (var parts in notes.Split(50))
                {
                    //create appropriate chunks
                    var sBuilder = new StringBuilder();

                    foreach (var part in parts)
                    {
                        // Lines are rejoined with a bare "\r" whatever separator they had; notes
                        // of 50 lines or fewer are instead passed on unchanged.
                        sBuilder.Append(part + "\r");
                    }

                    // TrimEnd drops every trailing "\r", so blank lines at the end of a chunk are
                    // removed along with the final separator.
                    var value = sBuilder.ToString().TrimEnd('\r'); //remove extra at the end

                    this.service.SetWordProcessingField(9000001, 1301, long.Parse(message.PatientId), value, appendPosition, false);

                    // Only the first call writes with append false. For example, 120 lines make
                    // three calls of 50, 50 and 20 lines, and the last two append.
                    if (appendPosition == false)
                    {
                        appendPosition = true; //append
                    }
                }
            }
            else
            {
                this.service.SetWordProcessingField(9000001, 1301, long.Parse(message.PatientId), message.Notes, false, false);
            }

            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            var responseMessage = new MessageResponse(message.MessageId, null, ResponseType.Success);

            this.bus.Reply(responseMessage);
        }
    }

    public static class ArrayExtensions
    {
        /// <summary>
        /// Yields consecutive slices of at most size elements. The float division rounds the count
        /// up: 120 elements with size 50 give 2.4, so i runs from 0 to 2 and the last slice holds
        /// 20; exactly 100 elements give 2.0 and just two slices. Each slice is a deferred
        /// Skip/Take over the array.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            for (var i = 0; i < (float)array.Length / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }
    }
}
