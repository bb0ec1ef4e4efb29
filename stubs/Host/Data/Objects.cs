// Stand-in for the host platform's data model: the base object types, locations and the physics
// region and condition bases that the simulation objects derive from.
using System;
using System.Collections.Generic;
using Melmedex.Artemis.Contracts.Data.Locations;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Interfaces;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;

namespace Melmedex.Artemis.Contracts.Data.Objects
{
    public abstract class ArtemisObjectDto
    {
        public Guid ObjectId { get; set; }
    }
}

namespace Melmedex.Artemis.Contracts.Data.Locations
{
    /// <summary>
    /// Names bodies and faces of the geometry by id; the geometry view resolves them.
    /// </summary>
    public class Location
    {
        public List<int> BodyIds { get; set; } = new List<int>();

        public List<int> FaceIds { get; set; } = new List<int>();
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Interfaces
{
    public interface IHasLocation
    {
        Location Location { get; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects
{
    public abstract class AimObjectDto : ArtemisObjectDto
    {
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics
{
    public abstract class PhysicsConditionDto : AimObjectDto
    {
        public Guid PhysicsRegion { get; set; }
    }

    public abstract class PhysicsLocationBoundaryDto : PhysicsConditionDto, IHasLocation
    {
        public Location Location { get; set; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid
{
    public class FluidPhysicsRegion : AimObjectDto, IHasLocation
    {
        public FluidPhysicsTypes PhysicsType { get; set; }

        /// <summary>
        /// The bodies of the region.
        /// </summary>
        public Location Location { get; set; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling
{
    /// <summary>
    /// Joins two physics regions: Location is the side in PhysicsRegion, Location2 the side in
    /// PhysicsRegion2.
    /// </summary>
    public class RegionInterface : PhysicsLocationBoundaryDto
    {
        public Location Location2 { get; set; }

        public Guid PhysicsRegion2 { get; set; }
    }
}
