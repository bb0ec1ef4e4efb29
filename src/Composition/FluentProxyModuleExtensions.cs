/*
 * Registers, mostly as singletons, what the Fluent proxy module's handlers and operators resolve:
 * a mapper repository loaded from this assembly, the mesh converter, the operator factory, options
 * setup, three validation rules and the Cromwell service.
 */
using Melmedex.Artemis.Proxy.Fluent.Cromwell.Service;
using Melmedex.Artemis.Proxy.Fluent.Cromwell.Service.Interface;
using Melmedex.Artemis.Proxy.Fluent.DtoMapping;
using Melmedex.Artemis.Proxy.Fluent.Operator;
using Melmedex.Artemis.Proxy.Fluent.Rules;
using Melmedex.Artemis.Rules.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Melmedex.Artemis.Proxy.Fluent.Composition
{
    public static class FluentProxyModuleExtensions
    {
        /// <summary>
        /// Adds the services that the module's handlers and operators ask for.
        /// </summary>
        public static IServiceCollection AddFluentProxyModule(this IServiceCollection services)
        {
            // The repository is filled once here, before registration, so every consumer shares
            // this one instance with its mappers already loaded.
            var mapperRepo = new MapperRepo();
            mapperRepo.Register(typeof(FluentProxyModuleExtensions).Assembly);
            services.AddSingleton(mapperRepo);

            services.AddSingleton<IAcmo2Fluent, Acmo2Fluent>();
            services.AddSingleton<FluentOperatorFactory>();

            services.AddOptions();
            // AddFluentConfig runs when IOptions<FluentOptions>.Value is first read, not at
            // registration.
            services.AddSingleton<IConfigureOptions<FluentOptions>, AddFluentConfig>();

            // All three rules share one service type, so they resolve together as an IEnumerable
            // in this order.
            services.AddSingleton<IValidatorRule<SimulationRuleContext>, BoundaryConditionFacesShouldNotOverlap>();
            services.AddSingleton<IValidatorRule<SimulationRuleContext>, BuoyancyNeedsThermalExpansionCoefficient>();
            services.AddSingleton<IValidatorRule<SimulationRuleContext>, CompressibilityNeedsThermalPhysicsAndGasAssignment>();

            services.AddSingleton<ICromwellService, CromwellService>();
            return services;
        }
    }
}
