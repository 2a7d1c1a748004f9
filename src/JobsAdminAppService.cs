/*
 * Answers read-only admin queries over jobs in Normal status, using the jobs repository for data
 * and ObjectMapper to build DTOs. GetPageAsync narrows the Normal jobs by optional module code and
 * title keyword and orders them by Sort descending. It counts and pages them, then fills each
 * result's module title from the module list. SelectAsync returns one Normal job by id and throws
 * DataNotExistsErrorException when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using QuaviNia.XTime.ScheduledTask.Exceptions;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;
using QuaviNia.XTime.ScheduledTask;
using QuaviNia.XTime.Module.Module;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask
{
    public class JobsAdminAppService : ScheduledTaskAppService, IJobsAdminAppService
    {
        private readonly IJobsRepository _jobsRepository;
        private readonly IModulesRepository _modulesRepository;

        public JobsAdminAppService(IJobsRepository jobsRepository, IModulesRepository modulesRepository)
        {
            _jobsRepository = jobsRepository;
            _modulesRepository = modulesRepository;
        }

        public virtual async Task<PagedResultDto<JobsPageResponseDto>> GetPageAsync(JobsPageRequestDto input)
        {
            // Only paging is taken from the request DTO; ordering is fixed by the query below
            // rather than by any sorting field.
            var requestDto = new PagedAndSortedResultRequestDto();
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            
            // The Normal status filter is always applied, so jobs in any other status never reach
            // an admin caller.
            var query = from q in await _jobsRepository.GetQueryableAsync()
                    .ConfigureAwait(false)
                        where q.Status == JobsStatus.Normal
                        select q;
            
            query = query.WhereIf(!string.IsNullOrEmpty(input.ModuleCode), x=>x.ModuleCode == input.ModuleCode)
                        .WhereIf(!string.IsNullOrEmpty(input.Keyword), x=>x.Title.Contains(input.Keyword))
                        .OrderByDescending(x => x.Sort);

            // Count runs on the filtered query before paging, so it is the total number of matches
            // and not the page size; with 25 matches, SkipCount 20 and MaxResultCount 10, count is
            // 25 and the page holds 5.
            var count = query.Count();
            var list = query.PageBy(requestDto)
                        .ToList();

            var dtos = ObjectMapper.Map<List<Jobs>, List<JobsPageResponseDto>>(list);
            if (dtos != null && dtos.Any())
            {
                // The module list is loaded only when the page is non-empty; each DTO is then
                // matched against it in memory by Code, taking the first match, and keeps its
                // mapped ModuleTitle when no module matches.
                var modules = await _modulesRepository.GetListAsync().ConfigureAwait(false);
                foreach (var dto in dtos)
                {
                    var module = modules.FirstOrDefault(x => x.Code == dto.ModuleCode);
                    if (module != null)
                    {
                        dto.ModuleTitle = module.Name;
                    }
                }
            }
            var response = new PagedResultDto<JobsPageResponseDto>(count, dtos);
            return response;
        }

        public virtual async Task<JobsDto> SelectAsync(Guid id)
        {
            // A job that exists but is not Normal is reported with the same exception as a missing
            // id.
            var model = await _jobsRepository.FirstOrDefaultAsync(x => x.Id == id && x.Status == JobsStatus.Normal).ConfigureAwait(false);
            if (model == null)
            {
                throw new DataNotExistsErrorException("jobs");
            }

            var dto = ObjectMapper.Map<Jobs, JobsDto>(model);
            return dto;
        }
    }
}
