using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A patient as other records refer to him: his IEN as text and his name.
    /// </summary>
    public class Patient : Model<string>
    {
        public string Name { get; set; }

        public DateTime DateOfBirth { get; set; }
    }
}
