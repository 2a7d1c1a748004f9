using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

/// <summary>
/// One run of a task; Message is null when the run succeeded.
/// </summary>
public class TaskLogs : Entity<Guid>
{
    public Guid TasksId { get; set; }

    public DateTime ExecuteTime { get; set; }

    public string Message { get; set; }
}

public interface ITaskLogsRepository : IRepository<TaskLogs, Guid>
{
}
