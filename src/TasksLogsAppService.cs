/*
 * Keeps the injected task log repository but defines no methods that use it.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask
{
    public class TasksLogsAppService : ScheduledTaskAppService, ITasksLogsAppService
    {
        private readonly ITasksLogsRepository _tasksLogsRepository;

        public TasksLogsAppService(ITasksLogsRepository tasksLogsRepository)
        {
            _tasksLogsRepository = tasksLogsRepository;
        }
    }
}
