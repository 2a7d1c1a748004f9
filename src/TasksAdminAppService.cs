/*
 * Admin operations on scheduled tasks that keep each stored task and its scheduler entry in step.
 * Reads come from the task, group and job repositories. Create and update go through TasksManager
 * and the tasks repository, then pass the result to ISchedulersAdminAppService, with every
 * scheduler call identified by the task's Id and GroupId. Create and update look up the job for
 * the AssemblyName and ClassName the scheduler needs, so a task whose job is missing can be
 * neither created nor updated. Pause, resume and run-now touch only the scheduler, never the
 * stored task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Quartz;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;
using QuaviNia.XTime.ScheduledTask.Exceptions;
using QuaviNia.XTime.ScheduledTask.Quartz;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TasksAdminAppService : ScheduledTaskAppService, ITasksAdminAppService
{
    private readonly ITasksRepository _tasksRepository;
    private readonly ITaskGroupsRepository _tasksGroupsRepository;
    private readonly ISchedulersAdminAppService _schedulersAdminAppService;
    private readonly TasksManager _tasksManager;
    private readonly IJobsRepository _jobsRepository;
    private readonly IScheduler _scheduler;

    public TasksAdminAppService(ITasksRepository tasksRepository,
        ITaskGroupsRepository taskGroupsRepository,
        ISchedulersAdminAppService schedulersAdminAppService,
        TasksManager tasksManager,
        IJobsRepository jobsRepository,
        ISchedulerFactory stdSchedulerFactory)
    {
        _tasksRepository = tasksRepository;
        _tasksGroupsRepository = taskGroupsRepository;
        _schedulersAdminAppService = schedulersAdminAppService;
        _tasksManager = tasksManager;
        _jobsRepository = jobsRepository;
        // The scheduler is fetched once, synchronously, while the service is being constructed,
        // and is kept for the life of the instance.
        _scheduler = stdSchedulerFactory.GetScheduler().GetAwaiter().GetResult();
    }


    #region 定时任务

    [UnitOfWork]
    public virtual async Task<PagedResultDto<TasksPageResponseDto>> GetTaskPageAsync(TasksPageRequestDto input)
    {
        var requestDto = new PagedAndSortedResultRequestDto
        {
            MaxResultCount = input.PageSize,
            SkipCount = input.GetSkipCount()
        };
        var tasksQueryable = await _tasksRepository.GetQueryableAsync();
        var tasksGroupQueryable = await _tasksGroupsRepository.GetQueryableAsync();

        // This is a left join on GroupId: a task whose GroupId matches no group still appears,
        // with tasksGroup null, so it is dropped from neither the page nor the count.
        var queryAble =
            from t in tasksQueryable
            join g in tasksGroupQueryable
                on t.GroupId equals g.Id into groups
            from g in groups.DefaultIfEmpty()
            select new
            {
                tasks = t,
                tasksGroup = g
            };
        // An empty or null Title or Synopsis applies no filter. When both are given, a task must
        // contain each of them. The newest created tasks come first.
        var query = queryAble.WhereIf(!string.IsNullOrEmpty(input.Title), x => x.tasks.Title.Contains(input.Title))
            .WhereIf(!string.IsNullOrEmpty(input.Synopsis), x => x.tasks.Synopsis.Contains(input.Synopsis))
            .OrderByDescending(x => x.tasks.CreationTime);

        // Count is taken over the filtered join before PageBy, so the total counts every match
        // rather than just the current page.
        var count = query.Count();
        var list = query.PageBy(requestDto).ToList();
        var dtos = list.Select(x =>
        {
            var taskDto = ObjectMapper.Map<Tasks, TasksPageResponseDto>(x.tasks);
            // Group is set here only when the join found a group; otherwise the DTO keeps whatever
            // the mapper gave it.
            if (taskDto != null && x.tasksGroup != null)
            {
                taskDto.Group = new TasksDtoGroup
                {
                    Id = x.tasksGroup.Id,
                    Title = x.tasksGroup.Title
                };
            }

            return taskDto;
        }).ToList();
        var response = new PagedResultDto<TasksPageResponseDto>(count, dtos);
        return response;
    }

    /// <summary>
    /// 执行任务
    /// </summary>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task ExecuteJobAsync(Guid id)
    {
        var task = await _tasksRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        // Only the task's existence is checked here. The Id and GroupId pair passed on is the same
        // key every scheduler call in this class uses for the task.
        if (task == null) throw new DataNotExistsErrorException(nameof(id));
        await _schedulersAdminAppService.ExecuteJobAsync(task.Id, task.GroupId).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取任务实体
    /// </summary>
    [UnitOfWork]
    public async Task<TasksDto> GetTaskAsync(Guid id)
    {
        var task = await _tasksRepository.FirstOrDefaultAsync(s => s.Id == id).ConfigureAwait(false);
        if (task == null) throw new DataNotExistsErrorException(nameof(task));
        var response = ObjectMapper.Map<Tasks, TasksDto>(task);
        return response;
    }

    /// <summary>
    /// 创建定时任务
    /// </summary>
    [UnitOfWork]
    public async Task<TasksCreateResponseDto> InsertTaskAsync(TasksCreateRequestDto input)
    {
        // The job is checked first, so a missing job fails before any task is built or inserted.
        var job = await _jobsRepository.FirstOrDefaultAsync(x => x.Id == input.JobId).ConfigureAwait(false);
        if (job == null) throw new DataNotExistsErrorException(nameof(job));
        //创建任务基础信息
        var task = await _tasksManager.CreateAsync(
            input.SiteId,
            input.ChannelId,
            input.Title,
            input.GroupId,
            input.JobId,
            input.Cron,
            input.Synopsis,
            input.BeginTime,
            input.EndTime,
            input.TriggerType, input.RepeatCount, input.IntervalSecond, input.JobParams, input.Sort
        ).ConfigureAwait(false);

        task = await _tasksRepository.InsertAsync(task).ConfigureAwait(false);
        // The schedule request is filled from the DTO mapped from the inserted task, plus the
        // job's assembly and class names. SiteId, ChannelId, Synopsis and Sort are not passed to
        // the scheduler.
        var taskDto = ObjectMapper.Map<Tasks, TasksCreateResponseDto>(task);
        var createTaskScheduleRequestDto = new CreateTaskScheduleRequestDto
        {
            AssemblyName = job.AssemblyName,
            ClassName = job.ClassName,
            Title = taskDto.Title,
            GroupId = taskDto.GroupId,
            BeginTime = taskDto.BeginTime,
            TriggerType = taskDto.TriggerType,
            Cron = taskDto.Cron,
            EndTime = taskDto.EndTime,
            Id = taskDto.Id,
            IntervalSecond = taskDto.IntervalSecond,
            JobParams = taskDto.JobParams,
            RepeatCount = taskDto.RepeatCount
        };
        // Scheduling runs inside the same unit of work as the insert, so if it throws, the
        // inserted task is not saved either.
        await _schedulersAdminAppService.CreateTaskScheduleAsync(createTaskScheduleRequestDto).ConfigureAwait(false);
        return taskDto;
    }

    /// <summary>
    /// 修改任务
    /// </summary>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task<TasksCreateResponseDto> UpdateTaskAsync(Guid id, TasksUpdateRequestDto input)
    {
        var task = await _tasksRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        if (task == null) throw new DataNotExistsErrorException(nameof(task));

        // The job comes from the stored task's JobId, not from the input. An update cannot move a
        // task to another job, and it fails if that job has since been removed.
        var job = await _jobsRepository.FirstOrDefaultAsync(x => x.Id == task.JobId).ConfigureAwait(false);
        if (job == null) throw new DataNotExistsErrorException(nameof(job));
        // This is read before the manager runs, because the manager may give the task a new
        // GroupId, and the old value is still needed to find the schedule under its old key.
        var storedGroupId = task.GroupId;
        task = await _tasksManager.UpdateAsync(task, input.Title, input.GroupId, input.Cron, input.Synopsis,
            input.BeginTime, input.EndTime,
            input.TriggerType, input.RepeatCount, input.IntervalSecond, input.JobParams, input.Sort).ConfigureAwait(false);
        task = await _tasksRepository.UpdateAsync(task).ConfigureAwait(false);
        // The schedule request is built from the updated task, so the scheduler receives the new values.
        // If scheduling throws, the unit of work saves nothing.
        var createTaskScheduleRequestDto = new CreateTaskScheduleRequestDto
        {
            AssemblyName = job.AssemblyName,
            ClassName = job.ClassName,
            Title = task.Title,
            GroupId = task.GroupId,
            BeginTime = task.BeginTime,
            Cron = task.Cron,
            EndTime = task.EndTime,
            Id = task.Id,
            IntervalSecond = task.IntervalSecond,
            JobParams = task.JobParams,
            RepeatCount = task.RepeatCount,
            TriggerType = task.TriggerType
        };
        await _schedulersAdminAppService.CreateTaskScheduleAsync(createTaskScheduleRequestDto).ConfigureAwait(false);
        // A changed GroupId moves the schedule to a new key: the one under the stored key is removed only once
        // the new one is in place, so a failed edit leaves the task running as stored.
        if (storedGroupId != task.GroupId)
            await _schedulersAdminAppService.DeleteTaskScheduleAsync(task.Id, storedGroupId).ConfigureAwait(false);
        // The response is mapped from the entity returned by the repository update, so it carries
        // the values just stored.
        var response = ObjectMapper.Map<Tasks, TasksCreateResponseDto>(task);
        return response;
    }

    /// <summary>
    /// 暂停任务
    /// </summary>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task PauseTaskAsync(Guid id)
    {
        var task = await _tasksRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        if (task == null) throw new DataNotExistsErrorException(nameof(task));
        // Only the scheduler entry is paused; the stored task is not written.
        await _schedulersAdminAppService.PauseTaskScheduleAsync(task.Id, task.GroupId).ConfigureAwait(false);
    }

    /// <summary>
    /// 删除任务
    /// </summary>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public virtual async Task DeleteTaskAsync(Guid id)
    {
        var task = await _tasksRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        if (task == null) throw new DataNotExistsErrorException(nameof(task));
        // The schedule is removed before the row. If that call throws, the row is not deleted and
        // the task can still be reached through its id.
        await _schedulersAdminAppService.DeleteTaskScheduleAsync(task.Id, task.GroupId).ConfigureAwait(false);
        await _tasksRepository.DeleteAsync(task).ConfigureAwait(false);
    }

    /// <summary>
    /// 恢复任务
    /// </summary>
    /// <exception cref="DataNotExistsErrorException"></exception>
    [UnitOfWork]
    public async Task ResumeTaskAsync(Guid id)
    {
        var task = await _tasksRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        if (task == null) throw new DataNotExistsErrorException(nameof(task));
        // This resumes the scheduler entry under the task's current Id and GroupId; like pause, it
        // leaves the stored task unchanged.
        await _schedulersAdminAppService.ResumeTaskScheduleAsync(task.Id, task.GroupId).ConfigureAwait(false);
    }

    #endregion
}
