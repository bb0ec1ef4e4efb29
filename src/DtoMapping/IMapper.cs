using System;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Study.Fluent.Service.Datamodel;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
   /// <summary>
   /// Maps a host object of <see cref="SourceType"/> to a solver entity.
   /// </summary>
   public interface IMapper
   {
      Type SourceType { get; }

      EntityDto Map(ArtemisObjectDto dto, SolveContext context);
   }

   public interface IMapDto<TIn> where TIn : ArtemisObjectDto
   {
      EntityDto Map(TIn input, SolveContext context);
   }
}
