namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Admin.Dtos;

public class JobsPageRequestDto : PageRequestDto
{
    public string ModuleCode { get; set; }

    public string Keyword { get; set; }
}

public class JobsDto
{
    public Guid Id { get; set; }

    public string Title { get; set; }

    public string ModuleCode { get; set; }

    public string Synopsis { get; set; }

    public string Description { get; set; }

    public JobsStatus Status { get; set; }

    public string AssemblyName { get; set; }

    public string ClassName { get; set; }

    public int Sort { get; set; }
}

public class JobsPageResponseDto : JobsDto
{
    public string ModuleTitle { get; set; }
}
