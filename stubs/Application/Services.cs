// Stand-in for Volo.Abp.Ddd.Application, an ABP package that NuGet does not serve here.
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.Application.Services;

public interface IApplicationService
{
}

public abstract class ApplicationService : IApplicationService, ITransientDependency
{
    protected IObjectMapper ObjectMapper { get; } = new MapsterObjectMapper();
}
