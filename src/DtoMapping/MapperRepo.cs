/*
 * Holds one IMapper per source type and hands it out by exact type. Mappers are added one at a
 * time, or by scanning an assembly for concrete BaseMapper subclasses. Each scanned mapper is
 * created through its parameterless constructor and keyed by its BaseMapper type argument. A type
 * with no entry gets a shared mapper that returns a placeholder entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Study.Fluent.Service.Datamodel;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
   public class MapperRepo
   {
      private Dictionary<Type, IMapper> _mappers = new();

      private readonly IMapper _nullMapper = new NullMapper();

      public void Register(Type source, IMapper mapper)
      {
         // Dictionary.Add throws ArgumentException when the source type is already registered,
         // whichever Register overload added it first.
         _mappers.Add(source, mapper);
      }

      public void Register(Assembly assembly)
      {
         // Every concrete type deriving from BaseMapper, directly or further down, is picked up;
         // abstract ones, which Activator cannot create, are skipped.
         IEnumerable<Type> implementors = assembly.GetTypes().Select(GetMapperType)
            .Where(t => t != null && !t.IsAbstract).ToList();

         foreach (Type candidateType in implementors)
         {
            Type baseType = GetBaseMapperType(candidateType);
            // For example, FlowMapper derives from BaseMapper<Flow>, so it is keyed under
            // typeof(Flow).
            Type objType = baseType.GenericTypeArguments.First();

            // Activator needs a public parameterless constructor here and throws otherwise.
            _mappers.Add(objType, (IMapper)Activator.CreateInstance(candidateType));
         }
      }

      private Type GetMapperType(Type type)
      {
         // Returns the type itself, not the ancestor, once any ancestor's base is a BaseMapper<>
         // construction. Otherwise it returns null, which includes BaseMapper<> itself, whose base
         // is object.
         for (Type current = type; current != typeof(object) && current != null; current = current.BaseType)
         {
            if (current.BaseType?.IsGenericType ?? false)
            {
               if (current.BaseType?.GetGenericTypeDefinition() == typeof(BaseMapper<>))
               {
                  return type;
               }
            }
         }

         return null;
      }

      private Type GetBaseMapperType(Type mapperType)
      {
         for (Type type = mapperType; type != null; type = type.BaseType)
         {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseMapper<>))
            {
               return type;
            }
         }

         throw new NotSupportedException();
      }

      public IMapper Get(Type source)
      {
         // The lookup is by exact type, so a subclass of a registered source type falls through to
         // the null mapper.
         if (!_mappers.TryGetValue(source, out IMapper mapper))
         {
            return _nullMapper;
         }

         return mapper;
      }

      private class NullMapper : IMapper
      {
         public Type SourceType { get; } = typeof(ArtemisObjectDto);

         public EntityDto Map(ArtemisObjectDto dto, SolveContext context)
         {
            return new EntityDto("dummy");
         }
      }
   }
}
