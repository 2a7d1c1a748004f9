/*
 * Drives the scheduled-task HTTP API end to end through a client from a shared
 * ScheduledTaskFactory, covering admin and host job lists, task groups, tasks, scheduling
 * behaviour and the task-log page. Each test makes its own jobs, groups and tasks through the API,
 * or writes rows straight to ScheduledTaskDbContext with SeedAsync. It then asserts on the JSON
 * and status codes that come back. Scheduling tests poll RecordingJob.RunsOf(task.Id) and treat
 * its length as the number of runs so far. Random names from NewName keep the rows of one test out
 * of the filtered pages of another.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.Module.Module;
using QuaviNia.XTime.ScheduledTask.BackGroundTask;
using QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;
using QuaviNia.XTime.ScheduledTask.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Xunit;
using Host = QuaviNia.XTime.ScheduledTask.BackGroundTask.Host.Dtos;

namespace QuaviNia.XTime.ScheduledTask.Tests;

public class ScheduledTaskTests : IClassFixture<ScheduledTaskFactory>
{
    private readonly ScheduledTaskFactory _factory;
    private readonly HttpClient _client;

    /// <summary>
    /// xUnit passes the same class-fixture factory to every test in this class, so all tests share
    /// one host and database, while each test instance gets its own client.
    /// </summary>
    public ScheduledTaskTests(ScheduledTaskFactory factory)
    {
        _factory = factory;
        _client = factory.CreateClient();
    }

    [Fact]
    public async Task Admin_lists_and_views_only_normal_jobs_with_their_module_title()
    {
        var module = NewName();
        // The module row is written directly so that the admin page can report its Name,
        // "Content", as the job's ModuleTitle.
        await SeedAsync(new Modules { Id = Guid.NewGuid(), Code = module, Name = "Content" });
        var normal = await CreateJobAsync(module, JobsStatus.Normal);
        var disabled = await CreateJobAsync(module, JobsStatus.Disabled);

        // Both jobs share the module code, so a single item proves the admin list drops the
        // Disabled job.
        var page = await GetAsync<PagedResultDto<JobsPageResponseDto>>($"/api/admin/jobs/page?pageIndex=1&pageSize=10&moduleCode={module}");

        var item = Assert.Single(page.Items);
        // Comparing tuples checks the id and the joined module title in one assertion.
        Assert.Equal((normal.Id, "Content"), (item.Id, item.ModuleTitle));
        Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync($"/api/admin/jobs/{normal.Id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/admin/jobs/{disabled.Id}")).StatusCode);
    }

    [Fact]
    public async Task Host_manages_jobs_in_any_status_and_filters_by_status_only_when_given()
    {
        var module = NewName();
        var job = await CreateJobAsync(module, JobsStatus.Disabled);
        await CreateJobAsync(module, JobsStatus.Normal);
        var pageUrl = $"/api/host/jobs/page?pageIndex=1&pageSize=10&moduleCode={module}";

        // Without a status parameter both the Disabled and the Normal job are counted, unlike the
        // admin list.
        Assert.Equal(2, (await GetAsync<PagedResultDto<Host.JobsPageResponseDto>>(pageUrl)).TotalCount);
        var disabled = await GetAsync<PagedResultDto<Host.JobsPageResponseDto>>(pageUrl + "&status=Disabled");
        Assert.Equal(job.Id, Assert.Single(disabled.Items).Id);

        (await _client.PutAsJsonAsync($"/api/host/jobs/{job.Id}", new Host.JobsUpdateRequestDto { Title = "Renamed", ModuleCode = module }))
            .EnsureSuccessStatusCode();
        Assert.Equal("Renamed", (await GetAsync<Host.JobsDto>($"/api/host/jobs/{job.Id}")).Title);
        (await _client.DeleteAsync($"/api/host/jobs/{job.Id}")).EnsureSuccessStatusCode();
        var missing = await _client.GetAsync($"/api/host/jobs/{job.Id}");
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        // The not-found body is read as a JSON string, so the API must serialise the message
        // itself rather than an error object.
        Assert.Equal("jobs does not exist", await missing.Content.ReadFromJsonAsync<string>());
    }

    [Fact]
    public async Task Task_groups_are_created_searched_edited_viewed_and_deleted()
    {
        var title = NewName();
        var group = await CreateGroupAsync(title);

        // The random title is used as the keyword, so exactly one group can match.
        Assert.Equal(group.Id, Assert.Single((await GetAsync<PagedResultDto<TaskGroupsPageResponseDto>>(
            $"/api/admin/task-groups/page?pageIndex=1&pageSize=10&keyword={title}")).Items).Id);
        (await _client.PutAsJsonAsync($"/api/admin/task-groups/{group.Id}", new TaskGroupsUpdateRequestDto { Title = title + " edited", Code = "edited" }))
            .EnsureSuccessStatusCode();
        Assert.Equal("edited", (await GetAsync<TaskGroupsDto>($"/api/admin/task-groups/{group.Id}")).Code);
        (await _client.DeleteAsync($"/api/admin/task-groups/{group.Id}")).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/admin/task-groups/{group.Id}")).StatusCode);
    }

    [Fact]
    public async Task Tasks_are_listed_newest_first_with_their_group_viewed_and_deleted()
    {
        var group = await CreateGroupAsync(NewName());
        var job = await CreateJobAsync(NewName(), JobsStatus.Normal);
        var synopsis = NewName();
        // Both tasks share one random synopsis so the page holds just these two; older is created
        // first.
        var older = await CreateTaskAsync(job.Id, group.Id, synopsis: synopsis);
        var newer = await CreateTaskAsync(job.Id, group.Id, synopsis: synopsis);

        var page = await GetAsync<PagedResultDto<TasksPageResponseDto>>($"/api/admin/tasks/page?pageIndex=1&pageSize=10&synopsis={synopsis}");

        // Creation order is reversed in the result, which is what newest first means here.
        Assert.Equal(new[] { newer.Id, older.Id }, page.Items.Select(x => x.Id));
        Assert.Equal(group.Title, page.Items[0].Group.Title);
        Assert.Equal(older.JobId, (await GetAsync<TasksDto>($"/api/admin/tasks/{older.Id}")).JobId);
        (await _client.DeleteAsync($"/api/admin/tasks/{older.Id}")).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/admin/tasks/{older.Id}")).StatusCode);
    }

    [Fact]
    public async Task A_task_naming_an_unknown_class_is_not_stored()
    {
        // The job is registered with a class name other than the default, so the task creation
        // below is expected to fail.
        var job = await CreateJobAsync(NewName(), JobsStatus.Normal, className: "QuaviNia.XTime.ScheduledTask.Tests.NoSuchJob");
        var title = NewName();

        // The group id is a fresh Guid, which other tests show is accepted on its own, so the
        // failure comes from the job's class.
        var response = await _client.PostAsJsonAsync("/api/admin/tasks", NewTask(job.Id, Guid.NewGuid(), title: title));

        Assert.False(response.IsSuccessStatusCode);
        // A zero count for the unique title shows that the failed create left no row behind.
        Assert.Equal(0, (await GetAsync<PagedResultDto<TasksPageResponseDto>>($"/api/admin/tasks/page?pageIndex=1&pageSize=10&title={title}")).TotalCount);
    }

    [Fact]
    public async Task An_edit_reaches_the_scheduler_a_failed_edit_keeps_it_running_and_a_task_moved_to_another_group_stops_once_deleted()
    {
        var job = await CreateJobAsync(NewName(), JobsStatus.Normal);
        var task = await CreateTaskAsync(job.Id, Guid.NewGuid(), jobParams: "before");
        // The first run carrying "before" proves that the scheduler picked the task up.
        await WaitForAsync(() => RecordingJob.RunsOf(task.Id).Contains("before"));

        // The edit also puts the task into another random group; seeing "after" in the runs shows
        // the scheduler got the new params.
        var edit = NewTask(job.Id, Guid.NewGuid(), jobParams: "after");
        (await _client.PutAsJsonAsync($"/api/admin/tasks/{task.Id}", edit)).EnsureSuccessStatusCode();
        await WaitForAsync(() => RecordingJob.RunsOf(task.Id).Contains("after"));

        var badEdit = NewTask(job.Id, Guid.NewGuid(), jobParams: "bad cron");
        badEdit.TriggerType = TriggerType.Cron;
        badEdit.Cron = "not a cron";
        Assert.False((await _client.PutAsJsonAsync($"/api/admin/tasks/{task.Id}", badEdit)).IsSuccessStatusCode);
        // The run count is taken after the rejected cron edit; more than one further run shows the
        // old schedule still fires.
        var runsAfterBadEdit = RecordingJob.RunsOf(task.Id).Length;
        await WaitForAsync(() => RecordingJob.RunsOf(task.Id).Length > runsAfterBadEdit + 1);

        (await _client.DeleteAsync($"/api/admin/tasks/{task.Id}")).EnsureSuccessStatusCode();
        // The short wait lets any run already started finish before the count is sampled; 2.5 s
        // then covers more than two 1-second intervals with no new run.
        await Task.Delay(500);
        var runs = RecordingJob.RunsOf(task.Id).Length;
        await Task.Delay(2500);
        Assert.Equal(runs, RecordingJob.RunsOf(task.Id).Length);
    }

    [Fact]
    public async Task Pause_stops_runs_execute_runs_once_and_resume_brings_them_back()
    {
        var job = await CreateJobAsync(NewName(), JobsStatus.Normal);
        var task = await CreateTaskAsync(job.Id, Guid.NewGuid());
        await WaitForAsync(() => RecordingJob.RunsOf(task.Id).Length > 0);

        (await _client.PostAsync($"/api/admin/tasks/{task.Id}/pause", null)).EnsureSuccessStatusCode();
        // The same pause-then-sample pattern as after a delete, so runs counted later can only
        // come from execute or resume.
        await Task.Delay(500);
        var runs = RecordingJob.RunsOf(task.Id).Length;
        await Task.Delay(2500);
        Assert.Equal(runs, RecordingJob.RunsOf(task.Id).Length);

        (await _client.PostAsync($"/api/admin/tasks/{task.Id}/execute", null)).EnsureSuccessStatusCode();
        // Execute on a paused task must add exactly one run, taking the count from runs to runs +
        // 1.
        await WaitForAsync(() => RecordingJob.RunsOf(task.Id).Length == runs + 1);
        (await _client.PostAsync($"/api/admin/tasks/{task.Id}/resume", null)).EnsureSuccessStatusCode();
        // Greater than runs + 2 needs at least two scheduled runs after resume, beyond the single
        // manual one.
        await WaitForAsync(() => RecordingJob.RunsOf(task.Id).Length > runs + 2);
    }

    [Fact]
    public async Task A_cron_task_runs_its_job_with_its_params_and_logs_the_failure()
    {
        var job = await CreateJobAsync(NewName(), JobsStatus.Normal);
        var request = NewTask(job.Id, Guid.NewGuid(), jobParams: "fail");
        request.TriggerType = TriggerType.Cron;
        // A cron trigger replaces the simple one here, so the cron path is what writes the log.
        request.Cron = "0/1 * * * * ?";
        var task = await (await _client.PostAsJsonAsync("/api/admin/tasks", request)).Content.ReadFromJsonAsync<TasksCreateResponseDto>();
        var logsUrl = $"/api/admin/task-logs/page?pageIndex=1&pageSize=10&taskId={task.Id}";

        // WaitForAsync takes a synchronous condition, so .Result blocks on each page request
        // inside the poll.
        await WaitForAsync(() => GetAsync<PagedResultDto<TaskLogsPageResponseDto>>(logsUrl).Result.TotalCount > 0);

        Assert.Contains("fail", RecordingJob.RunsOf(task.Id));
        // The logged message pairs a fixed prefix with the job params, which ties the log row to
        // this run.
        Assert.Equal("job failed: fail", (await GetAsync<PagedResultDto<TaskLogsPageResponseDto>>(logsUrl)).Items[0].Message);
        (await _client.DeleteAsync($"/api/admin/tasks/{task.Id}")).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task The_log_page_is_newest_first_from_start_inclusive_to_end_exclusive_counted_before_paging()
    {
        var taskId = Guid.NewGuid();
        var day = new DateTime(2026, 1, 1);
        // Four rows: one at midnight of the start day (start inclusive), one twelve hours later,
        // one at midnight of the end day (end exclusive, dropped) and one for another task. Only
        // two match.
        await SeedAsync(
            new TaskLogs { Id = Guid.NewGuid(), TasksId = taskId, ExecuteTime = day },
            new TaskLogs { Id = Guid.NewGuid(), TasksId = taskId, ExecuteTime = day.AddHours(12), Message = "newest in range" },
            new TaskLogs { Id = Guid.NewGuid(), TasksId = taskId, ExecuteTime = day.AddDays(1) },
            new TaskLogs { Id = Guid.NewGuid(), TasksId = Guid.NewGuid(), ExecuteTime = day.AddHours(1) });

        var page = await GetAsync<PagedResultDto<TaskLogsPageResponseDto>>(
            $"/api/admin/task-logs/page?pageIndex=1&pageSize=1&taskId={taskId}&startDate=2026-01-01&endDate=2026-01-02");

        // The total of 2 is counted before paging, even though the page size of 1 returns one
        // item: the twelve-hour row, the newest in range.
        Assert.Equal(2, page.TotalCount);
        Assert.Equal("newest in range", Assert.Single(page.Items).Message);
    }

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, which fits safely into query strings.
    /// </summary>
    private static string NewName() => Guid.NewGuid().ToString("N");

    private async Task<T> GetAsync<T>(string url) => await _client.GetFromJsonAsync<T>(url);

    /// <summary>
    /// Fails the test on any non-success status before the body is read as T.
    /// </summary>
    private async Task<T> PostAsync<T>(string url, object body)
    {
        var response = await _client.PostAsJsonAsync(url, body);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<T>();
    }

    /// <summary>
    /// By default each job points at RecordingJob in the test assembly, so its runs can be
    /// observed.
    /// </summary>
    private Task<Host.JobsCreateResponseDto> CreateJobAsync(string module, JobsStatus status,
        string className = "QuaviNia.XTime.ScheduledTask.Tests.RecordingJob")
    {
        return PostAsync<Host.JobsCreateResponseDto>("/api/host/jobs", new Host.JobsCreateRequestDto
        {
            Title = module, ModuleCode = module, Status = status,
            AssemblyName = "QuaviNia.XTime.ScheduledTask.Tests", ClassName = className
        });
    }

    private Task<TaskGroupsCreateResponseDto> CreateGroupAsync(string title)
    {
        return PostAsync<TaskGroupsCreateResponseDto>("/api/admin/task-groups", new TaskGroupsCreateRequestDto { Title = title, Code = "code" });
    }

    /// <summary>
    /// Every task from this helper uses a 1-second simple trigger. The tests rely on such a task
    /// firing again and again until it is paused or deleted.
    /// </summary>
    private static TasksCreateRequestDto NewTask(Guid jobId, Guid groupId, string title = "task", string synopsis = null, string jobParams = "run")
    {
        return new TasksCreateRequestDto
        {
            Title = title, Synopsis = synopsis, JobId = jobId, GroupId = groupId, JobParams = jobParams,
            TriggerType = TriggerType.Simple, IntervalSecond = 1, RepeatCount = -1
        };
    }

    private Task<TasksCreateResponseDto> CreateTaskAsync(Guid jobId, Guid groupId, string synopsis = null, string jobParams = "run")
    {
        return PostAsync<TasksCreateResponseDto>("/api/admin/tasks", NewTask(jobId, groupId, synopsis: synopsis, jobParams: jobParams));
    }

    /// <summary>
    /// A scope is opened because the DbContext is resolved per scope. Rows written here skip the
    /// API and its checks.
    /// </summary>
    private async Task SeedAsync(params object[] entities)
    {
        using var scope = _factory.Services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<ScheduledTaskDbContext>();
        dbContext.AddRange(entities);
        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms, about 10 seconds. The last check is repeated inside an
    /// assertion, so a timeout fails the test instead of passing quietly.
    /// </summary>
    private static async Task WaitForAsync(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
        {
            await Task.Delay(100);
        }

        Assert.True(condition());
    }
}
