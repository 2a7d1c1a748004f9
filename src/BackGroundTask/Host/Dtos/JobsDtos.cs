/*
 * Host job DTOs: the page request adds an optional Status to the admin filter, and the create
 * fields, shared by update, name the job class by AssemblyName and ClassName.
 */
namespace QuaviNia.XTime.ScheduledTask.BackGroundTask.Host.Dtos;

public class JobsPageRequestDto : Admin.Dtos.JobsPageRequestDto
{
    public JobsStatus? Status { get; set; }
}

public class JobsDto : Admin.Dtos.JobsDto
{
}

public class JobsPageResponseDto : Admin.Dtos.JobsPageResponseDto
{
}

public class JobsCreateResponseDto : Admin.Dtos.JobsDto
{
}

public class JobsCreateRequestDto
{
    public string Title { get; set; }

    public string ModuleCode { get; set; }

    public string Synopsis { get; set; }

    public string Description { get; set; }

    public JobsStatus Status { get; set; }

    /// <summary>
    /// Read at scheduling time as {AssemblyName}.dll in the program's folder.
    /// </summary>
    public string AssemblyName { get; set; }

    public string ClassName { get; set; }

    public int Sort { get; set; }
}

public class JobsUpdateRequestDto : JobsCreateRequestDto
{
}
