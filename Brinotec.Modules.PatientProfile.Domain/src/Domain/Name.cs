/*
 * Holds a person's name as last, first, middle and suffix parts, and converts between those parts
 * and one "Last,First Middle Suffix" string. The string constructor splits text into the parts,
 * and ToFullName joins them back in the same layout, so a well-formed value survives a round trip.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class Name
    {
        public Name(string fullName)
        {
            ToNameComponents(fullName);
        }

        public Name()
        {
        }

        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string MiddleInitial { get; set; }
        public virtual string Suffix { get; set; }

        /// <summary>
        /// Each part is written only when it is non-empty, and the final trim removes a dangling
        /// comma or space. For example, Last "Smith", First "John" and Suffix "Jr" give "Smith,John
        /// Jr", and Last "Smith" alone gives "Smith,", which trims to "Smith".
        /// </summary>
        public virtual string ToFullName()
        {
            var s = new StringBuilder();
            if (!string.IsNullOrEmpty(LastName))
            {
                s = s.Append(LastName).Append(",");
            }

            if (!string.IsNullOrEmpty(FirstName))
            {
                s = s.Append(FirstName).Append(" ");
            }
            if (!string.IsNullOrEmpty(MiddleInitial))
            {
                s = s.Append(MiddleInitial).Append(" ");
            }
            if (!string.IsNullOrEmpty(Suffix))
            {
                s = s.Append(Suffix);
            }

            return s.ToString().Trim(' ', ',');
        }

        /// <summary>
        /// A null input leaves every part null. Text with no comma becomes LastName only, and text
        /// with three or more comma-separated parts sets nothing. Spaces are not trimmed, so
        /// "Smith, John" yields an empty FirstName and "John" as MiddleInitial.
        /// </summary>
        private void ToNameComponents(string fulName)
        {
            if (fulName == null)
            {
                return;
            }

            var components = Regex.Split(fulName, ",");
            if (components.Length > 0 && components.Length < 3)
            {
                LastName = components[0];
                var nameComponents = components.Length > 1 ? Regex.Split(components[1], " ") : new string[0];
                if (nameComponents.Length > 0)
                {
                    FirstName = nameComponents[0];
                }
                if (nameComponents.Length > 1)
                {
                    MiddleInitial = nameComponents[1];
                }
                // Words after the third space-separated one are dropped.
                if (nameComponents.Length > 2)
                {
                    Suffix = nameComponents[2];
                }
            }
        }
    }
}
