/*
 * Task-group DTOs: a keyword page filter and create fields that the update, view and response
 * types inherit, views adding only Id.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

public class TaskGroupsPageRequestDto : PageRequestDto
{
    public string Keyword { get; set; }
}

public class TaskGroupsCreateRequestDto
{
    public string Title { get; set; }

    public string Code { get; set; }

    public string Synopsis { get; set; }

    /// <summary>
    /// Groups reuse the job status enum, Normal or Disabled.
    /// </summary>
    public JobsStatus Status { get; set; }

    public int Sort { get; set; }
}

public class TaskGroupsUpdateRequestDto : TaskGroupsCreateRequestDto
{
}

public class TaskGroupsDto : TaskGroupsCreateRequestDto
{
    public Guid Id { get; set; }
}

public class TaskGroupsPageResponseDto : TaskGroupsDto
{
}

public class TaskGroupsCreateResponseDto : TaskGroupsDto
{
}
