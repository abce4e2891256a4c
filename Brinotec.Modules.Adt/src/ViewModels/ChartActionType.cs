/*
 * Chart action kinds with fixed integer values 0 to 8, so a stored number such as 3 always casts
 * back to Completed even if the members are reordered.
 */
using System.ComponentModel.Composition;
using FluentValidation;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;
using Microsoft.Practices.Prism.Logging;
using Brinotec.Modules.Adt.Constants;


namespace Brinotec.Modules.Adt.ViewModels
{
    public enum ChartActionType
    {
        Recieved=0,
        Tagged=1,
        Insurance=2,
        Completed=3,
        Prep=4,
        Billed=5,
        Deleted=6,
        Ready=7,
        Coded=8
    }
}
