/*
 * Gives incomplete-chart statistics for a date range and a facility as two lists, one of sums and
 * one of counts.
 */
using System;
using System.Collections.Generic;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IIncompleteChartService
    {
        List<IncompleteChartStatus> IncompleteChartsStatisticsSum(DateTime @from, DateTime to, string facility);

        List<IncompleteChartStatus> IncompleteChartsStatisticsCounts(DateTime @from, DateTime to, string facility);
    }
}
