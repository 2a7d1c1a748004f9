/*
 * Builds and updates Jobs entities in memory: CreateAsync gives a fresh entity a new Guid and
 * passes it to UpdateAsync, which overwrites all eight fields other than Id and returns the same
 * instance as a completed task.
 */
using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;

public class JobsManager : ITransientDependency
{
    public Task<Jobs> CreateAsync(string title, string moduleCode, string synopsis, string description,
        JobsStatus status, string assemblyName, string className, int sort)
    {
        return UpdateAsync(new Jobs { Id = Guid.NewGuid() }, title, moduleCode, synopsis, description, status,
            assemblyName, className, sort);
    }

    public Task<Jobs> UpdateAsync(Jobs jobs, string title, string moduleCode, string synopsis, string description,
        JobsStatus status, string assemblyName, string className, int sort)
    {
        jobs.Title = title;
        jobs.ModuleCode = moduleCode;
        jobs.Synopsis = synopsis;
        jobs.Description = description;
        jobs.Status = status;
        jobs.AssemblyName = assemblyName;
        jobs.ClassName = className;
        jobs.Sort = sort;
        // Nothing is validated or stored here; saving is up to the caller.
        return Task.FromResult(jobs);
    }
}
