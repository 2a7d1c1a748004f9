/*
 * Task-group entity and repository contract; a task's GroupId points here and also serves as its
 * Quartz key group.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TaskGroups : Entity<Guid>
{
    public string Title { get; set; }

    public string Code { get; set; }

    public string Synopsis { get; set; }

    public JobsStatus Status { get; set; }

    public int Sort { get; set; }
}

public interface ITaskGroupsRepository : IRepository<TaskGroups, Guid>
{
}
