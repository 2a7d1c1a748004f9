using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Quartz;

namespace QuaviNia.XTime.ScheduledTask.Tests;

/// <summary>
/// The program as it starts, on a temporary SQLite file.
/// </summary>
public class ScheduledTaskFactory : WebApplicationFactory<Program>
{
    private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"scheduled-task-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={_databasePath}");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        SqliteConnection.ClearAllPools();
        File.Delete(_databasePath);
    }
}

/// <summary>
/// Stands for a user's job: records the JobParams of each run by task id, and fails when they say "fail".
/// </summary>
public class RecordingJob : IJob
{
    public static readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, List<string>> Runs = new();

    public ValueTask Execute(IJobExecutionContext context, CancellationToken cancellationToken)
    {
        var jobParams = context.MergedJobDataMap.GetString("JobParams");
        var runs = Runs.GetOrAdd(Guid.Parse(context.JobDetail.Key.Name), _ => new List<string>());
        lock (runs)
        {
            runs.Add(jobParams);
        }

        if (jobParams == "fail") throw new InvalidOperationException("job failed: " + jobParams);
        return ValueTask.CompletedTask;
    }

    public static string[] RunsOf(Guid taskId)
    {
        var runs = Runs.GetOrAdd(taskId, _ => new List<string>());
        lock (runs)
        {
            return runs.ToArray();
        }
    }
}
