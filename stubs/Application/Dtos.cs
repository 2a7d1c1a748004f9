// Stand-in for Volo.Abp.Ddd.Application.Contracts, an ABP package that NuGet does not serve here.
namespace Volo.Abp.Application.Dtos;

public class PagedResultDto<T>
{
    public long TotalCount { get; set; }

    public IReadOnlyList<T> Items { get; set; } = Array.Empty<T>();

    public PagedResultDto()
    {
    }

    public PagedResultDto(long totalCount, IReadOnlyList<T> items)
    {
        TotalCount = totalCount;
        Items = items;
    }
}

/// <summary>
/// No Sorting or count validation here, unlike ABP's class.
/// </summary>
public class PagedAndSortedResultRequestDto
{
    public int MaxResultCount { get; set; } = 10;

    public int SkipCount { get; set; }
}

public static class PagedResultRequestQueryableExtensions
{
    public static IQueryable<T> PageBy<T>(this IQueryable<T> query, PagedAndSortedResultRequestDto request)
    {
        return query.PageBy(request.SkipCount, request.MaxResultCount);
    }
}
