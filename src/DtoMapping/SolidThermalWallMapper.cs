/*
 * Turns a solid thermal wall into a heat-transfer DTO named after its zone, choosing the wall heat
 * specification from the runtime type of its thermal specification. Each heat-transfer method
 * copies its own quantities. Scalar values go through ToSI, while heat flux and temperature
 * magnitudes go through ToSingleValueOrTable. Heat flow is the only method that also needs the
 * wall location and the solve context, which are handed to WallMapper along with its magnitude.
 */
using System;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;


namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    /// <summary>
    /// Mapper for solid thermal wall.
    /// </summary>
    public class SolidThermalWallMapper : BaseMapper<SolidThermalWall>
    {
        /// <inheritdoc cref="BaseMapper{SolidThermalWall}.Map(SolidThermalWall, SolveContext)"/>
        public override EntityDto Map(SolidThermalWall input, SolveContext context)
        {
            return MapImpl(input, context) ?? throw new NotSupportedException();
        }

        private static EntityDto MapImpl(SolidThermalWall heatTransfer, SolveContext context)
        {
            HeatTransferDto wdto = new HeatTransferDto(ZoneUtils.ToFluentName(heatTransfer));

            // Cases are tested top to bottom and the first matching type pattern wins. With no
            // default case, a specification matching none of them, including null, leaves
            // WallHeatSpec and every thermal quantity unset.
            switch (heatTransfer.ThermalSpecification)
            {
                // The mixed specification needs both halves: the radiation temperature and
                // emissivity, plus the convection temperature and heat transfer coefficient.
                case HeatTransferMethod.ConvectionAndRadiation convectionRadiationMethod:
                    wdto.WallHeatSpec = ThermalSpecification.Mixed;
                    wdto.RadiationTemperature = convectionRadiationMethod.RadiationTemperature.ToSI();
                    wdto.Emissivity = convectionRadiationMethod.Emissivity.ToSI();
                    wdto.ConvectionTemperature = convectionRadiationMethod.ConvectionTemperature.ToSI();
                    wdto.HeatTransferCoefficient = convectionRadiationMethod.HeatTransferCoefficient.ToSI();
                    break;

                case HeatTransferMethod.ConvectionMethod convectionMethod:
                    wdto.WallHeatSpec = ThermalSpecification.Convection;
                    wdto.ConvectionTemperature = convectionMethod.Temperature.ToSI();
                    wdto.HeatTransferCoefficient = convectionMethod.HeatTransferCoefficient.ToSI();
                    break;

                case HeatTransferMethod.HeatFlowMethod heatFlowMethod:
                    wdto.WallHeatSpec = ThermalSpecification.HeatFlux;
                    // Heat flow is not copied directly. GenerateHeatFluxFromHeatFlow receives the
                    // magnitude together with the wall location and the context, and its result is
                    // stored as the heat flux, so both the flow and flux methods end up as
                    // ThermalSpecification.HeatFlux.
                    wdto.HeatFlux = WallMapper.GenerateHeatFluxFromHeatFlow(heatFlowMethod.Magnitude.ToSingleValueOrTable(), heatTransfer.Location, context);
                    break;

                case HeatTransferMethod.HeatFluxMethod heatFluxMethod:
                    wdto.WallHeatSpec = ThermalSpecification.HeatFlux;
                    wdto.HeatFlux = heatFluxMethod.Magnitude.ToSingleValueOrTable();
                    break;

                // An insulated wall carries no quantities, only the adiabatic specification.
                case HeatTransferMethod.InsulatedMethod:
                    wdto.WallHeatSpec = ThermalSpecification.Adiabatic;
                    break;

                case HeatTransferMethod.RadiationMethod radiationMethod:
                    wdto.WallHeatSpec = ThermalSpecification.Radiation;
                    wdto.RadiationTemperature = radiationMethod.Temperature.ToSI();
                    wdto.Emissivity = radiationMethod.Emissivity.ToSI();
                    break;

                case HeatTransferMethod.TemperatureMethod temperatureMethod:
                    wdto.WallHeatSpec = ThermalSpecification.Temperature;
                    wdto.SolidTemperature = temperatureMethod.Magnitude.ToSingleValueOrTable();
                    break;
            }

            wdto.ThermalWallMaterial = "aluminum";
            return wdto;
        }
    }
}
