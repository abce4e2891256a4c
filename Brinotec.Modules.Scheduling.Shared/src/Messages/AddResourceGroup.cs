/*
 * Request to add a resource group with its name, inactivation date and a list of strings named
 * GrouvellaTosAdded.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding a Resource Group")]
    public class AddResourceGroup
        : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public DateTime InactivationDate { get; set; }

        public List<string> GrouvellaTosAdded { get; set; }
    }
}
