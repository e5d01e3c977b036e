/*
 * Wraps boolean checks as Metrics.NET health checks and records their names, so conventions can
 * ask whether a check was already included.
 */
using System;
using System.Collections.Generic;
using Metrics;

namespace Fellow.Epi.Metrics.Manager.HealthCheckConvention
{
    internal class HealthCheckConventionManager : IHealthCheckConventionManager
    {
        /// <summary>
        /// Because this list is static, its names are shared by every instance of this manager.
        /// </summary>
        private static readonly IList<string> Checks = new List<string>();

        public void IncludeHealthCheck(string name, Func<bool> check)
        {
            Func<HealthCheckResult> call =
                () => check() ? HealthCheckResult.Healthy() : HealthCheckResult.Unhealthy();

            HealthChecks.RegisterHealthCheck(name, call);
            Checks.Add(name);
        }

        public bool IsHealthCheckIncluded(string name)
        {
            return Checks.Contains(name);
        }
    }
}
