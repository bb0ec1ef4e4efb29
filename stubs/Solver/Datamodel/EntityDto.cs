// Stand-in for the solver client's datamodel: the base of every settings entity, and the zone
// records that go with the settings.
namespace Melmedex.Study.Fluent.Service.Datamodel
{
    public class EntityDto
    {
        public EntityDto(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ZoneDto
    {
        public ZoneDto(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public int Id { get; set; }
        public string ZoneType { get; set; }
    }

    public class InteriorZone : EntityDto
    {
        public InteriorZone()
            : base("interior")
        {
        }
    }
}
