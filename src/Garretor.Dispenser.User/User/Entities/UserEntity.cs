/*
 * A user record type and two log record types. Each inherits the long Id that InsertManyAsync
 * fills from the snowflake generator.
 */
using System;

using Garretor.Repositories;

namespace Garretor.User.Entities.User
{
    public class UserEntity : Entity
    {
        public string Username { get; set; }
        public string Dicname { get; set; }
        public string Password { get; set; }
        public string UserCard { get; set; }
        public string MachineGroup { get; set; }
        public string Remark { get; set; }
        public DateTime PasswordChange { get; set; }
        public DateTime LastLogin { get; set; }
        public DateTime LastLogout { get; set; }
        public int UserLogViewer { get; set; }
    }

    /// <summary>
    /// Has no fields of its own and carries only the inherited Id, as does UserOperationLog.
    /// </summary>
    public class UserModifyLog : Entity
    {
    }

    public class UserOperationLog : Entity
    {
    }
}
