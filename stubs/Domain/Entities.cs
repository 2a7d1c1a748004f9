// Stand-in for Volo.Abp.Ddd.Domain, an ABP package that NuGet does not serve here.
namespace Volo.Abp.Domain.Entities;

public abstract class Entity<TKey>
{
    public virtual TKey Id { get; set; }
}
