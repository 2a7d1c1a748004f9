/*
 * Turns task schedules into Quartz jobs and triggers through the scheduler from the injected
 * factory. Creation loads the job type by reflection, stores JobParams in the job's data map for
 * the job to read, and builds a cron or simple trigger. The other methods reach the job by the
 * same key to run it now, pause, resume or delete it.
 */
using System.Reflection;
using Quartz;
using QuaviNia.XTime.ScheduledTask.BackGroundTask;

namespace QuaviNia.XTime.ScheduledTask.Quartz;

/// <summary>
/// One Quartz job and trigger per task, both keyed by (task Id, GroupId). The job class is ClassName in the
/// assembly file {AssemblyName}.dll in the program's folder.
/// </summary>
public class SchedulersAdminAppService : ScheduledTaskAppService, ISchedulersAdminAppService
{
    private readonly ISchedulerFactory _schedulerFactory;

    public SchedulersAdminAppService(ISchedulerFactory schedulerFactory)
    {
        _schedulerFactory = schedulerFactory;
    }

    /// <summary>
    /// Schedules the task, replacing any schedule under the same key. An unknown assembly or class, or a
    /// bad cron, throws.
    /// </summary>
    public async Task CreateTaskScheduleAsync(CreateTaskScheduleRequestDto input)
    {
        // A missing file throws FileNotFoundException; GetType with true throws TypeLoadException
        // when ClassName is absent.
        var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, input.AssemblyName + ".dll"));
        var job = JobBuilder.Create().OfType(assembly.GetType(input.ClassName, true))
            .WithIdentity(GetJobKey(input.Id, input.GroupId))
            .WithDescription(input.Title)
            .UsingJobData("JobParams", input.JobParams)
            .Build();
        var trigger = TriggerBuilder.Create()
            .WithIdentity(input.Id.ToString(), input.GroupId.ToString())
            .StartAt(input.BeginTime ?? DateTime.Now)
            .EndAt(input.EndTime);
        trigger = input.TriggerType == TriggerType.Cron
            ? trigger.WithCronSchedule(input.Cron)
            : trigger.WithSimpleSchedule(x => x.WithInterval(TimeSpan.FromSeconds(input.IntervalSecond)).WithRepeatCount(input.RepeatCount));
        var scheduler = await _schedulerFactory.GetScheduler().ConfigureAwait(false);
        // Replacing overwrites the job and triggers under this key, so an update can schedule
        // again without deleting first.
        await scheduler.ScheduleJob(job, new[] { trigger.Build() }, ScheduleJobOptions.Replacing).ConfigureAwait(false);
    }

    public async Task ExecuteJobAsync(Guid id, Guid groupId)
    {
        var scheduler = await _schedulerFactory.GetScheduler().ConfigureAwait(false);
        await scheduler.TriggerJob(GetJobKey(id, groupId)).ConfigureAwait(false);
    }

    public async Task PauseTaskScheduleAsync(Guid id, Guid groupId)
    {
        var scheduler = await _schedulerFactory.GetScheduler().ConfigureAwait(false);
        await scheduler.PauseJob(GetJobKey(id, groupId)).ConfigureAwait(false);
    }

    public async Task ResumeTaskScheduleAsync(Guid id, Guid groupId)
    {
        var scheduler = await _schedulerFactory.GetScheduler().ConfigureAwait(false);
        await scheduler.ResumeJob(GetJobKey(id, groupId)).ConfigureAwait(false);
    }

    public async Task DeleteTaskScheduleAsync(Guid id, Guid groupId)
    {
        var scheduler = await _schedulerFactory.GetScheduler().ConfigureAwait(false);
        await scheduler.DeleteJob(GetJobKey(id, groupId)).ConfigureAwait(false);
    }

    private static JobKey GetJobKey(Guid id, Guid groupId)
    {
        return new JobKey(id.ToString(), groupId.ToString());
    }
}
