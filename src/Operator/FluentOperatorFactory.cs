/*
 * Builds a FluentOperator for a given Fluent instance. ActivatorUtilities takes the instance as an
 * explicit constructor argument and resolves the operator's other constructor parameters from the
 * service provider.
 */
using System;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Microsoft.Extensions.DependencyInjection;

namespace Melmedex.Artemis.Proxy.Fluent.Operator
{
    public class FluentOperatorFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public FluentOperatorFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public FluentOperator Create(IFluentInstance fluentInstance)
        {
            return ActivatorUtilities.CreateInstance<FluentOperator>(_serviceProvider, fluentInstance);
        }
    }
}
