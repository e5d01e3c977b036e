/*
 * Adds this package's StructureMap registry to the site container during Episerver configuration,
 * so the metric manager, the health-check convention manager and the metrics context can be
 * resolved.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Fellow.Epi.Metrics.Bootstrapper;
using StructureMap;

namespace Fellow.Epi.Metrics.Infrastructure.Initialization
{
    [InitializableModule]
    [ModuleDependency(typeof(ServiceContainerInitialization))]
    public class DependencyResolverInitialization : IConfigurableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            // Configure passes the container expression to the private overload below, which
            // merges the registry's bindings into the existing container.
            context.StructureMap().Configure(ConfigureContainer);
        }

        private static void ConfigureContainer(ConfigurationExpression container)
        {
            container.AddRegistry<FellowEpiMetricsImplementationBootstrapper>();
        }

        public void Initialize(InitializationEngine context)
        {
        }

        public void Uninitialize(InitializationEngine context)
        {
        }

        public void Preload(string[] parameters)
        {
        }
    }
}
