/*
 * Builds and updates Tasks in memory, as the job and group managers do. CreateAsync sets what
 * UpdateAsync never touches (Id, SiteId, ChannelId, JobId and CreationTime), then hands the entity
 * to UpdateAsync, which overwrites the eleven editable fields and returns the same instance;
 * nothing is validated or saved.
 */
using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;

public class TasksManager : ITransientDependency
{
    public Task<Tasks> CreateAsync(Guid? siteId, Guid? channelId, string title, Guid groupId, Guid jobId, string cron,
        string synopsis, DateTime? beginTime, DateTime? endTime, TriggerType triggerType, int repeatCount,
        int intervalSecond, string jobParams, int sort)
    {
        // CreationTime takes local time from DateTime.Now, not UTC.
        var tasks = new Tasks
        {
            Id = Guid.NewGuid(),
            SiteId = siteId,
            ChannelId = channelId,
            JobId = jobId,
            CreationTime = DateTime.Now
        };
        return UpdateAsync(tasks, title, groupId, cron, synopsis, beginTime, endTime, triggerType, repeatCount,
            intervalSecond, jobParams, sort);
    }

    public Task<Tasks> UpdateAsync(Tasks tasks, string title, Guid groupId, string cron, string synopsis,
        DateTime? beginTime, DateTime? endTime, TriggerType triggerType, int repeatCount, int intervalSecond,
        string jobParams, int sort)
    {
        tasks.Title = title;
        tasks.GroupId = groupId;
        // Cron is stored even for a Simple trigger, where the scheduler does not read it.
        tasks.Cron = cron;
        tasks.Synopsis = synopsis;
        tasks.BeginTime = beginTime;
        tasks.EndTime = endTime;
        tasks.TriggerType = triggerType;
        tasks.RepeatCount = repeatCount;
        tasks.IntervalSecond = intervalSecond;
        tasks.JobParams = jobParams;
        tasks.Sort = sort;
        return Task.FromResult(tasks);
    }
}
