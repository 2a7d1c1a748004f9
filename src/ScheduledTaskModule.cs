using Microsoft.EntityFrameworkCore;
using Quartz;
using QuaviNia.XTime.ScheduledTask.EntityFrameworkCore;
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
        context.Services.AddQuartz();
        context.Services.AddQuartzHostedService();
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<ScheduledTaskDbContext>().Database.EnsureCreatedAsync();
    }
}
