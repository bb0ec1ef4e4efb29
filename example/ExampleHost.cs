using System;
using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Melmedex.Artemis.Module.Contracts.Providers;
using Melmedex.Artemis.Proxy.Fluent.Providers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Proxy.Fluent.Example
{
    /// <summary>
    /// The host's part in starting the module: its configuration and logging, the module's
    /// registration, and the instance managers that the module requires.
    /// </summary>
    public static class ExampleHost
    {
        public static ServiceProvider Start(IConfiguration configuration, Action<ILoggingBuilder> logging)
        {
            var services = new ServiceCollection();
            services.AddSingleton(configuration);
            services.AddLogging(logging);

            var container = new ConfigContainer(services);
            new FluentProxyProvider().Register(container);
            services.AddSingleton(container);

            services.AddSingleton<IFluentInstanceManager, FluentInstanceManager>();
            services.AddSingleton<IFluentSolveDataInstanceManager, FluentSolveDataInstanceManager>();
            return services.BuildServiceProvider();
        }
    }
}
