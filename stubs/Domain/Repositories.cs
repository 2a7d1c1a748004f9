// Stand-in for Volo.Abp.Ddd.Domain and Volo.Abp.EntityFrameworkCore, ABP packages that NuGet does not serve here.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();

        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);

        Task<List<TEntity>> GetListAsync();

        Task<TEntity> InsertAsync(TEntity entity);

        Task<TEntity> UpdateAsync(TEntity entity);

        Task DeleteAsync(TKey id);

        Task DeleteAsync(TEntity entity);
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    /// <summary>
    /// Changes are only tracked here; the unit of work saves the DbContext.
    /// </summary>
    public abstract class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>, ITransientDependency
        where TDbContext : DbContext
        where TEntity : Entity<TKey>
    {
        protected DbSet<TEntity> DbSet { get; }

        protected EfCoreRepository(TDbContext dbContext)
        {
            DbSet = dbContext.Set<TEntity>();
        }

        public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(DbSet);

        public Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate) => DbSet.FirstOrDefaultAsync(predicate);

        public Task<List<TEntity>> GetListAsync() => DbSet.ToListAsync();

        /// <summary>
        /// No autoSave flag here, unlike ABP, whose insert and update can save at once; this stub
        /// only tracks the change.
        /// </summary>
        public Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(DbSet.Add(entity).Entity);

        public Task<TEntity> UpdateAsync(TEntity entity) => Task.FromResult(DbSet.Update(entity).Entity);

        public async Task DeleteAsync(TKey id)
        {
            var entity = await DbSet.FindAsync(id).ConfigureAwait(false);
            if (entity != null)
            {
                DbSet.Remove(entity);
            }
        }

        public Task DeleteAsync(TEntity entity)
        {
            DbSet.Remove(entity);
            return Task.CompletedTask;
        }
    }
}
