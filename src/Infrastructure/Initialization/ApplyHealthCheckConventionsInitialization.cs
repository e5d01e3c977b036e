/*
 * Runs as an Episerver startup module once the service container is ready. It turns on the metrics
 * library's internal metrics, then hands the health-check convention manager to every registered
 * convention so each can add its own checks.
 */
using System;
using Fellow.Epi.Metrics.Infrastructure.Conventions;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Logging.Compatibility;
using Fellow.Epi.Metrics.Manager.HealthCheckConvention;
using Metrics;

namespace Fellow.Epi.Metrics.Infrastructure.Initialization
{
    [InitializableModule]
    [ModuleDependency(typeof(ServiceContainerInitialization))]
    public class ApplyHealthCheckConventionsInitialization : IInitializableModule
    {
        public void Initialize(InitializationEngine context)
        {
            Metric.Config.WithInternalMetrics();

            IHealthCheckConventionManager healthCheckConventionManager = context.Locate.Advanced.GetInstance<IHealthCheckConventionManager>();

            var conventions = context.Locate.Advanced.GetAllInstances<IHealthCheckConvention>();

            // One try wraps the whole loop, so a convention that throws is logged, the conventions
            // after it are skipped, and site startup itself carries on.
            try
            {
                foreach (var convention in conventions)
                {
                    convention.Apply(healthCheckConventionManager);
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(typeof(ApplyHealthCheckConventionsInitialization))
                    .Error("Health check initialization failed", ex);
            }
        }

        /// <summary>
        /// Nothing is undone on shutdown; registered checks stay in place.
        /// </summary>
        public void Uninitialize(InitializationEngine context)
        {
            
        }
    }
}
