// Stand-in for the host platform's rule contracts: validation rules over a simulation and the
// results they give, naming the entities and settings they concern.
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Rules.Contracts.RuleResults;

namespace Melmedex.Artemis.Rules.Contracts
{
    public interface IValidatorRule<in T>
    {
        RuleResult Run(T data);
    }

    public class SimulationRuleContext
    {
        public ISimulationView SimulationView { get; set; }
        public IGeometryView GeometryView { get; set; }
    }
}

namespace Melmedex.Artemis.Rules.Contracts.RuleResults
{
    public abstract class RuleResult
    {
        public static readonly RuleResult Ok = new OkResult();

        public abstract bool IsOk { get; }

        private class OkResult : RuleResult
        {
            public override bool IsOk => true;
            public override string ToString() => "Ok";
        }
    }

    public class Incompatible : RuleResult
    {
        public Incompatible(string ruleId, params RuleResultScope[] scopes)
        {
            RuleId = ruleId;
            Scopes = scopes;
        }

        public string RuleId { get; }
        public IReadOnlyList<RuleResultScope> Scopes { get; }
        public override bool IsOk => false;
        public override string ToString() => $"Incompatible {RuleId}: {string.Join("; ", Scopes)}";
    }

    public class AggregateResult : RuleResult
    {
        public AggregateResult(string ruleId, IEnumerable<RuleResult> results)
        {
            RuleId = ruleId;
            Results = results.ToList();
        }

        public string RuleId { get; }
        public IReadOnlyList<RuleResult> Results { get; }
        public override bool IsOk => Results.All(r => r.IsOk);
        public override string ToString() => $"{RuleId}: [{string.Join(", ", Results)}]";
    }

    public abstract class RuleResultScope
    {
        public class Entity : RuleResultScope
        {
            public Entity(ArtemisObjectDto entity, string propertyPath = null)
            {
                Target = entity;
                PropertyPath = propertyPath;
            }

            public ArtemisObjectDto Target { get; }
            public string PropertyPath { get; }
            public override string ToString() => $"{Target.GetType().Name} {Target.ObjectId}{(PropertyPath == null ? "" : "." + PropertyPath)}";
        }

        public class EntityGroup : RuleResultScope
        {
            public EntityGroup(IEnumerable<Entity> entities)
            {
                Entities = entities.ToList();
            }

            public IReadOnlyList<Entity> Entities { get; }
            public override string ToString() => $"[{string.Join(", ", Entities)}]";
        }

        public class Setting : RuleResultScope
        {
            public Setting(ArtemisSettingDto setting, string propertyPath)
            {
                Target = setting;
                PropertyPath = propertyPath;
            }

            public ArtemisSettingDto Target { get; }
            public string PropertyPath { get; }
            public override string ToString() => $"{Target.GetType().Name}.{PropertyPath}";
        }
    }
}
