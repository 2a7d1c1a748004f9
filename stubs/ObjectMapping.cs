// Stand-in for Volo.Abp.ObjectMapping, an ABP package that NuGet does not serve here; Mapster does the mapping.
using Mapster;

namespace Volo.Abp.ObjectMapping;

public interface IObjectMapper
{
    TDestination Map<TSource, TDestination>(TSource source);
}

public class MapsterObjectMapper : IObjectMapper
{
    public TDestination Map<TSource, TDestination>(TSource source)
    {
        return source.Adapt<TSource, TDestination>();
    }
}
