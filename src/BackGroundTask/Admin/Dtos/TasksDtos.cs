/*
 * Task DTOs layered by inheritance: update fields form the base, create adds SiteId, ChannelId and
 * JobId, which an update cannot change, views add Id and CreationTime, and page rows add the
 * group's Id and Title.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

public class TasksPageRequestDto : PageRequestDto
{
    public string Title { get; set; }

    public string Synopsis { get; set; }
}

public class TasksUpdateRequestDto
{
    public string Title { get; set; }

    public Guid GroupId { get; set; }

    public string Cron { get; set; }

    public string Synopsis { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    /// <summary>
    /// Cron uses the Cron field; Simple uses IntervalSecond and RepeatCount; the scheduler ignores
    /// the other fields.
    /// </summary>
    public TriggerType TriggerType { get; set; }

    public int RepeatCount { get; set; }

    public int IntervalSecond { get; set; }

    public string JobParams { get; set; }

    public int Sort { get; set; }
}

public class TasksCreateRequestDto : TasksUpdateRequestDto
{
    public Guid? SiteId { get; set; }

    public Guid? ChannelId { get; set; }

    public Guid JobId { get; set; }
}

public class TasksDto : TasksCreateRequestDto
{
    public Guid Id { get; set; }

    public DateTime CreationTime { get; set; }
}

public class TasksCreateResponseDto : TasksDto
{
}

public class TasksPageResponseDto : TasksDto
{
    public TasksDtoGroup Group { get; set; }
}

public class TasksDtoGroup
{
    public Guid Id { get; set; }

    public string Title { get; set; }
}
