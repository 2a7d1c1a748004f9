/*
 * Admin job DTOs: a page filter by module code and keyword, and views adding Id and ModuleTitle to
 * host create fields.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

public class JobsPageRequestDto : PageRequestDto
{
    public string ModuleCode { get; set; }

    public string Keyword { get; set; }
}

public class JobsDto : Host.Dtos.JobsCreateRequestDto
{
    public Guid Id { get; set; }
}

public class JobsPageResponseDto : JobsDto
{
    public string ModuleTitle { get; set; }
}
