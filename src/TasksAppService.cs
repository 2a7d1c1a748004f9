/*
 * Task service for ITasksAppService; its only code is a constructor that keeps the injected tasks
 * repository in a field for the class's own use.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Manager;
using QuaviNia.XTime.ScheduledTask.Exceptions;

namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TasksAppService : ScheduledTaskAppService, ITasksAppService
{
    private readonly ITasksRepository _tasksRepository;


    public TasksAppService(ITasksRepository tasksRepository)
    {
        _tasksRepository = tasksRepository;
    }
}
