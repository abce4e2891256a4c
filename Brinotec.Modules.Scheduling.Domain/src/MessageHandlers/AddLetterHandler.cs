/*
 * Handles an AddLetter message by creating and saving a letter entity, writing its initial and
 * final text sections through the word-processing field service, and replying with the new id. The
 * letter is saved first because its Id, parsed to a long, is the key passed to every
 * SetWordProcessingField call. Each section is split into lines. Text of at most 50 lines is sent
 * in one call, while longer text is grouped by the Split extension and sent one call per group
 * with lines rejoined by '\r'. A null or empty section is skipped.
 */
using System;
using System.Linq;
using System.Text;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Events;
using Brinotec.Common.Constants;
using NHibernate;
using System.Data.Common;
using Brinotec.Infrastructure;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Common;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Common.Models;
using Brinotec.Common.Services;


namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class AddLetterHandler : IMessageHandler<AddLetter>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly ISetWordProcessingFieldService service;

        public AddLetterHandler(IDomainRepository repository, IBus bus, ISetWordProcessingFieldService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }
        public void Handle(AddLetter message)
        {
            var newLetterEntity = new InitialLetterEntity();
            // A null or empty TypeId gives the letter a null type instead of a repository lookup.
            var targetLetterType = string.IsNullOrEmpty(message.TypeId)
                                ? null
                                : repository.GetById<LetterType>(message.TypeId);
            newLetterEntity.ChangeLetter(message.Name, targetLetterType, message.GreetingsToParents);
            // Every field write below reads newLetterEntity.Id, so they come after this save.
            repository.SaveChanges(newLetterEntity);

            // The threshold is compared with the line count after splitting, so a section of
            // exactly 50 lines is still sent unchanged in a single call.
            var divider = 50;
            if (!string.IsNullOrEmpty(message.InitialSectionOfLetter))
            {
                // The text is split into its lines at CRLF, CR or LF.
                var value = message.InitialSectionOfLetter.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                if (value.Length > divider)
                {
                    var set = value.Split(divider);
                    // The first group's call passes false as the fifth argument; after that call
                    // the flag is set to true, so every later group passes true.
                    var methodFlag = false;
                    foreach (var item in set) {

                        var content = new StringBuilder();
                        foreach (var subItem in item) {
                            // Each line gets a trailing '\r', so CRLF or LF input leaves with '\r'
                            // breaks only. TrimEnd then strips every trailing '\r', which also
                            // drops empty lines at the end of a group: lines "a", "", "" build
                            // "a\r\r\r" and become "a".
                            content.Append(subItem + '\r');
                        }
                        // Lines are rejoined with '\r' and only the trailing separator is removed.
                        var val = content.ToString().TrimEnd('\r');
                        // long.Parse of the Id text throws if the Id is not numeric. The initial
                        // section always uses 2 as the second argument, and the final section uses
                        // 3.
                        service.SetWordProcessingField(407.5, 2, long.Parse(newLetterEntity.Id.ToString()), val, methodFlag, false);
                        methodFlag = true;
                    }
                }
                else
                {
                    // Here the original text is passed as is, with its own line breaks, and both
                    // flags are false.
                    service.SetWordProcessingField(407.5, 2, long.Parse(newLetterEntity.Id.ToString()), message.InitialSectionOfLetter, false, false);
                }
            }

            if (!string.IsNullOrEmpty(message.FinalSectionOfLetter)) {

                // Uses the same splitting, grouping and flag sequence as the initial section, with
                // 3 as the second argument.
                var value = message.FinalSectionOfLetter.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                if (value.Length > divider)
                {
                    var set = value.Split(divider);
                    var methodFlag = false;
                    foreach (var item in set)
                    {
                        var content = new StringBuilder();
                        foreach (var subItem in item)
                        {
                            content.Append(subItem + '\r');
                        }
                        {
                            var val = content.ToString().TrimEnd('\r');
                            service.SetWordProcessingField(407.5, 3, long.Parse(newLetterEntity.Id.ToString()), val, methodFlag, false);
                            methodFlag = true;
                        }
                    }
                }
                else
                {
                    service.SetWordProcessingField(407.5, 3, long.Parse(newLetterEntity.Id.ToString()), message.FinalSectionOfLetter, false, false);
                }
            }
               
            // The reply is sent only after both sections are written, so an exception from a field
            // write means this handler sends no reply.
            bus.Reply(new MessageResponse(message.MessageId, newLetterEntity.Id.ToString(), ResponseType.Success));

        }
    }
}
