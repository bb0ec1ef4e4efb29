/*
 * Holds a zone's id, name and type as read-only values that the constructor sets once.
 */
using System;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    public class ZoneInfo
    {
        /// <summary>
        /// Type is kept as a free string, and none of the three values is checked.
        /// </summary>
        public ZoneInfo( int id, string name, string type )
        {
            Id = id;
            Type = type;
            Name = name;
        }

        public int Id { get; }
        public string Type { get; }
        public string Name { get; }
    }
}
