/*
 * Application-service contracts that Program maps to HTTP routes: admin jobs are read-only, task
 * groups get full CRUD, tasks add execute, pause and resume, and task logs offer only a page.
 * IJobsAppService, ITaskGroupsAppService, ITaskLogsAppService and ITasksAppService declare no
 * members.
 */
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public interface IJobsAdminAppService : IApplicationService
{
    Task<PagedResultDto<JobsPageResponseDto>> GetPageAsync(JobsPageRequestDto input);

    Task<JobsDto> SelectAsync(Guid id);
}

public interface ITaskGroupsAdminAppService : IApplicationService
{
    Task<PagedResultDto<TaskGroupsPageResponseDto>> GetPageAsync(TaskGroupsPageRequestDto input);

    Task<TaskGroupsCreateResponseDto> InsertAsync(TaskGroupsCreateRequestDto input);

    Task<TaskGroupsCreateResponseDto> UpdateAsync(Guid id, TaskGroupsUpdateRequestDto input);

    Task<TaskGroupsDto> SelectAsync(Guid id);

    Task DeleteAsync(Guid id);
}

public interface ITasksAdminAppService : IApplicationService
{
    Task<PagedResultDto<TasksPageResponseDto>> GetTaskPageAsync(TasksPageRequestDto input);

    /// <summary>
    /// Program maps execute, pause and resume to POSTs on /api/admin/tasks/{id}/execute, /pause and
    /// /resume, each taking only the route id.
    /// </summary>
    Task ExecuteJobAsync(Guid id);

    Task<TasksDto> GetTaskAsync(Guid id);

    Task<TasksCreateResponseDto> InsertTaskAsync(TasksCreateRequestDto input);

    /// <summary>
    /// Updates take TasksUpdateRequestDto, which has no SiteId, ChannelId or JobId, so those cannot
    /// be changed through it.
    /// </summary>
    Task<TasksCreateResponseDto> UpdateTaskAsync(Guid id, TasksUpdateRequestDto input);

    Task PauseTaskAsync(Guid id);

    Task DeleteTaskAsync(Guid id);

    Task ResumeTaskAsync(Guid id);
}

public interface ITaskLogsAdminAppService : IApplicationService
{
    Task<PagedResultDto<TaskLogsPageResponseDto>> GetTaskLogsPageAsync(TaskLogsPageRequestDto input);
}

public interface IJobsAppService : IApplicationService
{
}

public interface ITaskGroupsAppService : IApplicationService
{
}

public interface ITaskLogsAppService : IApplicationService
{
}

public interface ITasksAppService : IApplicationService
{
}
