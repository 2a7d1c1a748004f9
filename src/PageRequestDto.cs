namespace QuaviNia.XTime.ScheduledTask;

/// <summary>
/// A page request; PageIndex counts from 1.
/// </summary>
public class PageRequestDto
{
    public int PageIndex { get; set; } = 1;

    public int PageSize { get; set; } = 10;

    public int GetSkipCount()
    {
        return (PageIndex - 1) * PageSize;
    }
}
