// Stand-in for the Episerver CMS host (not served here): its start-up of initialization modules and its service location.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using StructureMap;

namespace EPiServer.Framework
{
    public class InitializableModuleAttribute : Attribute { }

    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(params Type[] dependencies) { Dependencies = dependencies; }

        public Type[] Dependencies { get; }
    }

    public interface IInitializableModule
    {
        void Initialize(InitializationEngine context);

        void Uninitialize(InitializationEngine context);
    }

    public interface IConfigurableModule : IInitializableModule
    {
        void ConfigureContainer(ServiceConfigurationContext context);
    }
}

namespace EPiServer.Framework.Initialization
{
    public class ServiceConfigurationContext
    {
        internal IContainer Container { get; set; }
    }

    public class InitializationEngine
    {
        private readonly List<IInitializableModule> _modules = new List<IInitializableModule>();

        public InitializationEngine(params Assembly[] assemblies)
        {
            Add(typeof(ServiceContainerInitialization));
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(InitializableModuleAttribute))))
                Add(type);
        }

        public ServiceLocator Locate { get; private set; }

        private void Add(Type type)
        {
            if (_modules.Any(m => m.GetType() == type))
                return;
            foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>().SelectMany(d => d.Dependencies))
                Add(dependency);
            _modules.Add((IInitializableModule)Activator.CreateInstance(type));
        }

        public void Initialize()
        {
            var context = new ServiceConfigurationContext();
            foreach (var module in _modules.OfType<IConfigurableModule>())
                module.ConfigureContainer(context);
            Locate = new ServiceLocator { Container = context.Container };
            foreach (var module in _modules)
                module.Initialize(this);
        }
    }
}

namespace EPiServer.ServiceLocation
{
    public class ServiceContainerInitialization : IConfigurableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context) => context.Container = new Container();

        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }
    }

    public static class ServiceConfigurationContextExtensions
    {
        public static IContainer StructureMap(this ServiceConfigurationContext context) => context.Container;
    }

    public class ServiceLocator
    {
        internal IContainer Container;

        public ServiceLocator Advanced => this;

        public T GetInstance<T>() => Container.GetInstance<T>();

        public IEnumerable<T> GetAllInstances<T>() => Container.GetAllInstances<T>();
    }
}

namespace EPiServer.Logging.Compatibility
{
    public static class LogManager
    {
        public static Logger GetLogger(Type type) => new Logger { Type = type };
    }

    public class Logger
    {
        internal Type Type;

        /// <summary>
        /// This stub writes straight to standard error, while Episerver's logger passes the message
        /// and exception to the configured logging framework.
        /// </summary>
        public void Error(object message, Exception exception) => Console.Error.WriteLine($"ERROR {Type.FullName}: {message}\n{exception}");
    }
}
