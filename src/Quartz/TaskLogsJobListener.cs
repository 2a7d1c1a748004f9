using Quartz;
using QuaviNia.XTime.ScheduledTask.BackGroundTask;
using QuaviNia.XTime.ScheduledTask.EntityFrameworkCore;

namespace QuaviNia.XTime.ScheduledTask.Quartz;

/// <summary>
/// Writes one TaskLogs row after each run of a task's job, in a DI scope of its own, saved there.
/// </summary>
public class TaskLogsJobListener : IJobListener
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public TaskLogsJobListener(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public string Name => nameof(TaskLogsJobListener);

    public async ValueTask JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException,
        CancellationToken cancellationToken = default)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        await scope.ServiceProvider.GetRequiredService<ITaskLogsRepository>().InsertAsync(new TaskLogs
        {
            Id = Guid.NewGuid(),
            TasksId = Guid.Parse(context.JobDetail.Key.Name),
            ExecuteTime = context.FireTimeUtc.LocalDateTime,
            // Quartz wraps what the job threw; the innermost exception holds the job's own message.
            Message = jobException?.GetBaseException().Message
        }).ConfigureAwait(false);
        await scope.ServiceProvider.GetRequiredService<ScheduledTaskDbContext>().SaveChangesAsync(cancellationToken)
            .ConfigureAwait(false);
    }
}
