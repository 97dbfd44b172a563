/*
 * Wires user accounts into the application builder. AddAccount reads the UserConfig section and
 * opens one SQLite file for users and a separate one for logs, both in a Datas folder under the
 * working directory. Each file is wrapped in a FreeSqlRepository, and two accounts are seeded when
 * the user table is empty. Everything is then handed to a new GlobalUserManager, which is returned
 * through the ref parameter. The helpers block on their async database calls, except for the seed
 * insert, which is not awaited.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Garretor.User;
using Garretor.User.Entities.User;
using Garretor.User.Extensions;
using Garretor.App;
using Garretor.Distributed.ID;
using Garretor.Logging;
using Garretor.Repositories;

using Microsoft.Extensions.Configuration;

namespace Garretor.App
{
    public static class AppDispBuilderExtensions
    {
        /// <summary>
        /// Order matters: the user repository must have its tables created before
        /// AddRepositoryInitDatas counts rows. The IFreeSql built for the user file is shared by
        /// the repository and GlobalUserManager.
        /// </summary>
        public static IAppBuilder AddAccount(this IAppBuilder appBuilder, ref IUserManager userManager, string deviceNo, Action<IUserBuilder> options = null)
        {
            var configuration = appBuilder.GetConfiguration();
            var userConfig = GetUserConfig(appBuilder, configuration);
            var userFreeSql = GetAccountFreeSql(appBuilder);
            var userRepository = GetUserRepository(appBuilder, userFreeSql);
            var userLogRepository = GetUserLogRepository(appBuilder);
            AddRepositoryInitDatas(appBuilder, userRepository);
            userManager = new GlobalUserManager(userConfig, userFreeSql, userRepository, userLogRepository, deviceNo);
            IUserBuilder userBuilder = new DefaultUserBuilder();
            // Null options are allowed; the builder created here is handed to the callback once.
            options?.Invoke(userBuilder);
            return appBuilder;
        }

        public static UserConfig GetUserConfig(this IAppBuilder appBuilder, IConfiguration configuration)
        {
            var userConfig = new UserConfig();
            // Binds the UserConfig section onto the new instance; a missing section leaves every
            // property at its default.
            configuration.Bind("UserConfig", userConfig);
            return userConfig;
        }

        public static IFreeSql GetAccountFreeSql(this IAppBuilder appBuilder)
        {
            // Resolved from the current working directory, so the file's location depends on where
            // the process is started.
            var userFilePath = Path.Combine(Directory.GetCurrentDirectory(), "Datas", "JTUser.db");
            if (!Directory.Exists(Path.GetDirectoryName(userFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(userFilePath));
            }
            var userFreeSql = new FreeSql.FreeSqlBuilder().UseConnectionString(FreeSql.DataType.Sqlite, $@"Data Source={userFilePath};", null)
                .Build();
            return userFreeSql;
        }

        public static IRepository GetUserRepository(this IAppBuilder appBuilder, IFreeSql freeSql)
        {
            // Uses the same generator arguments as the log repository.
            var idGenerator = new SnowFlakeIDGenerator(0, 0, 1, 2, 41, 1612227600000L);
            var logger = LoggerFactory.Instance.CreateLogger<FreeSqlRepository>();
            var userRepository = new FreeSqlRepository(freeSql, idGenerator, logger);
            userRepository.CodeFirst.AddEntity<UserEntity>();
            // The entity must be registered before this call so its table is created; Wait blocks
            // the caller, and a failure surfaces as an AggregateException.
            userRepository.InitDatabaseAsync().Wait();
            return userRepository;
        }

        public static IRepository GetUserLogRepository(this IAppBuilder appBuilder)
        {
            // Logs live in their own SQLite file beside the user database, with their own IFreeSql
            // instance.
            var logFilePath = Path.Combine(Directory.GetCurrentDirectory(), "Datas", "JTUserLog.db");
            if (!Directory.Exists(Path.GetDirectoryName(logFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
            }
            var logFreeSql = new FreeSql.FreeSqlBuilder().UseConnectionString(FreeSql.DataType.Sqlite, $@"Data Source={logFilePath};", null)
                .Build();
            var idGenerator = new SnowFlakeIDGenerator(0, 0, 1, 2, 41, 1612227600000L);
            var logger = LoggerFactory.Instance.CreateLogger<FreeSqlRepository>();
            var logRepository = new FreeSqlRepository(logFreeSql, idGenerator, logger);
            logRepository.CodeFirst.AddEntity<UserModifyLog>();
            logRepository.CodeFirst.AddEntity<UserOperationLog>();
            // Both log entity types are registered before the tables are created.
            logRepository.InitDatabaseAsync().Wait();
            return logRepository;
        }

        public static void AddRepositoryInitDatas(this IAppBuilder appBuilder, IRepository repository)
        {
            // Seeds only when the user table has no rows, so a restart with existing users adds
            // nothing; Result blocks until the count returns.
            if (repository.GetCountAsync<UserEntity>(x => true).Result <= 0)
            {
                var nowDate = DateTime.Now;
                // Each password joins a prefix, the plain text and a suffix with #, then passes it
                // to DesEncrypt with the creation time formatted as a 14-digit yyyyMMddHHmmss
                // string; the same nowDate is stored in PasswordChange.
                var initSuperData = EncryptExtension.DesEncrypt("6#" + "<SUPERUSER_PASSWORD>" + "#1", nowDate.ToString("yyyyMMddHHmmss"));
                var initNormalData = EncryptExtension.DesEncrypt("2#" + "123456" + "#0", nowDate.ToString("yyyyMMddHHmmss"));
                // The insert task is discarded, so this method returns without waiting for the two
                // rows to be written.
                _ = repository.InsertManyAsync(new List<UserEntity>() {
                    new UserEntity()
                    {
                        Username="superman",
                        Dicname="超级用户",
                        PasswordChange = nowDate,
                        UserLogViewer = 1,
                        LastLogin  = DateTime.MinValue,
                        LastLogout = DateTime.MinValue,
                        MachineGroup = "",
                        Remark="超级用户，只能用于账号添加，机台权限为来宾",
                        UserCard="",
                        Password=initSuperData
                    },
                    new UserEntity()
                    {
                        Username="moren",
                        Dicname="默认",
                        PasswordChange = nowDate,
                        UserLogViewer = 0,
                        LastLogin  = DateTime.MinValue,
                        LastLogout = DateTime.MinValue,
                        MachineGroup = "",
                        Remark="默认用户，只能用于初始状态，机台权限默认为调机员,可根据需求修改",
                        UserCard="garretor",
                        Password=initNormalData
                    },
                });
            }
        }
    }

    /// <summary>
    /// Instances are passed to the options callback in AddAccount.
    /// </summary>
    public interface IUserBuilder
    {
        void InitDefault();
    }

    public class DefaultUserBuilder : IUserBuilder
    {
        /// <summary>
        /// The body is empty, so calling it changes nothing.
        /// </summary>
        public void InitDefault()
        {
        }
    }
}
