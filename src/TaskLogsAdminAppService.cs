/*
 * Pages the execution logs of a single task for admins, newest ExecuteTime first, with an optional
 * time window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TaskLogsAdminAppService : ScheduledTaskAppService, ITaskLogsAdminAppService
{
    private readonly ITaskLogsRepository _taskLogsRepository;

    public TaskLogsAdminAppService(ITaskLogsRepository taskLogsRepository)
    {
        _taskLogsRepository = taskLogsRepository;
    }

    [UnitOfWork]
    public virtual async Task<PagedResultDto<TaskLogsPageResponseDto>> GetTaskLogsPageAsync(
        TaskLogsPageRequestDto input)
    {
        var requestDto = new PagedAndSortedResultRequestDto
        {
            MaxResultCount = input.PageSize,
            SkipCount = input.GetSkipCount()
        };

        var taskLogsQueryable = await _taskLogsRepository.GetQueryableAsync().ConfigureAwait(false);
        var queryAble = taskLogsQueryable.Where(logs => logs.TasksId == input.TaskId)
            .OrderByDescending(logs => logs.ExecuteTime);
        // The window is half-open: StartDate is inclusive and EndDate is exclusive. A window from
        // one midnight to the next covers exactly one day, and a log at the second midnight falls
        // into the following window instead. A missing bound drops that side of the filter.
        var query = queryAble.WhereIf(input.StartDate.HasValue, s => s.ExecuteTime >= input.StartDate)
            .WhereIf(input.EndDate.HasValue, s => s.ExecuteTime < input.EndDate);

        // Count covers the whole filtered set before PageBy cuts the requested page out of it.
        var count = query.Count();
        var list = query.PageBy(requestDto).ToList();
        var dto = ObjectMapper.Map<List<TaskLogs>, List<TaskLogsPageResponseDto>>(list);
        return new PagedResultDto<TaskLogsPageResponseDto>(count, dto);
    }
}
