/*
 * Declares one Verify method returning a list of setup-check results.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;

namespace Brinotec.Infrastructure
{
    public interface IBrinotecSetupChecks
    {
        List<BrinotecSetupCheckResult> Verify();
    }
}
