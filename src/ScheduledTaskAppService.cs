using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.ScheduledTask;

/// <summary>
/// Base of the scheduled-task application services.
/// </summary>
public abstract class ScheduledTaskAppService : ApplicationService
{
}
