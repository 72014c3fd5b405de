/*
 * Registers the core product and its administrators at start-up, purges old soft-deleted rows, and
 * reads and writes the users, roles and permissions tables. Every method opens its own
 * RepositoryDb connection in a using block, so calls share no connection. Initialize,
 * GroomRepository and CreateRole open with true and end with Commit after several dependent
 * statements; the other methods issue a single statement. Users are loaded through
 * UserRepository.LoadUsers and roles are mapped by UserRepository.MapRole from id, name,
 * description and product_id. Accounts are matched case-insensitively, with lower() applied to
 * both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Properties;
using Melretro.CoreServices.Repository.Helpers;
using Melretro.CoreServices.Repository.Repositories.PluginAuthentication;
using PluginCommon;
using TracerX;

namespace Melretro.CoreServices.Helpers
{
    /// <summary>
    /// The repository operations of Core Services over the repository database that
    /// RepositoryManager opens: users, roles and permissions (this file), products, instances,
    /// tags and alerts (RepositoryHelper.Products.cs), the dashboard (RepositoryHelper.Dashboard.cs).
    /// </summary>
    public static partial class RepositoryHelper
    {
        private static readonly Logger LogX = Logger.GetLogger("RepositoryHelper");

        /// <summary>
        /// User type given to accounts that Initialize creates; CreateUser uses the caller's type,
        /// else "U".
        /// </summary>
        private const string AdministratorUserType = "A";

        #region Start-up and grooming

        /// <summary>
        /// Registers (or brings up to this version) the core services product, its administrator role,
        /// and the initial users as its administrators, together with the ServiceUser. Returns the core product.
        /// </summary>
        public static Product Initialize(string baseUrl, string version, string[] initialUsers)
        {
            // The log call scope and the connection are both disposed when Initialize returns or
            // throws.
            using (LogX.InfoCall("Initialize"))
            using (var db = RepositoryDb.Open(true))
            {
                // Finds an earlier registration of the core product, comparing instance names
                // case-insensitively; ORDER BY id LIMIT 1 picks the lowest id if several rows
                // match, so repeated starts keep reusing one product id.
                object id = db.Scalar("SELECT id FROM products WHERE name = @name AND lower(instance_name) = lower(@instance) ORDER BY id LIMIT 1",
                    "name", Constants.CWF_PRODUCT_NAME, "instance", Constants.CWF_INSTANCE_NAME);
                int productId;
                if (id == null)
                {
                    // First start: inserts the product as Running with the OS account running the
                    // service and the current UTC time, and takes the new id from RETURNING.
                    productId = Convert.ToInt32(db.Scalar(
                        "INSERT INTO products (name, version, instance_name, registering_user, registration_date, rest_url, status) " +
                        "VALUES (@name, @version, @instance, @user, @date, @url, 'Running') RETURNING id",
                        "name", Constants.CWF_PRODUCT_NAME, "version", version, "instance", Constants.CWF_INSTANCE_NAME,
                        "user", Environment.UserName, "date", DateTime.UtcNow, "url", baseUrl));
                }
                else
                {
                    // Already registered: only version and REST URL are refreshed, so registering
                    // user, registration date and status keep their first values.
                    productId = Convert.ToInt32(id);
                    db.Execute("UPDATE products SET version = @version, rest_url = @url WHERE id = @id",
                        "version", version, "url", baseUrl, "id", productId);
                }

                // ON CONFLICT DO NOTHING lets this run on every start, but a skipped insert
                // returns no row, so the role id is read back by the separate SELECT below rather
                // than through RETURNING.
                db.Execute("INSERT INTO roles (product_id, name, description) VALUES (@product, @name, 'Core Services administrator') ON CONFLICT DO NOTHING",
                    "product", productId, "name", Constants.CWF_ADMIN_ROLE);
                int adminRole = Convert.ToInt32(db.Scalar("SELECT id FROM roles WHERE product_id = @product AND name = @name",
                    "product", productId, "name", Constants.CWF_ADMIN_ROLE));

                // The ServiceUser is granted the administrator role on every run, alongside the
                // initial users.
                var admins = new List<int> { ServiceUserId };
                var registered = new List<string>();
                // A null list counts as empty; entries are trimmed and blank ones skipped, so { "
                // ops ", "  " } yields only "ops".
                foreach (string account in (initialUsers ?? new string[0]).Select(a => a.Trim()).Where(a => a.Length > 0))
                {
                    // An existing account is matched case-insensitively, so "Ops" finds a stored
                    // "ops" and no second user is created.
                    object userId = db.Scalar("SELECT id FROM users WHERE lower(account) = lower(@account)", "account", account);
                    if (userId == null)
                    {
                        // New accounts are stored lower-cased, while the registered list below
                        // keeps the trimmed spelling as given for the log line.
                        userId = db.Scalar("INSERT INTO users (account, user_type, is_enabled) VALUES (@account, @type, true) RETURNING id",
                            "account", account.ToLower(), "type", AdministratorUserType);
                    }
                    admins.Add(Convert.ToInt32(userId));
                    registered.Add(account);
                }
                foreach (int userId in admins)
                {
                    // Each admin id gets the same role-on-product permission; ON CONFLICT DO
                    // NOTHING makes re-granting on a later start a no-op insert.
                    db.Execute("INSERT INTO permissions (user_id, role_id, product_id) VALUES (@user, @role, @product) ON CONFLICT DO NOTHING",
                        "user", userId, "role", adminRole, "product", productId);
                }
                db.Commit();

                LogX.InfoFormat("Registered the core product {0} {1} (instance {2}, id {3}) in the repository.",
                    Constants.CWF_PRODUCT_NAME, version, Constants.CWF_INSTANCE_NAME, productId);
                LogX.InfoFormat("Registered the initial users in the repository as administrators: {0}", string.Join(", ", registered));
                // GetProduct reloads the product by id after the Commit above.
                return GetProduct(productId);
            }
        }

        /// <summary>Id of the ServiceUser account that Core Services signs its own requests as (see Schema.sql).</summary>
        internal const int ServiceUserId = 2;

        /// <summary>
        /// Removes the deleted instances and the cleared alerts that have been kept longer than
        /// the InstanceDeletionInterval setting (minutes).
        /// </summary>
        public static void GroomRepository()
        {
            using (LogX.InfoCall("GroomRepository"))
            {
                try
                {
                    // InstanceDeletionInterval is taken as minutes: at 12:00 UTC with 60, the
                    // cutoff is 11:00, so a row deleted at 10:59 is removed and one deleted at
                    // 11:30 stays.
                    DateTime cutoff = DateTime.UtcNow.AddMinutes(-Settings.Default.InstanceDeletionInterval);
                    using (var db = RepositoryDb.Open(true))
                    {
                        // Rows whose deleted_on is null are never touched; only soft-deleted rows
                        // older than the cutoff go.
                        int instances = db.Execute("DELETE FROM instances WHERE deleted_on IS NOT NULL AND deleted_on < @cutoff", "cutoff", cutoff);
                        int alerts = db.Execute("DELETE FROM alerts WHERE deleted_on IS NOT NULL AND deleted_on < @cutoff", "cutoff", cutoff);
                        // Both deletes are committed together, after both counts are known for the
                        // log line.
                        db.Commit();
                        LogX.InfoFormat("Grooming removed {0} deleted instances and {1} cleared alerts deleted before {2:u}.", instances, alerts, cutoff);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is only logged here, so a grooming run never throws to its
                    // caller.
                    LogX.ErrorFormat("Grooming the repository failed: {0}", ex.Message);
                }
            }
        }

        #endregion

        #region Users

        public static Users GetUsers()
        {
            using (var db = RepositoryDb.Open())
            {
                // An empty filter loads every user.
                return UserRepository.LoadUsers(db, "");
            }
        }

        /// <summary>The user with this id and its permissions, or null.</summary>
        public static User GetUser(int id)
        {
            using (var db = RepositoryDb.Open())
            {
                return UserRepository.LoadUsers(db, "WHERE id = @id", "id", id).FirstOrDefault();
            }
        }

        /// <summary>The user or group with this account (case-insensitive) and its permissions, or null.</summary>
        public static User GetUser(string account)
        {
            // A null or empty account returns null without opening a connection; other input is
            // trimmed before the lookup.
            if (string.IsNullOrEmpty(account))
            {
                return null;
            }
            using (var db = RepositoryDb.Open())
            {
                return UserRepository.LoadUsers(db, "WHERE lower(account) = lower(@account)", "account", account.Trim()).FirstOrDefault();
            }
        }

        /// <summary>
        /// Creates the user, then re-reads it through GetUser on a second connection so the result
        /// comes back in the same shape as the other lookups.
        /// </summary>
        public static User CreateUser(CreateUser user)
        {
            if (string.IsNullOrEmpty(user.Account))
            {
                throw new ArgumentException("The user account is required.");
            }
            int id;
            using (var db = RepositoryDb.Open())
            {
                // The account is stored trimmed but not lower-cased, unlike Initialize; a null
                // UserType defaults to "U".
                id = Convert.ToInt32(db.Scalar("INSERT INTO users (account, user_type, is_enabled, sid) VALUES (@account, @type, @enabled, @sid) RETURNING id",
                    "account", user.Account.Trim(), "type", user.UserType ?? "U", "enabled", user.IsEnabled, "sid", user.SID));
            }
            return GetUser(id);
        }

        /// <summary>
        /// Unlike CreateUser, the account is written untrimmed and user_type is left unchanged; an
        /// unknown id updates no row and raises no error.
        /// </summary>
        public static void UpdateUser(int id, string account, bool isEnabled, string sid)
        {
            using (var db = RepositoryDb.Open())
            {
                db.Execute("UPDATE users SET account = @account, is_enabled = @enabled, sid = @sid WHERE id = @id",
                    "account", account, "enabled", isEnabled, "sid", sid, "id", id);
            }
        }

        /// <summary>Deletes the user and its permissions.</summary>
        public static void DeleteUser(int id)
        {
            using (var db = RepositoryDb.Open())
            {
                db.Execute("DELETE FROM users WHERE id = @id", "id", id);
            }
        }

        public static void DeleteUsers(IntIds ids)
        {
            using (var db = RepositoryDb.Open())
            {
                // ANY(@ids) removes all listed users in one statement; ids not in the table are
                // ignored.
                db.Execute("DELETE FROM users WHERE id = ANY(@ids)", "ids", ids.ToArray());
            }
        }

        #endregion

        #region Roles and permissions

        public static Roles GetRoles()
        {
            using (var db = RepositoryDb.Open())
            {
                var roles = new Roles();
                // Ordered by product, then id, so each product's roles come out grouped together.
                roles.AddRange(db.Query("SELECT id, name, description, product_id FROM roles ORDER BY product_id, id", UserRepository.MapRole));
                return roles;
            }
        }

        public static Roles GetRoles(int productId)
        {
            using (var db = RepositoryDb.Open())
            {
                var roles = new Roles();
                roles.AddRange(db.Query("SELECT id, name, description, product_id FROM roles WHERE product_id = @product ORDER BY id",
                    UserRepository.MapRole, "product", productId));
                return roles;
            }
        }

        /// <summary>Adds the roles to the product (a role it already has keeps its id) and returns them with their ids.</summary>
        public static Roles CreateRole(Roles roles, int productId)
        {
            using (var db = RepositoryDb.Open(true))
            {
                var created = new Roles();
                foreach (var role in roles)
                {
                    // The name is checked inside the loop, so a nameless role throws partway
                    // through and the Commit below is not reached.
                    if (string.IsNullOrEmpty(role.Name))
                    {
                        throw new ArgumentException("A role needs a name.");
                    }
                    // Upsert on (product_id, name): a role that exists keeps its id, and its
                    // description changes only if a non-null one is sent (COALESCE). RETURNING
                    // yields the row in both cases; for example, resending "Viewer" with a null
                    // description returns the stored "Viewer" unchanged.
                    created.Add(db.First(
                        "INSERT INTO roles (product_id, name, description) VALUES (@product, @name, @description) " +
                        "ON CONFLICT (product_id, name) DO UPDATE SET description = COALESCE(EXCLUDED.description, roles.description) " +
                        "RETURNING id, name, description, product_id",
                        UserRepository.MapRole, "product", productId, "name", role.Name, "description", role.Description));
                }
                db.Commit();
                return created;
            }
        }

        /// <summary>Grants the role on the product to the user; granting it again changes nothing.</summary>
        public static void AssignPermission(Permission permission)
        {
            using (var db = RepositoryDb.Open())
            {
                db.Execute("INSERT INTO permissions (user_id, role_id, product_id) VALUES (@user, @role, @product) ON CONFLICT DO NOTHING",
                    "user", permission.UserID, "role", permission.RoleID, "product", permission.ProductID);
            }
        }

        public static void UpdatePermission(Permission permission, int permissionId)
        {
            using (var db = RepositoryDb.Open())
            {
                // Execute returns the number of affected rows; zero means no permission has this
                // id, which is reported as KeyNotFoundException.
                int count = db.Execute("UPDATE permissions SET user_id = @user, role_id = @role, product_id = @product WHERE id = @id",
                    "user", permission.UserID, "role", permission.RoleID, "product", permission.ProductID, "id", permissionId);
                if (count == 0)
                {
                    throw new KeyNotFoundException(string.Format("There is no permission {0}.", permissionId));
                }
            }
        }

        public static void RevokePermission(int permissionId)
        {
            using (var db = RepositoryDb.Open())
            {
                // Revoking an id that doesn't exist deletes nothing and raises no error.
                db.Execute("DELETE FROM permissions WHERE id = @id", "id", permissionId);
            }
        }

        public static void ClearPermissionsForUser(int userId)
        {
            using (var db = RepositoryDb.Open())
            {
                // Removes every role the user holds, on all products.
                db.Execute("DELETE FROM permissions WHERE user_id = @user", "user", userId);
            }
        }

        public static void ClearPermissionsForProduct(int productId)
        {
            using (var db = RepositoryDb.Open())
            {
                // Removes every user's permissions on this product; the roles themselves stay.
                db.Execute("DELETE FROM permissions WHERE product_id = @product", "product", productId);
            }
        }

        #endregion
    }
}
