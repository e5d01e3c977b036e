// Does the host's part: starts the add-on and runs each of its jobs. "down" as argument makes its health check fail.
using System;
using System.Web.Mvc;
using Castle.DynamicProxy;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Fellow.Epi.Metrics.Controllers;
using Fellow.Epi.Metrics.Infrastructure.Conventions;
using Fellow.Epi.Metrics.Infrastructure.Interception;
using Fellow.Epi.Metrics.Infrastructure.Interception.Hook;
using Fellow.Epi.Metrics.Manager.HealthCheckConvention;
using Fellow.Epi.Metrics.Manager.Metric;

namespace Example
{
    [InitializableModule]
    public class Program : IConfigurableModule, IHealthCheckConvention
    {
        /// <summary>
        /// Read by the "example" health check each time it is evaluated, so a later change shows in
        /// the next report; Main sets it from the arguments, and the tests switch it off and back
        /// on.
        /// </summary>
        public static bool Up = true;

        /// <summary>
        /// Adds this same instance, not a new one, to the container as an IHealthCheckConvention,
        /// which lets its Apply be found through the container.
        /// </summary>
        public void ConfigureContainer(ServiceConfigurationContext context) =>
            context.StructureMap().Configure(c => c.For<IHealthCheckConvention>().Add(this));

        public void Apply(IHealthCheckConventionManager manager) => manager.IncludeHealthCheck("example", () => Up);

        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }

        /// <summary>
        /// Work and Other are virtual so the Castle class proxy can intercept them; their bodies
        /// are empty, so a timed call measures only the call through the proxy.
        /// </summary>
        public virtual void Work() { }

        public virtual void Other() { }

        public static void Main(string[] args)
        {
            // With no arguments, or with a first argument other than "down", the check stays up;
            // any arguments after the first are ignored.
            Up = args.Length == 0 || args[0] != "down";
            // Both assemblies are scanned for [InitializableModule] types, so the engine creates
            // and configures its own Program instance, separate from the proxy built below.
            var engine = new InitializationEngine(typeof(MetricController).Assembly, typeof(Program).Assembly);
            engine.Initialize();
            var metrics = engine.Locate.Advanced.GetInstance<IMetricManager>();
            metrics.TimeRequestsForOperation(() => Console.WriteLine("action ran"), "action");
            Console.WriteLine("answer: " + metrics.TimeRequestsForOperation(() => 6 * 7, "answer"));
            // The hook gets "WORK" in upper case; the tests expect a "Program_Work" timer from
            // this call and none for Other.
            var proxy = new ProxyGenerator().CreateClassProxy<Program>(
                new ProxyGenerationOptions(new SomeMethodsHook("WORK")), new ApplyMetricsTimingInterceptor(metrics));
            proxy.Work();
            proxy.Other();
            var controller = engine.Locate.Advanced.GetInstance<MetricController>();
            // Index runs both before and after Reset, so the second report shows the cleared
            // counts; each cast to ContentResult throws if an action returns another ActionResult
            // type.
            foreach (var result in new[] { controller.Index(), controller.Healthy(), controller.Reset(), controller.Index() })
                Console.WriteLine(((ContentResult)result).Content);
        }
    }
}
