/*
 * Plugs the proxy module into a host configuration container under the identifier "Fluent".
 * Register adds the module's services, registers the operation handlers found in this class's
 * assembly against this provider, and then declares the two instance managers the module requires.
 */
using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Melmedex.Artemis.Module.Contracts.Providers;
using Melmedex.Artemis.Proxy.Fluent.Composition;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Proxy.Fluent.Providers
{
    public class FluentProxyProvider : IModuleProvider
    {
        public const string ModuleIdentifier = "Fluent";
        public string Identifier => ModuleIdentifier;

        public void Register(IConfigContainer container)
        {
            container.Services.AddFluentProxyModule();

            // Handlers are discovered in the assembly that contains FluentProxyProvider, so
            // handlers placed in another assembly are not picked up here.
            container.RegisterOperationHandlersInAssembly<FluentProxyProvider>(this);

            container.Module.RequireInstanceManager<IFluentInstanceManager>();
            container.Module.RequireInstanceManager<IFluentSolveDataInstanceManager>();
        }
    }
}
