/*
 * Defines the repository contract and a base Entity with a long Id, and implements the contract
 * over IFreeSql. Entity types are registered in CodeFirst, then InitDatabaseAsync asks IFreeSql to
 * create a table for each one. Inserts stamp IDs from the snowflake generator, and counts pass a
 * compiled predicate down. All work runs synchronously, so each returned Task is already complete.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Garretor.Distributed.ID;
using Garretor.Logging;

namespace Garretor.Repositories
{
    public interface IRepository
    {
        Task<long> GetCountAsync<T>(Expression<Func<T, bool>> predicate);
        Task<int> InsertManyAsync<T>(List<T> entities) where T : Entity;
    }

    public class Entity
    {
        public long Id { get; set; }
    }

    public class CodeFirst : List<Type>
    {
        public void AddEntity<T>()
        {
            Add(typeof(T));
        }
    }

    public class FreeSqlRepository : IRepository
    {
        private readonly IFreeSql freeSql;
        private readonly SnowFlakeIDGenerator idGenerator;
        private readonly Logger<FreeSqlRepository> logger;

        public FreeSqlRepository(IFreeSql freeSql, SnowFlakeIDGenerator idGenerator, Logger<FreeSqlRepository> logger)
        {
            this.freeSql = freeSql;
            this.idGenerator = idGenerator;
            this.logger = logger;
        }

        public CodeFirst CodeFirst { get; } = new CodeFirst();

        public Task InitDatabaseAsync()
        {
            foreach (var type in CodeFirst)
            {
                // Only a true result from CreateTable is logged; types added to CodeFirst after
                // this call are not visited.
                if (freeSql.CreateTable(type))
                {
                    logger.Info($"table {type.Name} created");
                }
            }
            return Task.CompletedTask;
        }

        public Task<long> GetCountAsync<T>(Expression<Func<T, bool>> predicate)
        {
            return Task.FromResult(freeSql.Count(predicate.Compile()));
        }

        public Task<int> InsertManyAsync<T>(List<T> entities) where T : Entity
        {
            // Overwrites every entity's Id, even one already set, on the caller's own objects
            // before they are inserted.
            entities.ForEach(x => x.Id = idGenerator.NextId());
            return Task.FromResult(freeSql.Insert(entities));
        }
    }
}
