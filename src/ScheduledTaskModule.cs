using Mapster;
using Microsoft.EntityFrameworkCore;
using Quartz;
using QuaviNia.XTime.ScheduledTask.EntityFrameworkCore;
using QuaviNia.XTime.ScheduledTask.Quartz;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.ScheduledTask;

/// <summary>
/// Registers the DbContext and Quartz; the services, managers and repositories are registered by ABP's
/// ITransientDependency convention.
/// </summary>
public class ScheduledTaskModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var connectionString = context.Services.GetConfiguration().GetConnectionString("Default");
        context.Services.AddDbContext<ScheduledTaskDbContext>(options => options.UseSqlite(connectionString));
        context.Services.AddQuartz(quartz => quartz.AddJobListener<TaskLogsJobListener>());
        context.Services.AddQuartzHostedService();
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<ScheduledTaskDbContext>();
        await dbContext.Database.EnsureCreatedAsync();

        // The schedule lives in Quartz's memory, so every stored task is scheduled again from its row and its job.
        var schedulersAdminAppService = scope.ServiceProvider.GetRequiredService<ISchedulersAdminAppService>();
        var storedTasks = dbContext.Tasks.Join(dbContext.Jobs, t => t.JobId, j => j.Id, (t, j) => new { t, j }).ToList();
        foreach (var item in storedTasks)
        {
            var request = item.t.Adapt<CreateTaskScheduleRequestDto>();
            request.AssemblyName = item.j.AssemblyName;
            request.ClassName = item.j.ClassName;
            await schedulersAdminAppService.CreateTaskScheduleAsync(request);
        }
    }
}
