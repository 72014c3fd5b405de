/*
 * Loads users and their per-product roles from the repository in two queries: first the users
 * matching a caller-supplied WHERE clause, then all of their permissions joined with role names,
 * which are attached to each user by id. MapRole turns a roles row into a Role.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.CoreServices.Repository.Helpers;
using PluginCommon;

namespace Melretro.CoreServices.Repository.Repositories.PluginAuthentication
{
    /// <summary>
    /// Reads the accounts that requests and add-ins authenticate as: users with the roles they hold per product.
    /// </summary>
    public static class UserRepository
    {
        /// <summary>Users matching the given WHERE clause (may be empty), each with its permissions.</summary>
        public static Users LoadUsers(RepositoryDb db, string where, params object[] args)
        {
            var users = new Users();
            // The where text sits between the table name and ORDER BY, so it must be empty or
            // begin with WHERE, and its parameters come from args; users come back ordered by id.
            users.AddRange(db.Query("SELECT id, account, user_type, is_enabled, sid FROM users " + where + " ORDER BY id", r => new User
            {
                Id = r.Int("id"),
                Account = r.Str("account"),
                UserType = r.Str("user_type"),
                IsEnabled = r.Bool("is_enabled"),
                SID = r.Str("sid")
            }, args));
            // With no users, the permissions query is skipped.
            if (users.Count == 0)
            {
                return users;
            }

            // ToDictionary throws if an Id repeats; its keys become the array bound to @ids, so
            // one query fetches the permissions of every loaded user.
            var byId = users.ToDictionary(u => u.Id);
            var permissions = db.Query(
                "SELECT p.id, p.user_id, p.product_id, p.role_id, r.name FROM permissions p JOIN roles r ON r.id = p.role_id " +
                "WHERE p.user_id = ANY(@ids) ORDER BY p.id",
                r => new KeyValuePair<int, UserPermission>(r.Int("user_id"), new UserPermission
                {
                    PermissionID = r.Int("id"),
                    ProductID = r.Int("product_id"),
                    RoleID = r.Int("role_id"),
                    RoleName = r.Str("name")
                }),
                "ids", byId.Keys.ToArray());
            foreach (var permission in permissions)
            {
                // Each row's user_id is one of the requested ids, so the lookup finds its user;
                // ordering by p.id keeps each user's permissions in permission-id order.
                byId[permission.Key].Permissions.Add(permission.Value);
            }
            return users;
        }

        /// <summary>
        /// Expects a record with id, name, description and product_id columns.
        /// </summary>
        public static Role MapRole(IDataRecord r)
        {
            return new Role
            {
                Id = r.Int("id"),
                Name = r.Str("name"),
                Description = r.Str("description"),
                ProductId = r.Int("product_id")
            };
        }
    }
}
