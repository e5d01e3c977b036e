// Stand-in for Metrics.NET (not served here): health checks and the text report, only the members Fellow.Epi.Metrics calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Metrics
{
    public static class HealthChecks
    {
        private static readonly ConcurrentDictionary<string, Func<HealthCheckResult>> Checks = new ConcurrentDictionary<string, Func<HealthCheckResult>>();

        public static void RegisterHealthCheck(string name, Func<HealthCheckResult> check) => Checks[name] = check;

        public static HealthStatus GetStatus() => new HealthStatus(Checks.ToDictionary(c => c.Key, c => c.Value()));
    }

    public class HealthCheckResult
    {
        private HealthCheckResult(bool isHealthy) { IsHealthy = isHealthy; }

        public bool IsHealthy { get; }

        public static HealthCheckResult Healthy() => new HealthCheckResult(true);

        public static HealthCheckResult Unhealthy() => new HealthCheckResult(false);
    }

    public class HealthStatus
    {
        public HealthStatus(IDictionary<string, HealthCheckResult> results) { Results = results; }

        public IDictionary<string, HealthCheckResult> Results { get; }

        public bool IsHealthy => Results.Values.All(r => r.IsHealthy);
    }
}

namespace Metrics.Reporters
{
    public static class StringReport
    {
        public static string RenderMetrics(MetricsData data, Func<HealthStatus> healthStatus)
        {
            var report = new StringBuilder("Timers\n");
            foreach (var timer in data.Timers)
                report.Append($"{timer.Key}: {timer.Value.Durations.Length} {timer.Value.Unit}, total {timer.Value.Durations.Sum(d => d.TotalMilliseconds):0.###} ms\n");

            var status = healthStatus();
            report.Append($"Health checks: {(status.IsHealthy ? "Healthy" : "Unhealthy")}\n");
            foreach (var check in status.Results)
                report.Append($"{check.Key}: {(check.Value.IsHealthy ? "Healthy" : "Unhealthy")}\n");
            return report.ToString();
        }
    }
}
