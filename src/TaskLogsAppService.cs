/*
 * Task log service for ITaskLogsAppService; its only code keeps the injected logs repository in a
 * field.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask;

public class TaskLogsAppService : ScheduledTaskAppService, ITaskLogsAppService
{
    private readonly ITaskLogsRepository _taskLogsRepository;


    public TaskLogsAppService(ITaskLogsRepository taskLogsRepository)
    {
        _taskLogsRepository = taskLogsRepository;
    }
}
