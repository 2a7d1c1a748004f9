/*
 * Boots the ABP module, which creates the database and reschedules stored tasks. It then serves
 * the application services under /api through one filter that saves the request's DbContext after
 * a call and turns DataNotExistsErrorException into 404. Most groups share one shape: GET page
 * with query-bound filters, GET, PUT and DELETE by id, and POST to the root, with extra POST
 * actions on tasks.
 */
using QuaviNia.XTime.ScheduledTask;
using QuaviNia.XTime.ScheduledTask.BackGroundTask;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using QuaviNia.XTime.ScheduledTask.EntityFrameworkCore;
using QuaviNia.XTime.ScheduledTask.Exceptions;
using Host = QuaviNia.XTime.ScheduledTask.BackGroundTask.Host.Dtos;

var builder = WebApplication.CreateBuilder(args);
// Registers the module's services, DbContext and Quartz; the module's initialization waits for the
// built provider below.
var application = builder.Services.AddApplication<ScheduledTaskModule>();
var app = builder.Build();
// Must run before app.Run, so the schema exists and stored tasks are back in Quartz before the
// first request.
await application.InitializeAsync(app.Services);

// The unit of work: the request's DbContext is saved once the service call has returned, before the
// response is written; a call that throws saves nothing.
var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
{
    try
    {
        var result = await next(context);
        await context.HttpContext.RequestServices.GetRequiredService<ScheduledTaskDbContext>().SaveChangesAsync();
        return result;
    }
    catch (DataNotExistsErrorException e)
    {
        // Only this exception type is handled here: the response is 404 with its message as body,
        // e.g. "Task does not exist" for name "Task"; other exceptions propagate.
        return Results.NotFound(e.Message);
    }
});

var adminJobs = api.MapGroup("/admin/jobs");
// [AsParameters] binds the page DTO's properties from the query string.
adminJobs.MapGet("/page", ([AsParameters] JobsPageRequestDto input, IJobsAdminAppService service) => service.GetPageAsync(input));
adminJobs.MapGet("/{id}", (Guid id, IJobsAdminAppService service) => service.SelectAsync(id));

var hostJobs = api.MapGroup("/host/jobs");
hostJobs.MapGet("/page", ([AsParameters] Host.JobsPageRequestDto input, IJobsHostAppService service) => service.GetPageAsync(input));
hostJobs.MapGet("/{id}", (Guid id, IJobsHostAppService service) => service.SelectAsync(id));
// POST and PUT bind the DTO from the JSON body and the id from the route.
hostJobs.MapPost("/", (Host.JobsCreateRequestDto input, IJobsHostAppService service) => service.InsertAsync(input));
hostJobs.MapPut("/{id}", (Guid id, Host.JobsUpdateRequestDto input, IJobsHostAppService service) => service.UpdateAsync(id, input));
hostJobs.MapDelete("/{id}", (Guid id, IJobsHostAppService service) => service.DeleteAsync(id));

var taskGroups = api.MapGroup("/admin/task-groups");
taskGroups.MapGet("/page", ([AsParameters] TaskGroupsPageRequestDto input, ITaskGroupsAdminAppService service) => service.GetPageAsync(input));
taskGroups.MapGet("/{id}", (Guid id, ITaskGroupsAdminAppService service) => service.SelectAsync(id));
taskGroups.MapPost("/", (TaskGroupsCreateRequestDto input, ITaskGroupsAdminAppService service) => service.InsertAsync(input));
taskGroups.MapPut("/{id}", (Guid id, TaskGroupsUpdateRequestDto input, ITaskGroupsAdminAppService service) => service.UpdateAsync(id, input));
taskGroups.MapDelete("/{id}", (Guid id, ITaskGroupsAdminAppService service) => service.DeleteAsync(id));

var tasks = api.MapGroup("/admin/tasks");
tasks.MapGet("/page", ([AsParameters] TasksPageRequestDto input, ITasksAdminAppService service) => service.GetTaskPageAsync(input));
tasks.MapGet("/{id}", (Guid id, ITasksAdminAppService service) => service.GetTaskAsync(id));
tasks.MapPost("/", (TasksCreateRequestDto input, ITasksAdminAppService service) => service.InsertTaskAsync(input));
tasks.MapPut("/{id}", (Guid id, TasksUpdateRequestDto input, ITasksAdminAppService service) => service.UpdateTaskAsync(id, input));
tasks.MapDelete("/{id}", (Guid id, ITasksAdminAppService service) => service.DeleteTaskAsync(id));
tasks.MapPost("/{id}/execute", (Guid id, ITasksAdminAppService service) => service.ExecuteJobAsync(id));
tasks.MapPost("/{id}/pause", (Guid id, ITasksAdminAppService service) => service.PauseTaskAsync(id));
tasks.MapPost("/{id}/resume", (Guid id, ITasksAdminAppService service) => service.ResumeTaskAsync(id));

// Task logs have only this paged GET.
api.MapGet("/admin/task-logs/page", ([AsParameters] TaskLogsPageRequestDto input, ITaskLogsAdminAppService service) => service.GetTaskLogsPageAsync(input));

app.Run();
