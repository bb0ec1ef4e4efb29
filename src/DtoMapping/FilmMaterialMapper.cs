/*
 * Turns each thermal interface model in a solve context into a solid material DTO named after that
 * interface. Density and specific heat are fixed, and conductivity is derived from the interface's
 * conductance and thickness. The method is an iterator, so the context is read only when the
 * caller enumerates the result.
 */
using System.Collections.Generic;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Study.Fluent.Service.Datamodel;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    public static class FilmMaterialMapper
    {
        public static IEnumerable<MaterialDto> Map(SolveContext context)
        {
            var thermalInterfaceObjects = context.GetThermalInterfaceModels();
            foreach (var thermalInterface in thermalInterfaceObjects)
            {
                yield return new MaterialDto(thermalInterface.ToFluentMaterialName())
                {
                    State = MaterialState.Solid,
                    Density = new List<double> { 2719 },
                    SpecificHeatCp = new List<double> { 871 },
                    ThermalConductivity = new List<double> { thermalInterface.GetThermalConductivity() }
                };
            }
        }

        /// <summary>
        /// Conductivity is conductance times thickness in SI; for example, 1000 and 0.001 give 1. A
        /// zero or negative product is raised to 1e-13.
        /// </summary>
        private static double GetThermalConductivity(this ThermalInterfaceModel thermalInterface)
        {
            // Values can not be 0 (or less).
            return System.Math.Max(thermalInterface.Conductance.ToSI() * thermalInterface.Thickness.ToSI(), 0.0000000000001);
        }
    }
}
