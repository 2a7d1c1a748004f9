using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

/// <summary>
/// Schedules a job in a group, on a cron or a simple trigger, with its own JobParams.
/// </summary>
public class Tasks : Entity<Guid>
{
    public Guid? SiteId { get; set; }

    public Guid? ChannelId { get; set; }

    public string Title { get; set; }

    public Guid GroupId { get; set; }

    public Guid JobId { get; set; }

    public string Cron { get; set; }

    public string Synopsis { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TriggerType TriggerType { get; set; }

    public int RepeatCount { get; set; }

    public int IntervalSecond { get; set; }

    public string JobParams { get; set; }

    public int Sort { get; set; }

    public DateTime CreationTime { get; set; }
}

public enum TriggerType
{
    Cron = 0,
    Simple = 1
}

public interface ITasksRepository : IRepository<Tasks, Guid>
{
}
