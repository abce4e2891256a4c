/*
 * Models a named, typed letter whose opening and closing texts can be given either as a whole
 * string or as lists of section records. When a list holds items, reading the matching text
 * property rebuilds the text from them and overwrites any string set earlier. LetterType is the
 * lookup model a letter refers to.
 */
namespace Brinotec.Modules.Scheduling.Models
{
    using System;
    using System.Collections.Generic;

    using System.Linq;

    using Common;

    public class Letter : Model<string>
    {
        private string initialSectionOfLetter;

        private string finalSectionOfLetter;

        private IList<InitialSectionOfLetter> initialSectionOfLetterData;

        private IList<FinalSectionOfLetter> finalSectionOfLetterData;

        public Letter()
        {
            // Starting both lists empty lets the text getters fall back to whatever string was
            // assigned directly.
            this.initialSectionOfLetterData = new List<InitialSectionOfLetter>();
            this.finalSectionOfLetterData = new List<FinalSectionOfLetter>();
        }

        public string Name { get; set; }

        public LetterType Type { get; set; }

        public string InitialSectionOfLetter
        {
            get
            {
                string returnedString = "";
                // The data property never returns null, so in practice only the item count decides
                // whether the stored string is rebuilt.
                if (this.InitialSectionOfLetterData != null && this.InitialSectionOfLetterData.Count > 0)
                {
                    foreach (InitialSectionOfLetter item in this.InitialSectionOfLetterData)
                    {
                        // With one item, its text is used as is; with more, every item, the last
                        // included, gets a trailing carriage return, so sections "A" and "B" give
                        // "A\rB\r".
                        returnedString += this.InitialSectionOfLetterData.Count == 1 ? item.InitialLetterSection : item.InitialLetterSection + "\r";
                    }

                    this.initialSectionOfLetter = returnedString;
                }

                // With no items this returns the value last set, or null if none was.
                return this.initialSectionOfLetter;
            }

            set
            {
                this.initialSectionOfLetter = value;
            }
        }

        public string FinalSectionOfLetter
        {
            get
            {
                string returnedString = "";
                if (this.FinalSectionOfLetterData != null && this.FinalSectionOfLetterData.Count > 0)
                {
                    foreach (FinalSectionOfLetter item in this.FinalSectionOfLetterData)
                    {
                        // Same joining rule as the initial section: a lone item has no carriage
                        // return appended.
                        returnedString += this.FinalSectionOfLetterData.Count == 1 ? item.FinalLetterSection : item.FinalLetterSection + "\r";
                    }

                    this.finalSectionOfLetter = returnedString;
                }

                return this.finalSectionOfLetter;
            }

            set
            {
                this.finalSectionOfLetter = value;
            }
        }

        public bool GreetingsToParents { get; set; }

        public List<InitialSectionOfLetter> InitialSectionOfLetterData
        {
            get
            {
                // Always hands back a fresh list: a copy of the stored items, or a new empty list
                // when the store is null or empty, so callers cannot alter the letter through it.
                return this.initialSectionOfLetterData == null || this.initialSectionOfLetterData.Count <= 0
                           ? new List<InitialSectionOfLetter>()
                           : this.initialSectionOfLetterData.ToList();
            }

            set
            {
                this.initialSectionOfLetterData = value;
            }
        }

        public List<FinalSectionOfLetter> FinalSectionOfLetterData
        {
            get
            {
                return this.finalSectionOfLetterData == null || this.finalSectionOfLetterData.Count <= 0
                           ? new List<FinalSectionOfLetter>()
                           : this.finalSectionOfLetterData.ToList();
            }

            set
            {
                this.finalSectionOfLetterData = value;
            }
        }
    }

    public class LetterType : Model<string>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public DateTime? InactiveDate { get; set; }
    }
}
