/*
 * Implements the metric manager over one injected Metrics.NET context; timers are looked up by
 * name inside it, and health comes from the global health-check registry.
 */
using System;
using Metrics;
using Metrics.Reporters;

namespace Fellow.Epi.Metrics.Manager.Metric
{
    internal class MetricManager : IMetricManager
    {
        private readonly MetricsContext _metricsContext;

        public MetricManager(MetricsContext metricsContext)
        {
            _metricsContext = metricsContext;
        }

        public void TimeRequestsForOperation(Action operation, string operationName)
        {
            // Calls with the same name reuse one timer, so their durations accumulate together,
            // counted in requests.
            _metricsContext
                .Timer(operationName, Unit.Requests)
                .Time(operation);
        }

        public T TimeRequestsForOperation<T>(Func<T> operation, string operationName)
        {
            return _metricsContext
                .Timer(operationName, Unit.Requests)
                .Time(operation);
        }

        public string GenerateReport()
        {
            return StringReport.RenderMetrics(_metricsContext.DataProvider.CurrentMetricsData, HealthChecks.GetStatus);
        }

        public bool Healthy()
        {
            return HealthChecks.GetStatus().IsHealthy;
        }

        public void Reset()
        {
            // Only metric values are cleared; registered health checks are untouched.
            _metricsContext.Advanced.ResetMetricsValues();
        }
    }
}
