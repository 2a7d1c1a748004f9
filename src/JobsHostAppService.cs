/*
 * Host-side management of jobs in any status, using the jobs repository for storage and
 * ObjectMapper for DTOs. GetPageAsync pages jobs with optional status, module code and title
 * keyword filters, orders them by Sort descending, and fills module titles from the module list.
 * InsertAsync and UpdateAsync pass the request fields to JobsManager to build or change the entity
 * before the repository saves it. SelectAsync and UpdateAsync throw DataNotExistsErrorException
 * for an unknown id, while DeleteAsync passes the id straight to the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using QuaviNia.XTime.Module.Module;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Host.Dtos;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;
using QuaviNia.XTime.ScheduledTask.Exceptions;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask
{
    public class JobsHostAppService : ScheduledTaskAppService, IJobsHostAppService
    {
        private readonly IJobsRepository _jobsRepository;
        /// <summary>
        /// Used only by InsertAsync and UpdateAsync; reads and deletes go to the repository
        /// directly.
        /// </summary>
        private readonly JobsManager _jobsManager;
        private readonly IModulesRepository _modulesRepository;

        public JobsHostAppService(IJobsRepository jobsRepository, JobsManager jobsManager, IModulesRepository modulesRepository)
        {
            _jobsRepository = jobsRepository;
            _jobsManager = jobsManager;
            _modulesRepository = modulesRepository;
        }
        public virtual async Task<PagedResultDto<JobsPageResponseDto>> GetPageAsync(JobsPageRequestDto input)
        {
            var requestDto = new PagedAndSortedResultRequestDto();
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            
            var query = from q in await _jobsRepository.GetQueryableAsync()
                    .ConfigureAwait(false)
                        select q;
            
            // WhereIf adds each predicate only when its condition holds, so a null Status lists
            // jobs of every status, unlike the admin listing, which is fixed to Normal.
            query = query.WhereIf(input.Status.HasValue, x=>x.Status == input.Status)
                        .WhereIf(!string.IsNullOrEmpty(input.ModuleCode), x=>x.ModuleCode == input.ModuleCode)
                        .WhereIf(!string.IsNullOrEmpty(input.Keyword), x=>x.Title.Contains(input.Keyword))
                        .OrderByDescending(x => x.Sort);

            // The total is counted over the filtered query before PageBy applies SkipCount and
            // MaxResultCount, so it covers every match and not just the returned page.
            var count = query.Count();
            var list = query.PageBy(requestDto)
                        .ToList();

            var dtos = ObjectMapper.Map<List<Jobs>, List<JobsPageResponseDto>>(list);
            if (dtos != null && dtos.Any())
            {
                // Modules are fetched only for a non-empty page and matched by Code in memory; the
                // first match supplies ModuleTitle, and unmatched DTOs keep their mapped value.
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

        public virtual async Task<JobsCreateResponseDto> InsertAsync(JobsCreateRequestDto input)
        {
            // The manager only builds the entity here; it is persisted by the repository insert on
            // the next line, and the response is mapped from the instance that insert returns.
            var model = await _jobsManager.CreateAsync(input.Title, input.ModuleCode, input.Synopsis, input.Description, input.Status, input.AssemblyName, input.ClassName, input.Sort).ConfigureAwait(false);
            model = await _jobsRepository.InsertAsync(model).ConfigureAwait(false);
            
            var response = ObjectMapper.Map<Jobs, JobsCreateResponseDto>(model);
            return response;
        }

        public virtual async Task<JobsCreateResponseDto> UpdateAsync(Guid id, JobsUpdateRequestDto input)
        {
            // Unlike SelectAsync in the admin service, this lookup has no status condition, so
            // jobs in any status can be updated.
            var jobs = await _jobsRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (jobs == null)
            {
                // nameof(jobs) yields the string "jobs", the same name the admin service passes as
                // a literal.
                throw new DataNotExistsErrorException(nameof(jobs));
            }

            // The entity must be loaded and changed by the manager before the repository update;
            // the manager also receives Status, so an update can move a job in or out of Normal.
            jobs = await _jobsManager.UpdateAsync(jobs, input.Title, input.ModuleCode, input.Synopsis, input.Description, input.Status, input.AssemblyName, input.ClassName, input.Sort).ConfigureAwait(false);
            jobs = await _jobsRepository.UpdateAsync(jobs).ConfigureAwait(false);
            // The update result is mapped to the same response type as InsertAsync.
            var response = ObjectMapper.Map<Jobs, JobsCreateResponseDto>(jobs);
            return response;
        }

        public virtual async Task<JobsDto> SelectAsync(Guid id)
        {
            var jobs = await _jobsRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (jobs == null)
            {
                throw new DataNotExistsErrorException(nameof(jobs));
            }

            var dto = ObjectMapper.Map<Jobs, JobsDto>(jobs);
            return dto;
        }

        public virtual async Task DeleteAsync(Guid id)
        {
            // No existence check is made before deleting, unlike in UpdateAsync and SelectAsync.
            await _jobsRepository.DeleteAsync(id).ConfigureAwait(false);
        }

    }
}
