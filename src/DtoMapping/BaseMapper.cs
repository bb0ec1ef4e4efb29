/*
 * Adapts a typed mapper to the untyped IMapper lookup: SourceType reports TIn, and the explicit
 * interface Map casts the incoming dto to TIn before calling the subclass's Map.
 */
using System;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Study.Fluent.Service.Datamodel;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
   public abstract class BaseMapper<TIn> : IMapDto<TIn>, IMapper where TIn : ArtemisObjectDto
   {
#nullable disable // Disabled for abstract method
      public abstract EntityDto Map(TIn input, SolveContext context);

      Type IMapper.SourceType => typeof(TIn);

      EntityDto IMapper.Map(ArtemisObjectDto dto, SolveContext context)
      {
         // A dto that is not a TIn makes this cast throw InvalidCastException before the subclass
         // runs.
         return Map((TIn)dto, context);
      }
#nullable enable
   }
}
