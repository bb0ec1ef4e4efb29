/*
 * Turns a mixed list of zone builders into solver zone records, one for each builder flagged as
 * 3D, yielded in list order. Before the loop it groups builders by the material assignment or
 * volume source object they carry. A 3D zone whose object is a porosity, momentum, fluid energy or
 * solid energy source gets its settings through AddSourceSetting and AddPorosity. Any other 3D
 * zone only gets a solid material name: its own material assignment, or else the model's default
 * zone material.
 */
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Study.Fluent.Service.Datamodel;
using Conical = Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.PorositySource.PorousFrameDefinition.Conical;
using Directional = Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.PorositySource.PorousFrameDefinition.Directional;
using IsotropicLoss = Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.PorositySource.PorositySpecifiction.IsotropicLoss;
using DirectionalLoss = Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.PorositySource.PorositySpecifiction.DirectionalLoss;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    public class ThreeDZoneMapper
    {
        /// <summary>
        /// This is a lazy iterator, so none of the body runs until the result is enumerated,
        /// including the lookups built above the loop. Each new enumeration rebuilds those lookups
        /// and creates fresh FluidZone objects.
        /// </summary>
        public static IEnumerable<FluidZone> Map( IList<ZoneUtils.ZoneBuilderInfo> zoneBuilders, SolveContext context )
        {
            var materialAssignDtos = zoneBuilders.Select( z => z.ObjectDto ).OfType<MaterialAssignment>( ).Distinct( );

            // Keys are the distinct MaterialAssignment objects, and each value lists the indices
            // of every builder holding that object, whether 3D or not.
            var materialToZoneIndices = materialAssignDtos.ToDictionary( ma => ma, ma => zoneBuilders.Where( z => z.ObjectDto == ma ).Select( z => z.Index ).ToList( ) );

            // Only these four kinds count as volume sources. Other boundary objects fall through
            // to the material step in the loop and end up with the default material.
            var sourceDtos = zoneBuilders.Select( z => z.ObjectDto ).OfType<FluidPhysicsBoundaryDto>( ).Where( b => b is PorositySource || b is MomentumSource
                                                                                                         || b is FluidEnergySource || b is SolidEnergySource ).Distinct( ).ToList( );

            // Only 3D builders are counted here, unlike the material lookup. Example: builders at
            // index 4 (2D), 7 and 9 (both 3D) that share one porosity source give the list [7, 9].
            var sourceLookup = sourceDtos.ToDictionary( s => s, s => zoneBuilders.Where( z => z.Is3D && z.ObjectDto == s ).Select( z => z.Index ).ToList( ) );

            foreach( var zone in zoneBuilders.Where( z => z.Is3D ) )
            {
                var fluent3DZone = new FluidZone( zone.Id, zone.Name );

                // add source data
                if( zone.ObjectDto is FluidPhysicsBoundaryDto source && sourceLookup.ContainsKey( source ) )
                {
                    // This list always holds the current zone's own index, because the zone is 3D
                    // and carries this source, so Min and Max never see an empty sequence.
                    var zoneIndices = sourceLookup[ source ];

                    // Receives the whole source list plus the lowest and highest index of the 3D
                    // zones sharing this source, which is 7 and 9 for the example above.
                    ZoneUtils.FillZonePhysics( fluent3DZone, sourceDtos, zoneIndices.Min( ), zoneIndices.Max( ) );
                    AddSourceSetting( fluent3DZone, source );
                    yield return fluent3DZone;
                    // A source zone skips the material step: it keeps the default solid material
                    // that FillZonePhysics gave it, which a porosity source replaces with its media.
                    continue;
                }

                // set material
                if( zone.ObjectDto is MaterialAssignment ma && materialToZoneIndices.ContainsKey( ma ) )
                {
                    fluent3DZone.SolidMaterialName = ma.ToFluentName( );
                }
                else
                {
                    // Reached by 3D zones without a material assignment, including those holding a
                    // boundary object that is not one of the four source kinds.
                    fluent3DZone.SolidMaterialName = context.Model.Materials.ZoneMaterialDefault.GetName( ).ToFluentName( );
                }

                yield return fluent3DZone;
            }
        }

        /// <summary>
        /// Marks the zone as a source and copies the values for its kind, each converted with ToSI.
        /// A source of any other kind would get only the IsSource flag.
        /// </summary>
        private static void AddSourceSetting( FluidZone fluidOrSolidZone, FluidPhysicsBoundaryDto source )
        {
            fluidOrSolidZone.IsSource = true;

            switch( source )
            {
                case PorositySource porosity:
                {
                    AddPorosity( fluidOrSolidZone, porosity );
                    break;
                }
                case MomentumSource momentum:
                {
                    fluidOrSolidZone.MomentumSourceX = momentum.Components.X.ToSI( );
                    fluidOrSolidZone.MomentumSourceY = momentum.Components.Y.ToSI( );
                    fluidOrSolidZone.MomentumSourceZ = momentum.Components.Z.ToSI( );
                    break;
                }
                case FluidEnergySource fluidEnergy:
                {
                    fluidOrSolidZone.EnergySource = fluidEnergy.EnergySource.ToSI( );
                    break;
                }
                // Fluid and solid energy sources both land in the same EnergySource field, so the
                // zone does not record which of the two it came from.
                case SolidEnergySource solidEnergySource:
                {
                    fluidOrSolidZone.EnergySource = solidEnergySource.EnergySource.ToSI( );
                    break;
                }
            }
        }

        /// <summary>
        /// Porous zones are always flagged laminar, and the media name replaces the zone's solid
        /// material. Loss specification and frame definition are matched separately, and a kind
        /// matching no case leaves its fields untouched.
        /// </summary>
        private static void AddPorosity( FluidZone fluidZone, PorositySource porosity )
        {
            fluidZone.IsPorosity = true;
            fluidZone.IsLaminar = true;
            fluidZone.Porosity = porosity.Porosity.ToSI( );
            fluidZone.SolidMaterialName = porosity.Media.ToFluentName( );

            // add porosity specification
            switch( porosity.Specification )
            {
                case DirectionalLoss dir:
                {
                    fluidZone.InertiaResistanceX = dir.InertialResistance.X.ToSI( );
                    fluidZone.InertiaResistanceY = dir.InertialResistance.Y.ToSI( );
                    fluidZone.InertiaResistanceZ = dir.InertialResistance.Z.ToSI( );
                    // The zone stores inverse permeability, so each axis takes the reciprocal of
                    // the SI value: a permeability of 1e-10 becomes 1e10.
                    fluidZone.InversePermeabilityX = 1.0 / dir.Permeability.X.ToSI( );
                    fluidZone.InversePermeabilityY = 1.0 / dir.Permeability.Y.ToSI( );
                    fluidZone.InversePermeabilityZ = 1.0 / dir.Permeability.Z.ToSI( );
                    break;
                }
                case IsotropicLoss iso:
                {
                    // Isotropic loss has one value, which chained assignment copies to all three
                    // axes. Permeability is inverted the same way as in the directional case.
                    fluidZone.InertiaResistanceX = fluidZone.InertiaResistanceY = fluidZone.InertiaResistanceZ = iso.InertialResistance.ToSI( );
                    fluidZone.InversePermeabilityX = fluidZone.InversePermeabilityY = fluidZone.InversePermeabilityZ = 1.0 / iso.Permeability.ToSI( );
                    break;
                }
            }

            switch( porosity.FrameDefinition )
            {
                // IsConical is set true here and false in the directional case, so the flag always
                // matches whichever frame data was written.
                case Conical cd:
                {
                    fluidZone.IsConical = true;
                    fluidZone.ConeHalfAngle = cd.ConeHalfAngle.ToSI( );
                    fluidZone.ConeAxisX = cd.ConeAxis.X.ToSI( );
                    fluidZone.ConeAxisY = cd.ConeAxis.Y.ToSI( );
                    fluidZone.ConeAxisZ = cd.ConeAxis.Z.ToSI( );
                    fluidZone.ConeAxisPointX = cd.PointOnConeAxis.X.ToSI( );
                    fluidZone.ConeAxisPointY = cd.PointOnConeAxis.Y.ToSI( );
                    fluidZone.ConeAxisPointZ = cd.PointOnConeAxis.Z.ToSI( );
                    break;
                }
                case Directional dd:
                {
                    fluidZone.IsConical = false;
                    fluidZone.Direction1X = dd.Direction1.X.ToSI( );
                    fluidZone.Direction1Y = dd.Direction1.Y.ToSI( );
                    fluidZone.Direction1Z = dd.Direction1.Z.ToSI( );
                    fluidZone.Direction2X = dd.Direction2.X.ToSI( );
                    fluidZone.Direction2Y = dd.Direction2.Y.ToSI( );
                    fluidZone.Direction2Z = dd.Direction2.Z.ToSI( );
                    break;
                }
            }
        }
    }
}
