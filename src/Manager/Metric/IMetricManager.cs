/*
 * Contract for timing operations by name, reporting overall health, rendering a metrics report and
 * resetting metric values.
 */
using System;

namespace Fellow.Epi.Metrics.Manager.Metric
{
    public interface IMetricManager
    {
        void TimeRequestsForOperation(Action operation, string operationName);

        T TimeRequestsForOperation<T>(Func<T> operation, string operationName);

        bool Healthy();

        string GenerateReport();

        void Reset();
    }
}
