/*
 * Admin create, read, update and delete for task groups: reads and pages come straight from the
 * repository, while building or changing an entity is left to TaskGroupsManager before the
 * repository stores it. Create and update share one flow: the manager acts first and the
 * repository second. Both return the entity the repository hands back, mapped to
 * TaskGroupsCreateResponseDto. Update and select throw DataNotExistsErrorException when no row has
 * the id, but delete makes no such check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;
using QuaviNia.XTime.ScheduledTask.Exceptions;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TaskGroupsAdminAppService : ScheduledTaskAppService, ITaskGroupsAdminAppService
{
    private readonly ITaskGroupsRepository _taskGroupsRepository;
    private readonly TaskGroupsManager _taskGroupsManager;

    public TaskGroupsAdminAppService(ITaskGroupsRepository taskGroupsRepository, TaskGroupsManager taskGroupsManager)
    {
        _taskGroupsRepository = taskGroupsRepository;
        _taskGroupsManager = taskGroupsManager;
    }

    #region 基本管理

    /// <summary>
    /// The total and the page come from the same filtered, ordered query. Count runs over every
    /// match, then PageBy skips SkipCount rows and takes MaxResultCount. With SkipCount 20 and
    /// PageSize 10, the page holds matches 21 to 30 while the total still counts all of them. An
    /// empty or null Keyword applies no title filter, and higher Sort values come first.
    /// </summary>
    public virtual async Task<PagedResultDto<TaskGroupsPageResponseDto>> GetPageAsync(TaskGroupsPageRequestDto input)
    {
        var requestDto = new PagedAndSortedResultRequestDto
        {
            MaxResultCount = input.PageSize,
            SkipCount = input.GetSkipCount()
        };
        var query = (await _taskGroupsRepository.GetQueryableAsync().ConfigureAwait(false))
            .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Title.Contains(input.Keyword))
            .OrderByDescending(x => x.Sort);
        var count = query.Count();
        var list = query.PageBy(requestDto).ToList();
        var dtos = ObjectMapper.Map<List<TaskGroups>, List<TaskGroupsPageResponseDto>>(list);
        var response = new PagedResultDto<TaskGroupsPageResponseDto>(count, dtos);
        return response;
    }

    public virtual async Task<TaskGroupsCreateResponseDto> InsertAsync(TaskGroupsCreateRequestDto input)
    {
        // The entity is built by the manager and only then inserted. The result is mapped from the
        // entity the repository returns, not from the one the manager built.
        var model = await _taskGroupsManager
            .CreateAsync(input.Title, input.Code, input.Synopsis, input.Status, input.Sort)
            .ConfigureAwait(false);
        model = await _taskGroupsRepository.InsertAsync(model).ConfigureAwait(false);
        var response = ObjectMapper.Map<TaskGroups, TaskGroupsCreateResponseDto>(model);
        return response;
    }

    public virtual async Task<TaskGroupsCreateResponseDto> UpdateAsync(Guid id, TaskGroupsUpdateRequestDto input)
    {
        var taskGroups = await _taskGroupsRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        // The lookup fails before the manager sees anything, so an unknown id throws without
        // changing any data.
        if (taskGroups == null) throw new DataNotExistsErrorException(nameof(taskGroups));
        taskGroups = await _taskGroupsManager
            .UpdateAsync(taskGroups, input.Title, input.Code, input.Synopsis, input.Status, input.Sort)
            .ConfigureAwait(false);
        taskGroups = await _taskGroupsRepository.UpdateAsync(taskGroups).ConfigureAwait(false);
        var response = ObjectMapper.Map<TaskGroups, TaskGroupsCreateResponseDto>(taskGroups);
        return response;
    }

    public virtual async Task<TaskGroupsDto> SelectAsync(Guid id)
    {
        var taskGroups = await _taskGroupsRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        if (taskGroups == null) throw new DataNotExistsErrorException(nameof(taskGroups));
        TaskGroupsDto dto = ObjectMapper.Map<TaskGroups, TaskGroupsDto>(taskGroups);
        return dto;
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        // There is no existence check here, so an unknown id is handled however the repository's
        // delete-by-id handles it.
        await _taskGroupsRepository.DeleteAsync(id).ConfigureAwait(false);
    }

    #endregion
}
