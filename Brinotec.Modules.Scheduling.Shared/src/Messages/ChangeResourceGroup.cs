/*
 * A command message that changes a resource group's name and inactivation date and lists the
 * GrouvellaTos to add to it, each as a string.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing a Resource Group")]
    public class ChangeResourceGroup
        : IMessage
    {
        public string MessageId { get; set; }

        public long ResourceGroupId { get; set; }

        public string Name { get; set; }

        public DateTime InactivationDate { get; set; }

        public List<string> GrouvellaTosAdded { get; set; }
    }
}
