/*
 * Contract of the Quartz scheduler service, plus the request that creates a schedule: a task's
 * timing fields joined with its job's AssemblyName and ClassName, as startup builds it for each
 * stored task.
 */
using QuaviNia.XTime.ScheduledTask.BackGroundTask;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.ScheduledTask.Quartz;

/// <summary>
/// Keeps the Quartz schedule of each task, keyed by the task's Id and GroupId.
/// </summary>
public interface ISchedulersAdminAppService : IApplicationService
{
    Task CreateTaskScheduleAsync(CreateTaskScheduleRequestDto input);

    Task ExecuteJobAsync(Guid id, Guid groupId);

    Task PauseTaskScheduleAsync(Guid id, Guid groupId);

    Task ResumeTaskScheduleAsync(Guid id, Guid groupId);

    Task DeleteTaskScheduleAsync(Guid id, Guid groupId);
}

public class CreateTaskScheduleRequestDto
{
    public Guid Id { get; set; }

    public Guid GroupId { get; set; }

    public string Title { get; set; }

    public string AssemblyName { get; set; }

    public string ClassName { get; set; }

    public TriggerType TriggerType { get; set; }

    public string Cron { get; set; }

    public int IntervalSecond { get; set; }

    /// <summary>
    /// Used by Simple triggers only, as the number of repeats after the first run, so 2 gives three
    /// runs; Cron triggers read only Cron.
    /// </summary>
    public int RepeatCount { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string JobParams { get; set; }
}
