/*
 * Builds the solver wall record for one wall: slip behaviour, motion and, when the solve is
 * thermal, the wall's heat condition. MapImpl fills a new WallDto in a fixed order: slip and
 * thermal flag first, then motion, then heat data looked up in the wall's physics region. The heat
 * step picks one thermal specification for each transfer method kind. For a heat flow, it turns
 * the values into a flux by dividing by the total face area of the wall's location.
 */
using System;
using System.Linq;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;
using Melmedex.Artemis.Contracts.Data.Locations;
using Melmedex.Study.Fluent.Service.Datamodel;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    public class WallMapper : BaseMapper<Wall>
    {
        /// <summary>
        /// Turns a null result from MapImpl into a NotSupportedException, so callers never receive
        /// null.
        /// </summary>
        public override EntityDto Map( Wall input, SolveContext context )
        {
            return MapImpl( input, context ) ?? throw new NotSupportedException( );
        }

        private EntityDto MapImpl( Wall wall, SolveContext context )
        {
            // Friction velocity maps to slip, while no-slip and any other flow specification map
            // to no-slip. IsThermal comes from the context and decides below whether any heat data
            // is written.
            var wallDto = new WallDto( wall.ToFluentName( ) )
            {
                SlipSpec = wall.FlowSpecification switch
                {
                    Wall.FlowSpecificationType.NoSlip => SlipSpec.NoSlip,
                    Wall.FlowSpecificationType.FrictionVelocity => SlipSpec.Slip,
                    _ => SlipSpec.NoSlip
                },
                IsThermal = context.IsThermal( ),
            };

            // Motion data is written whether or not the solve is thermal.
            WriteWallMotionData( wall, wallDto, context );

            if( wallDto.IsThermal )
            {
                var wallSpec = GetWallHeatSpec( wall, context );
                WriteWallHeatTransfer( wallDto, wallSpec, wall.Location, context );
                // Every thermal wall gets this same fixed material name, whatever the wall's own
                // data says.
                wallDto.ThermalWallMaterial = "aluminum";
            }

            return wallDto;
        }

        /// <summary>
        /// Sets WallHeatSpec and only the fields that spec uses, so fields of other specs keep
        /// their defaults. A transfer method that matches none of the seven cases writes nothing.
        /// </summary>
        private static void WriteWallHeatTransfer( WallDto wallDto, HeatTransferMethod wallSpec, Location location, SolveContext context )
        {
            switch( wallSpec )
            {
                case HeatTransferMethod.ConvectionAndRadiation cr:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.MixedBulkTemperatureAndRadiation;
                    wallDto.RadiationTemperature = cr.RadiationTemperature.ToSI( );
                    wallDto.Emissivity = cr.Emissivity.ToSI( );
                    wallDto.ConvectionTemperature = cr.ConvectionTemperature.ToSI( );
                    wallDto.HeatTransferCoefficient = cr.HeatTransferCoefficient.ToSI( );
                    break;
                }
                case HeatTransferMethod.ConvectionMethod conv:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.MixedBulkTemperatureAndHeatTransferCoefficient;
                    wallDto.ConvectionTemperature = conv.Temperature.ToSI( );
                    wallDto.HeatTransferCoefficient = conv.HeatTransferCoefficient.ToSI( );
                    break;
                }
                // Heat flow and heat flux both become a HeatFlux spec. Flow values are first
                // divided by the location's face area, while flux values pass through unchanged.
                case HeatTransferMethod.HeatFlowMethod hf:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.HeatFlux;
                    wallDto.HeatFlux = GenerateHeatFluxFromHeatFlow( hf.Magnitude.ToSingleValueOrTable( ), location, context );
                    break;
                }
                case HeatTransferMethod.HeatFluxMethod hflx:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.HeatFlux;
                    wallDto.HeatFlux = hflx.Magnitude.ToSingleValueOrTable( );
                    break;
                }
                case HeatTransferMethod.InsulatedMethod _:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.Adiabatic;
                    break;
                }
                case HeatTransferMethod.RadiationMethod rad:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.MixedBulkRadiation;
                    wallDto.RadiationTemperature = rad.Temperature.ToSI( );
                    wallDto.Emissivity = rad.Emissivity.ToSI( );
                    break;
                }
                case HeatTransferMethod.TemperatureMethod temp:
                {
                    wallDto.WallHeatSpec = ThermalSpecification.Temperature;
                    wallDto.Temperature = temp.Magnitude.ToSingleValueOrTable( );
                    break;
                }
            }
        }

        /// <summary>
        /// Searches the conditions of the wall's own physics region for the thermal specification
        /// whose FluidCondition equals the wall's ObjectId. Single throws InvalidOperationException
        /// when none or more than one matches, so the mapping of a thermal wall fails unless
        /// exactly one entry exists.
        /// </summary>
        private static HeatTransferMethod GetWallHeatSpec( Wall input, SolveContext context )
        {
            // find wall heat transfer
            return context.Simulation.PhysicsRegions[ input.PhysicsRegion ].PhysicsConditions.Select( kvp => kvp.Value.BaseDefinition )
                          .OfType<WallThermalSpecification>( ).Single( t => t.FluidCondition == input.ObjectId ).ThermalSpecification;
        }

        private static void WriteWallMotionData( Wall input, WallDto output, SolveContext context )
        {
            switch( input.WallMotion )
            {
                // The rotation axis is the z axis of the wall's reference frame, and the centre is
                // that frame's origin. Both come from the context and are copied without ToSI,
                // unlike the angular speed.
                case Wall.WallMotionType.Rotating r:
                {
                    output.IsInMotion = true;
                    output.Rotating = true;
                    output.AngularSpeed = r.AngularSpeed.ToSI( );
                    var zAxis = context.GetZAxisOfReferenceFrame( input.ReferenceFrame );
                    var refFrameOrigin = context.GetOriginOfReferenceFrame( input.ReferenceFrame );
                    output.LocalCoordAxisX = zAxis.X;
                    output.LocalCoordAxisY = zAxis.Y;
                    output.LocalCoordAxisZ = zAxis.Z;
                    output.LocalCoordOriginX = refFrameOrigin.X;
                    output.LocalCoordOriginY = refFrameOrigin.Y;
                    output.LocalCoordOriginZ = refFrameOrigin.Z;
                    break;
                }
                // A wall motion that matches neither case leaves IsInMotion, Rotating and
                // Translating unset.
                case Wall.WallMotionType.Translating t:
                {
                    output.IsInMotion = true;
                    output.Translating = true;
                    output.TranslationalSpeed = t.TranslationalSpeed.ToSI( );
                    output.MotionDirectionAxisX = t.MotionDirection.X.ToSI( );
                    output.MotionDirectionAxisY = t.MotionDirection.Y.ToSI( );
                    output.MotionDirectionAxisZ = t.MotionDirection.Z.ToSI( );
                    break;
                }
            }
        }

        /// <summary>
        /// Generates a heat flux array from a heat flow array. When filling Fluent with WallDto we supply a heat flux
        /// but in Artemis WallDto stores the heat flow. This function returns a heat flux array with a single magnitude
        /// value if the heatflow array contains one element. Otherwise it divides every second element of the heat flow
        /// array by the total face area of the location.
        /// </summary>
        // 2 indices apart because heat flows are grouped with 2 dimensional indices i.e Vector3(1,2,3), and passed
        // as {1, dimension1, 2, dimension2, 3, dimension3}
        public static System.Collections.Generic.IList<double> GenerateHeatFluxFromHeatFlow( System.Collections.Generic.IList<double> heatflow, Location location, SolveContext context )
        {
            // The list passed in is changed in place and the same instance is returned, so the
            // caller's heat flow values are overwritten.
            var faceArea = context.GetLocationTotalFaceArea( location );

            // A single value is a plain magnitude: 100 W over 0.5 m² of face area gives 200.
            if( heatflow.Count == 1 )
            {
                heatflow[ 0 ] /= faceArea;
                return heatflow;
            }

            // Only odd positions hold magnitudes, and even positions stay as they are. With an
            // area of 5, {1, 10, 2, 20} becomes {1, 2, 2, 4}. An empty list skips the loop and
            // comes back empty.
            for( var i = 1; i < heatflow.Count; i += 2 )
            {
                heatflow[ i ] /= faceArea;
            }

            return heatflow;
        }
    }
}
