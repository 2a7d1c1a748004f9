/*
 * Task group service for ITaskGroupsAppService; its only code keeps the injected groups repository
 * in a field.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TaskGroupsAppService : ScheduledTaskAppService, ITaskGroupsAppService
{
    private readonly ITaskGroupsRepository _taskGroupsRepository;


    public TaskGroupsAppService(ITaskGroupsRepository taskGroupsRepository)
    {
        _taskGroupsRepository = taskGroupsRepository;
    }
}
