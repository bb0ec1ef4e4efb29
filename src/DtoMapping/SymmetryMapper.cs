/*
 * Maps a symmetry boundary to a symmetry DTO that carries only the zone name from
 * ZoneUtils.ToFluentName, and reads no other property of the input or the context.
 */
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;


namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    /// <summary>
    /// Symmetry mapper.
    /// </summary>
    public class SymmetryMapper : BaseMapper<Symmetry>
    {
        /// <inheritdoc cref="BaseMapper{Symmetry}.Map(Symmetry, SolveContext)"/>
        public override EntityDto Map(Symmetry input, SolveContext context)
        {
            return new SymmetryDto(ZoneUtils.ToFluentName(input));
        }
    }
}
