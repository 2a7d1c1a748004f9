using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Module.Module;

/// <summary>
/// A module of the larger program, which owns and writes these rows; this module only reads them.
/// </summary>
public class Modules : Entity<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }
}

public interface IModulesRepository : IRepository<Modules, Guid>
{
}
