using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

/// <summary>
/// A job names the IJob class that tasks run: ClassName inside the assembly AssemblyName.
/// </summary>
public class Jobs : Entity<Guid>
{
    public string Title { get; set; }

    public string ModuleCode { get; set; }

    public string Synopsis { get; set; }

    public string Description { get; set; }

    public JobsStatus Status { get; set; }

    public string AssemblyName { get; set; }

    public string ClassName { get; set; }

    public int Sort { get; set; }
}

public enum JobsStatus
{
    Normal = 0,
    Disabled = 1
}

public interface IJobsRepository : IRepository<Jobs, Guid>
{
}
