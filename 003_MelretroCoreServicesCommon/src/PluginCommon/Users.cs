using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// A user or group account known to the core services, with the roles it holds per product.
    /// UserType: "U" user, "A"/"M" administrator, Constants.GroupUserType a group, and the network monitoring types.
    /// </summary>
    [DataContract]
    public class User
    {
        public User()
        {
        }

        public User(string account, string userType, bool isEnabled)
        {
            Account = account;
            UserType = userType;
            IsEnabled = isEnabled;
        }

        [DataMember] public int Id { get; set; }
        [DataMember] public string Account { get; set; }
        [DataMember] public string UserType { get; set; }
        [DataMember] public bool IsEnabled { get; set; }
        [DataMember] public string SID { get; set; }
        [DataMember] public List<UserPermission> Permissions { get; set; } = new List<UserPermission>();

        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Permissions = new List<UserPermission>();
        }
    }

    [CollectionDataContract]
    public class Users : List<User>
    {
    }

    /// <summary>
    /// One role a user holds on one product.
    /// </summary>
    [DataContract]
    public class UserPermission
    {
        [DataMember] public int PermissionID { get; set; }
        [DataMember] public int ProductID { get; set; }
        [DataMember] public int RoleID { get; set; }
        [DataMember] public string RoleName { get; set; }
    }

    /// <summary>
    /// A user to add (POST /Users).
    /// </summary>
    [DataContract]
    public class CreateUser
    {
        [DataMember] public string Account { get; set; }
        [DataMember] public string UserType { get; set; }
        [DataMember] public bool IsEnabled { get; set; } = true;
        [DataMember] public string SID { get; set; }

        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            IsEnabled = true;
        }
    }

    /// <summary>
    /// A user's new account name, enabled flag and full list of roles (POST /Users/{id}/Permissions).
    /// </summary>
    [DataContract]
    public class EditUser
    {
        [DataMember] public string Account { get; set; }
        [DataMember] public bool IsEnabled { get; set; }
        [DataMember] public List<EditPermission> Roles { get; set; } = new List<EditPermission>();
    }

    [DataContract]
    public class EditPermission
    {
        [DataMember] public int RoleID { get; set; }
        [DataMember] public int ProductID { get; set; }
    }

    /// <summary>
    /// A role defined by a product.
    /// </summary>
    [DataContract]
    public class Role
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public int ProductId { get; set; }
    }

    [CollectionDataContract]
    public class Roles : List<Role>
    {
    }

    /// <summary>
    /// A role granted to a user on a product.
    /// </summary>
    [DataContract]
    public class Permission
    {
        [DataMember] public int UserID { get; set; }
        [DataMember] public int RoleID { get; set; }
        [DataMember] public int ProductID { get; set; }
    }

    /// <summary>
    /// One user's role in a product's security configuration.
    /// </summary>
    [DataContract]
    public class Configuration
    {
        [DataMember] public int UserID { get; set; }
        [DataMember] public int RoleID { get; set; }
    }

    [CollectionDataContract]
    public class Configurations : List<Configuration>
    {
    }
}
