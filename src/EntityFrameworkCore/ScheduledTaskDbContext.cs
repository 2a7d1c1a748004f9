/*
 * EF Core context with one DbSet per table and a thin repository for each of its five entities,
 * all over the same injected context. Repositories only track changes; the save comes from the
 * endpoint filter in Program for requests, or from the job listener in its own scope.
 */
using Microsoft.EntityFrameworkCore;
using QuaviNia.XTime.Module.Module;
using QuaviNia.XTime.ScheduledTask.BackGroundTask;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;

namespace QuaviNia.XTime.ScheduledTask.EntityFrameworkCore;

public class ScheduledTaskDbContext : DbContext
{
    public DbSet<Jobs> Jobs { get; set; }

    public DbSet<TaskGroups> TaskGroups { get; set; }

    public DbSet<Tasks> Tasks { get; set; }

    public DbSet<TaskLogs> TaskLogs { get; set; }

    /// <summary>
    /// As a DbSet here, Modules also gets its table from EnsureCreatedAsync when the database is
    /// new.
    /// </summary>
    public DbSet<Modules> Modules { get; set; }

    public ScheduledTaskDbContext(DbContextOptions<ScheduledTaskDbContext> options) : base(options)
    {
    }
}

public class JobsRepository(ScheduledTaskDbContext dbContext)
    : EfCoreRepository<ScheduledTaskDbContext, Jobs, Guid>(dbContext), IJobsRepository;

public class TaskGroupsRepository(ScheduledTaskDbContext dbContext)
    : EfCoreRepository<ScheduledTaskDbContext, TaskGroups, Guid>(dbContext), ITaskGroupsRepository;

public class TasksRepository(ScheduledTaskDbContext dbContext)
    : EfCoreRepository<ScheduledTaskDbContext, Tasks, Guid>(dbContext), ITasksRepository;

public class TaskLogsRepository(ScheduledTaskDbContext dbContext)
    : EfCoreRepository<ScheduledTaskDbContext, TaskLogs, Guid>(dbContext), ITaskLogsRepository;

public class ModulesRepository(ScheduledTaskDbContext dbContext)
    : EfCoreRepository<ScheduledTaskDbContext, Modules, Guid>(dbContext), IModulesRepository;
