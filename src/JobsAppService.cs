/*
 * Application service that stores only the jobs repository and declares no methods of its own; any
 * behavior comes from the ScheduledTaskAppService base.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.ObjectMapping;
using QuaviNia.XTime.ScheduledTask;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask
{
    public class JobsAppService : ScheduledTaskAppService, IJobsAppService
    {
        private readonly IJobsRepository _jobsRepository;
        public JobsAppService(IJobsRepository jobsRepository)
        {
            _jobsRepository = jobsRepository;
        }
    }
}
