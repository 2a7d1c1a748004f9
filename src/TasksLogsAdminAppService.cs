/*
 * Returns one page of a single task's execution logs, newest first and optionally limited to an
 * execution-time window, together with the total number of matching entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.ObjectMapping;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask
{
    public class TasksLogsAdminAppService : ScheduledTaskAppService, ITasksLogsAdminAppService
    {
        private readonly ITasksLogsRepository _tasksLogsRepository;

        public TasksLogsAdminAppService(ITasksLogsRepository tasksLogsRepository)
        {
            _tasksLogsRepository = tasksLogsRepository;
        }

        [Volo.Abp.Uow.UnitOfWork]
        public virtual async Task<PagedResultDto<TaskLogsPageResponseDto>> GetTaskPageAsync(TaskLogsPageRequestDto input)
        {
            // Converts the caller's page size and skip offset into the framework's paging request,
            // which PageBy applies.
            var requestDto = new PagedAndSortedResultRequestDto() { MaxResultCount = input.PageSize, SkipCount = input.GetSkipCount() };
            var taskLogsQueryable = await _tasksLogsRepository.GetQueryableAsync().ConfigureAwait(false);
            // The ordering is applied before paging so that pages follow a fixed newest-first
            // sequence.
            var queryAble = taskLogsQueryable.Where(logs => logs.TasksId == input.TaskId).OrderByDescending(logs => logs.ExecuteTime);
            // The start bound is inclusive and the end bound is exclusive, so an entry timed
            // exactly at EndDate is left out.
            var query = queryAble
                .WhereIf(input.StartDate.HasValue, s => s.ExecuteTime >= input.StartDate)
                .WhereIf(input.EndDate.HasValue, s => s.ExecuteTime < input.EndDate);

            // The count is taken before paging, so it reports all matches rather than just this
            // page.
            var count = query.Count();
            var entities = query
                .PageBy(requestDto)
                .ToList();

            var dto = ObjectMapper.Map<List<TasksLogs>, List<TaskLogsPageResponseDto>>(entities);
            return new PagedResultDto<TaskLogsPageResponseDto>(count, dto);
        }
    }
}
