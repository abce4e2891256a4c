using System;
using Brinotec.Common.Models;

namespace Brinotec.Common
{
    /// <summary>
    /// A patient's alternate resource: the insurer, the policy and who holds it.
    /// </summary>
    public class InsuredPerson
    {
        public Insurer Insurer { get; set; }

        public Relationship Relationship { get; set; }

        public string SubscriberName { get; set; }

        public string PolicyNumber { get; set; }

        public DateTime DateofBirth { get; set; }

        public string Name { get; set; }
    }
}
