/*
 * Task-log paging: the request carries a TaskId and optional start and end dates, and each row is
 * one run's execute time and message.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

public class TaskLogsPageRequestDto : PageRequestDto
{
    public Guid TaskId { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }
}

public class TaskLogsPageResponseDto
{
    public Guid Id { get; set; }

    public Guid TasksId { get; set; }

    public DateTime ExecuteTime { get; set; }

    public string Message { get; set; }
}
