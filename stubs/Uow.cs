// Stand-in for Volo.Abp.Uow, an ABP package that NuGet does not serve here. The host saves the request's
// DbContext once the marked service call returns.
namespace Volo.Abp.Uow;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
public class UnitOfWorkAttribute : Attribute
{
}
