// Stand-in for the host platform's simulation views: read-only views over the host's simulation
// (physics regions with their conditions, auxiliary definitions and settings), with a plain
// in-memory simulation that the host fills.
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;

namespace Melmedex.Artemis.Data.Contracts.Views
{
    public interface IDtoObjectView<out T>
    {
        T BaseDefinition { get; }
        T Definition { get; }
    }

    public interface IPhysicsRegionView : IDtoObjectView<ArtemisObjectDto>
    {
        IReadOnlyDictionary<Guid, IDtoObjectView<PhysicsConditionDto>> PhysicsConditions { get; }
    }

    public interface IPhysicsRegionView<out T> : IPhysicsRegionView
    {
        new T Definition { get; }
    }

    public interface ISimulationView
    {
        Guid SimulationId { get; }
        IReadOnlyDictionary<Guid, IPhysicsRegionView> PhysicsRegions { get; }
        IReadOnlyDictionary<Guid, IDtoObjectView<ArtemisObjectDto>> AuxiliaryDefinitions { get; }
        IDtoObjectView<T> GetSetting<T>() where T : ArtemisSettingDto;
        IPhysicsRegionView<T> GetPhysicsRegion<T>(Guid id) where T : ArtemisObjectDto;
        IDtoObjectView<T> GetAuxiliaryDefintion<T>(Guid id) where T : ArtemisObjectDto;
    }

    public class DtoObjectView<T> : IDtoObjectView<T>
    {
        public DtoObjectView(T definition)
        {
            Definition = definition;
        }

        public T BaseDefinition => Definition;
        public T Definition { get; }
    }

    public class PhysicsRegionView<T> : IPhysicsRegionView<T> where T : ArtemisObjectDto
    {
        public PhysicsRegionView(T definition, IReadOnlyDictionary<Guid, IDtoObjectView<PhysicsConditionDto>> conditions)
        {
            Definition = definition;
            PhysicsConditions = conditions;
        }

        public T Definition { get; }
        public IReadOnlyDictionary<Guid, IDtoObjectView<PhysicsConditionDto>> PhysicsConditions { get; }
        ArtemisObjectDto IDtoObjectView<ArtemisObjectDto>.BaseDefinition => Definition;
        ArtemisObjectDto IDtoObjectView<ArtemisObjectDto>.Definition => Definition;
    }

    /// <summary>
    /// The host's simulation: regions, the conditions under their region, auxiliary definitions
    /// and one setting of each type.
    /// </summary>
    public class SimulationView : ISimulationView
    {
        private readonly Dictionary<Guid, IPhysicsRegionView> _regions = new Dictionary<Guid, IPhysicsRegionView>();
        private readonly Dictionary<Guid, Dictionary<Guid, IDtoObjectView<PhysicsConditionDto>>> _conditions = new Dictionary<Guid, Dictionary<Guid, IDtoObjectView<PhysicsConditionDto>>>();
        private readonly Dictionary<Guid, IDtoObjectView<ArtemisObjectDto>> _auxiliaryDefinitions = new Dictionary<Guid, IDtoObjectView<ArtemisObjectDto>>();
        private readonly List<ArtemisSettingDto> _settings = new List<ArtemisSettingDto>();

        public SimulationView(Guid simulationId)
        {
            SimulationId = simulationId;
        }

        public Guid SimulationId { get; }
        public IReadOnlyDictionary<Guid, IPhysicsRegionView> PhysicsRegions => _regions;
        public IReadOnlyDictionary<Guid, IDtoObjectView<ArtemisObjectDto>> AuxiliaryDefinitions => _auxiliaryDefinitions;

        public void AddPhysicsRegion<T>(T region) where T : ArtemisObjectDto
        {
            _conditions.Add(region.ObjectId, new Dictionary<Guid, IDtoObjectView<PhysicsConditionDto>>());
            _regions.Add(region.ObjectId, new PhysicsRegionView<T>(region, _conditions[region.ObjectId]));
        }

        /// <summary>
        /// The condition goes under the region that its PhysicsRegion names.
        /// </summary>
        public void AddPhysicsCondition(PhysicsConditionDto condition)
        {
            _conditions[condition.PhysicsRegion].Add(condition.ObjectId, new DtoObjectView<PhysicsConditionDto>(condition));
        }

        public void AddAuxiliaryDefinition(ArtemisObjectDto definition)
        {
            _auxiliaryDefinitions.Add(definition.ObjectId, new DtoObjectView<ArtemisObjectDto>(definition));
        }

        /// <summary>
        /// A setting replaces the one of the same type.
        /// </summary>
        public void SetSetting(ArtemisSettingDto setting)
        {
            _settings.RemoveAll(s => s.GetType() == setting.GetType());
            _settings.Add(setting);
        }

        public IDtoObjectView<T> GetSetting<T>() where T : ArtemisSettingDto
        {
            var setting = _settings.OfType<T>().FirstOrDefault()
                ?? throw new KeyNotFoundException($"The simulation has no {typeof(T).Name}.");
            return new DtoObjectView<T>(setting);
        }

        public IPhysicsRegionView<T> GetPhysicsRegion<T>(Guid id) where T : ArtemisObjectDto
        {
            return (IPhysicsRegionView<T>)_regions[id];
        }

        public IDtoObjectView<T> GetAuxiliaryDefintion<T>(Guid id) where T : ArtemisObjectDto
        {
            return new DtoObjectView<T>((T)_auxiliaryDefinitions[id].Definition);
        }
    }
}
