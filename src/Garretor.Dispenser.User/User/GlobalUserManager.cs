/*
 * Holds what one device's user handling uses: an empty UserConfig, the IFreeSql instance, separate
 * user and user-log repositories, and the device number. All of these are fixed at construction
 * and exposed read-only.
 */
using Garretor.Repositories;

namespace Garretor.User
{
    public interface IUserManager
    {
    }

    public class UserConfig
    {
    }

    public class GlobalUserManager : IUserManager
    {
        /// <summary>
        /// Arguments are stored as given, with no null checks; the two repositories may be the same
        /// object.
        /// </summary>
        public GlobalUserManager(UserConfig userConfig, IFreeSql freeSql, IRepository userRepository, IRepository userLogRepository, string deviceNo)
        {
            UserConfig = userConfig;
            FreeSql = freeSql;
            UserRepository = userRepository;
            UserLogRepository = userLogRepository;
            DeviceNo = deviceNo;
        }

        public UserConfig UserConfig { get; }
        public IFreeSql FreeSql { get; }
        public IRepository UserRepository { get; }
        public IRepository UserLogRepository { get; }
        public string DeviceNo { get; }
    }
}
