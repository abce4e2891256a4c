/*
 * Updates a letter's name, type and greeting flag from a ChangeLetter message. It then writes the
 * initial and final text sections through the word-processing field service and replies with the
 * letter's id. Both sections use 407.50 and the letter's id, with 2 for the initial section and 3
 * for the final one. Text of more than 50 lines is sent in chunks of 50 from
 * ArrayExtensions.Split, the first call passing false for the overwrite argument and each later
 * one true.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using System;
	using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;

    using Brinotec.Common.Services;

    using Infrastructure.Core;
    using Infrastructure.Repository;

    public class ChangeLetterHandler : IMessageHandler<ChangeLetter>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly ISetWordProcessingFieldService service;

        public ChangeLetterHandler(IDomainRepository repository, IBus bus, ISetWordProcessingFieldService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
        }

        public void Handle(ChangeLetter message)
        {
            var letter = this.repository.GetById<InitialLetterEntity>(Convert.ToInt64(message.LetterId));

            var type = string.IsNullOrEmpty(message.TypeId) ? null : this.repository.GetById<LetterType>(message.TypeId);
            
            letter.ChangeLetter(message.Name, type, message.GreetingsToParents);
            // The letter is saved before the text sections are written, so its name and type
            // changes are stored even if a section call then fails.
            repository.SaveChanges(letter);

            if (!string.IsNullOrEmpty(message.InitialSectionOfLetter))
            {
                // The text is split into its lines at CRLF, CR or LF. For example, "a\r\nb"
                // becomes ["a", "b"].
                var init = message.InitialSectionOfLetter.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                // Only text of more than 50 lines is chunked; 50 lines or fewer are passed as the
                // original string with its original line breaks.
                if (init.Length > 50)
                {
                    var arraysOf50Element = init.Split(50);
                    var overwrite = false;
                    foreach (var array in arraysOf50Element)
                    {
                        var temp = new StringBuilder();
                        foreach (var val in array)
                        {
                            temp.Append(val + "\r");
                        }

                        // Lines in a chunk are joined with CR alone, whatever break the input
                        // used, and TrimEnd removes every trailing CR, so empty lines at a chunk's
                        // end are dropped too.
                        var message407 = temp.ToString().TrimEnd('\r');

                        this.service.SetWordProcessingField(407.50, 2, long.Parse(letter.Id.ToString()), message407, overwrite, false);

                        // Every chunk after the first passes true here.
                        overwrite = true;
                    }
                }
                else
                {
                    this.service.SetWordProcessingField(407.50, 2, long.Parse(letter.Id.ToString()), message.InitialSectionOfLetter, false, false);    
                }
            }

            if (!string.IsNullOrEmpty(message.FinalSectionOfLetter))
            {
                // The final section is chunked the same way as the initial one, with 3 in place of
                // 2.
                var final = message.FinalSectionOfLetter.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                if (final.Length > 50)
                {
                    var arraysOf50Element = final.Split(50);
                    var overwrite = false;
                    foreach (var array in arraysOf50Element)
                    {
                        var temp = new StringBuilder();
                        foreach (var val in array)
                        {
                            temp.Append(val + "\r");
                        }

                        var message407 = temp.ToString().TrimEnd('\r');

                        this.service.SetWordProcessingField(407.50, 3, long.Parse(letter.Id.ToString()), message407, overwrite, false);

                        overwrite = true;
                    }
                }
                else
                {
                    this.service.SetWordProcessingField(407.50, 3, long.Parse(letter.Id.ToString()), message.FinalSectionOfLetter, false, false);    
                }
            }

            bus.Reply(new Common.Messages.MessageResponse(message.MessageId, letter.Id.ToString()));
        }
    }

    public static class ArrayExtensions
    {
        /// <summary>
        /// Yields consecutive slices of at most size elements. The float division counts a partial
        /// last slice: 120 elements with size 50 give 120/50 = 2.4, so i runs 0, 1 and 2, giving
        /// slices of 50, 50 and 20. An empty array yields nothing. Each slice is a lazy Skip/Take
        /// over the array, evaluated only when enumerated.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            for (int i = 0; i < (float)array.Length / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }
    }
}
