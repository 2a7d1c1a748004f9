/*
 * Host job contract with full CRUD over the host DTOs; Program maps it under /api/host/jobs, where
 * a thrown DataNotExistsErrorException becomes a 404.
 */
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Host.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public interface IJobsHostAppService : IApplicationService
{
    Task<PagedResultDto<JobsPageResponseDto>> GetPageAsync(JobsPageRequestDto input);

    Task<JobsCreateResponseDto> InsertAsync(JobsCreateRequestDto input);

    Task<JobsCreateResponseDto> UpdateAsync(Guid id, JobsUpdateRequestDto input);

    Task<JobsDto> SelectAsync(Guid id);

    Task DeleteAsync(Guid id);
}
