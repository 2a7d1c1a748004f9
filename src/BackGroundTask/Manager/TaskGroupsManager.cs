/*
 * Builds and updates TaskGroups in memory: CreateAsync assigns a new Guid and reuses UpdateAsync,
 * which overwrites all five fields other than Id and returns the same instance as a completed
 * task, without validating or saving.
 */
using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;

public class TaskGroupsManager : ITransientDependency
{
    public Task<TaskGroups> CreateAsync(string title, string code, string synopsis, JobsStatus status, int sort)
    {
        return UpdateAsync(new TaskGroups { Id = Guid.NewGuid() }, title, code, synopsis, status, sort);
    }

    public Task<TaskGroups> UpdateAsync(TaskGroups taskGroups, string title, string code, string synopsis,
        JobsStatus status, int sort)
    {
        taskGroups.Title = title;
        taskGroups.Code = code;
        taskGroups.Synopsis = synopsis;
        taskGroups.Status = status;
        taskGroups.Sort = sort;
        return Task.FromResult(taskGroups);
    }
}
