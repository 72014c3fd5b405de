/*
 * Keeps the repository's products, instances, tags and alerts in PostgreSQL through RepositoryDb;
 * each public method opens its own connection, some inside a transaction that is committed only at
 * the end. LoadProducts, LoadInstances and LoadAlerts append a caller's condition fragment to a
 * fixed SELECT, so the fragment must begin with WHERE for products and with AND for instances and
 * alerts. Instances and alerts are soft-deleted through deleted_on, which those readers filter
 * out. Product connection passwords are stored encrypted with EncryptionHelper and decrypted only
 * when credentials are asked for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.CoreServices.Repository.Helpers;
using PluginCommon;

namespace Melretro.CoreServices.Helpers
{
    public static partial class RepositoryHelper
    {
        #region Products

        /// <summary>
        /// Every product read selects these columns, and MapProduct reads them by name, so a column
        /// added here needs a matching assignment there.
        /// </summary>
        private const string ProductColumns =
            "SELECT id, name, short_name, version, instance_name, location, registering_user, registration_date, connection_user, " +
            "connection_password, status, rest_url, web_url, jar_file, description, default_page, rest_file FROM products ";

        /// <summary>A product is loadable when it has a REST or web address to load it from.</summary>
        private const string LoadableCondition = "(COALESCE(rest_url, '') <> '' OR COALESCE(web_url, '') <> '')";

        /// <summary>
        /// Nullable text columns come through as null and a missing registration date as
        /// DateTime.MinValue; ConnectionPassword is left encrypted, as stored.
        /// </summary>
        private static Product MapProduct(IDataRecord r)
        {
            return new Product
            {
                Id = r.Int("id"),
                Name = r.Str("name"),
                ShortName = r.Str("short_name"),
                Version = r.Str("version"),
                InstanceName = r.Str("instance_name"),
                Location = r.Str("location"),
                RegisteringUser = r.Str("registering_user"),
                RegistrationDateTime = r.Date("registration_date"),
                ConnectionUser = r.Str("connection_user"),
                ConnectionPassword = r.Str("connection_password"),
                Status = r.Str("status"),
                RestURL = r.Str("rest_url"),
                WebURL = r.Str("web_url"),
                JarFile = r.Str("jar_file"),
                Description = r.Str("description"),
                DefaultPage = r.Str("default_page"),
                RestFile = r.Str("rest_file")
            };
        }

        /// <summary>
        /// where is pasted between the column list and ORDER BY, so it must be empty or start with
        /// WHERE, and it takes its values only through args.
        /// </summary>
        private static Products LoadProducts(string where, params object[] args)
        {
            using (var db = RepositoryDb.Open())
            {
                var products = new Products();
                products.AddRange(db.Query(ProductColumns + where + " ORDER BY id", MapProduct, args));
                return products;
            }
        }

        /// <summary>The product instance with this id (its ConnectionPassword encrypted), or null.</summary>
        public static Product GetProduct(int id)
        {
            return LoadProducts("WHERE id = @id", "id", id).FirstOrDefault();
        }

        /// <summary>The registration of the product with this name, instance name and version, or null.</summary>
        public static Product GetProduct(string name, string instanceName, string version)
        {
            // Null arguments become empty strings, so a missing part matches only an empty stored
            // value rather than widening the search; name and instance compare case-insensitively,
            // version exactly.
            return LoadProducts("WHERE lower(name) = lower(@name) AND lower(instance_name) = lower(@instance) AND version = @version",
                "name", name ?? "", "instance", instanceName ?? "", "version", version ?? "").FirstOrDefault();
        }

        public static Products GetProducts(bool loadableOnly)
        {
            return GetProducts(loadableOnly, null, null);
        }

        /// <summary>The registered products, only the loadable ones if asked, filtered by short name and/or name when given.</summary>
        public static Products GetProducts(bool loadableOnly, string shortName, string name)
        {
            // A null shortName or name turns its test into TRUE, with the ::text cast giving the
            // parameter a type even when it is null; e.g. (false, null, "Monitor") returns every
            // product named monitor, in any case.
            return LoadProducts("WHERE (@short::text IS NULL OR lower(short_name) = lower(@short::text)) " +
                                "AND (@name::text IS NULL OR lower(name) = lower(@name::text))" +
                                (loadableOnly ? " AND " + LoadableCondition : ""),
                "short", shortName, "name", name);
        }

        /// <summary>All registrations (instances) of a product, of one version or, when version is null, of all.</summary>
        public static Products GetIntancesOfProduct(string productName, string version)
        {
            // A null version lists every version; a null productName becomes an empty string and
            // so matches only products with an empty name.
            return LoadProducts("WHERE lower(name) = lower(@name) AND (@version::text IS NULL OR version = @version::text)",
                "name", productName ?? "", "version", version);
        }

        /// <summary>Registers a product instance; its connection password is stored encrypted.</summary>
        public static Product CreateProduct(CreateProduct product)
        {
            int id;
            using (var db = RepositoryDb.Open())
            {
                // RETURNING id hands back the new row's key in the same statement; an unset
                // registration date (DateTime.MinValue) is replaced by the current UTC time.
                id = Convert.ToInt32(db.Scalar(
                    "INSERT INTO products (name, short_name, version, instance_name, location, registering_user, registration_date, " +
                    "connection_user, connection_password, status, rest_url, web_url, jar_file, description, default_page, rest_file) " +
                    "VALUES (@name, @short, @version, @instance, @location, @user, @date, @cuser, @cpassword, @status, @rest, @web, @jar, " +
                    "@description, @page, @restfile) RETURNING id",
                    "name", product.Name, "short", product.ShortName, "version", product.Version, "instance", product.InstanceName,
                    "location", product.Location, "user", product.RegisteringUser,
                    "date", product.RegistrationDateTime == DateTime.MinValue ? DateTime.UtcNow : product.RegistrationDateTime,
                    "cuser", product.ConnectionUser, "cpassword", Encrypt(product.ConnectionPassword), "status", product.Status,
                    "rest", product.RestURL, "web", product.WebURL, "jar", product.JarFile, "description", product.Description,
                    "page", product.DefaultPage, "restfile", product.RestFile));
            }
            // The product is read back over a new connection, so the caller gets the stored form
            // with its password encrypted.
            return GetProduct(id);
        }

        /// <summary>Changes the given settings of a product instance (null keeps the stored value).</summary>
        public static Product UpdateProduct(int id, UpdateProduct product)
        {
            using (var db = RepositoryDb.Open())
            {
                // COALESCE keeps a column when its parameter is null, and Encrypt leaves null as
                // null, so a null password keeps the stored one while an empty string clears it.
                db.Execute("UPDATE products SET instance_name = COALESCE(@instance, instance_name), location = COALESCE(@location, location), " +
                           "connection_user = COALESCE(@cuser, connection_user), connection_password = COALESCE(@cpassword, connection_password) WHERE id = @id",
                    "instance", product.InstanceName, "location", product.Location, "cuser", product.ConnectionUser,
                    "cpassword", Encrypt(product.ConnectionPassword), "id", id);
            }
            // Returns null for an unknown id, since the UPDATE changed no row.
            return GetProduct(id);
        }

        /// <summary>
        /// Moves every instance registered with the same product name and version as the given one to
        /// the new build (null keeps the stored value). Returns the given instance as upgraded.
        /// </summary>
        public static Product UpgradeProduct(UpgradeProduct product, int id)
        {
            using (var db = RepositoryDb.Open())
            {
                // The self-join finds row o by id and updates every row p that shares its name and
                // version; e.g. with ids 3 and 5 both registered as version 1.0, upgrading id 3 to
                // 2.0 moves id 5 as well.
                db.Execute("UPDATE products p SET name = COALESCE(@name, p.name), short_name = COALESCE(@short, p.short_name), " +
                           "version = COALESCE(@version, p.version), jar_file = COALESCE(@jar, p.jar_file), " +
                           "description = COALESCE(@description, p.description), default_page = COALESCE(@page, p.default_page), " +
                           "rest_file = COALESCE(@restfile, p.rest_file) " +
                           "FROM products o WHERE o.id = @id AND p.name = o.name AND p.version = o.version",
                    "name", product.Name, "short", product.ShortName, "version", product.Version, "jar", product.JarFile,
                    "description", product.Description, "page", product.DefaultPage, "restfile", product.RestFile, "id", id);
            }
            return GetProduct(id);
        }

        /// <summary>
        /// Unregisters a product instance with its roles, permissions, widgets and alerts. Returns how many
        /// instances of the same product and version stay registered.
        /// </summary>
        public static int DeleteProduct(int id)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // Name and version are read before the delete because the row is gone afterwards;
                // First yields a default pair with a null Key when the id is unknown.
                var product = db.First("SELECT name, version FROM products WHERE id = @id",
                    r => new KeyValuePair<string, string>(r.Str("name"), r.Str("version")), "id", id);
                if (product.Key == null)
                {
                    // Returning without Commit lets Dispose roll back the transaction, which has
                    // changed nothing.
                    return 0;
                }
                db.Execute("DELETE FROM products WHERE id = @id", "id", id);
                // Counted inside the same transaction, so the deleted row is already excluded;
                // e.g. three instances of a version, one of them deleted, gives 2.
                int count = Convert.ToInt32(db.Scalar("SELECT count(*) FROM products WHERE name = @name AND version = @version",
                    "name", product.Key, "version", product.Value));
                db.Commit();
                return count;
            }
        }

        /// <summary>The account a product instance connects with, its password decrypted; null for an unknown instance.</summary>
        public static ConnectionCredentials GetConnectionCredentialsOfProductInstance(int productId)
        {
            var product = GetProduct(productId);
            if (product == null)
            {
                return null;
            }
            // A null or empty stored password is passed through; anything else is decrypted, and
            // text that QuickEncrypt did not produce makes QuickDecrypt throw.
            return new ConnectionCredentials
            {
                UserName = product.ConnectionUser,
                Password = string.IsNullOrEmpty(product.ConnectionPassword) ? product.ConnectionPassword : EncryptionHelper.QuickDecrypt(product.ConnectionPassword)
            };
        }

        private static string Encrypt(string password)
        {
            // Null and empty passwords are stored as given, which lets UpdateProduct tell keep
            // (null) from clear (empty).
            return string.IsNullOrEmpty(password) ? password : EncryptionHelper.QuickEncrypt(password);
        }

        #endregion

        #region Instances

        private static ProductInstances LoadInstances(RepositoryDb db, string where, params object[] args)
        {
            var instances = new ProductInstances();
            // Soft-deleted rows are filtered here; where is appended after that test, so it must
            // start with AND, and it may refer to the table as i.
            instances.AddRange(db.Query("SELECT id, name, owner, location, is_managed FROM instances i WHERE deleted_on IS NULL " + where + " ORDER BY id",
                r => new ProductInstance
                {
                    Id = r.Int("id"),
                    Name = r.Str("name"),
                    Owner = r.Str("owner"),
                    Location = r.Str("location"),
                    IsManaged = r.Bool("is_managed")
                }, args));
            // The tags for all listed ids are loaded in one second query rather than one per
            // instance, and that query is skipped when nothing matched.
            if (instances.Count > 0)
            {
                var byId = instances.ToDictionary(i => i.Id);
                // Sorting by tag name leaves each instance's Tags list in alphabetical order.
                foreach (var tag in db.Query("SELECT it.instance_id, t.name FROM instance_tags it JOIN tags t ON t.id = it.tag_id " +
                                             "WHERE it.instance_id = ANY(@ids) ORDER BY t.name",
                             r => new KeyValuePair<int, string>(r.Int("instance_id"), r.Str("name")), "ids", byId.Keys.ToArray()))
                {
                    byId[tag.Key].Tags.Add(tag.Value);
                }
            }
            return instances;
        }

        /// <summary>
        /// The instances matching the given filters. Name, owner and location match case-insensitively,
        /// '*' standing for any text; managed is "true" or "false"; op "or" keeps an instance that matches
        /// any filter, otherwise it must match all.
        /// </summary>
        public static ProductInstances GetProductInstances(string name, string owner, string location, string op, string managed)
        {
            var conditions = new List<string>();
            var args = new List<object>();
            // Each non-empty filter adds a condition and a parameter under the column's own name,
            // e.g. owner gives "i.owner ILIKE @owner".
            foreach (var filter in new[] { new[] { "name", name }, new[] { "owner", owner }, new[] { "location", location } })
            {
                if (!string.IsNullOrEmpty(filter[1]))
                {
                    conditions.Add(string.Format("i.{0} ILIKE @{0}", filter[0]));
                    args.Add(filter[0]);
                    // Backslash is escaped first so the escapes added for % and _ are not doubled,
                    // then * becomes the % wildcard. For example, "web*_1" becomes "web%\_1",
                    // which matches names that start with web and end in _1. Without *, the match
                    // is exact but ignores case.
                    args.Add(filter[1].Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_").Replace('*', '%'));
                }
            }
            bool isManaged;
            // A managed value that is not "true" or "false" (in any case) adds no condition at
            // all.
            if (!string.IsNullOrEmpty(managed) && bool.TryParse(managed, out isManaged))
            {
                conditions.Add("i.is_managed = @managed");
                args.Add("managed");
                args.Add(isManaged);
            }
            string separator = string.Equals(op, "or", StringComparison.OrdinalIgnoreCase) ? " OR " : " AND ";
            // With no usable filter, where stays empty and every non-deleted instance is returned;
            // any op other than or joins the conditions with AND.
            string where = conditions.Count == 0 ? "" : "AND (" + string.Join(separator, conditions) + ")";
            using (var db = RepositoryDb.Open())
            {
                return LoadInstances(db, where, args.ToArray());
            }
        }

        /// <summary>
        /// Adds an instance, or updates the one of the same name (a deleted one comes back), and adds its tags.
        /// action tells which: "created", "updated" or "undeleted".
        /// </summary>
        public static ProductInstance CreateInstance(CreateInstance instance, out string action)
        {
            // Checked before a connection is opened, so a nameless request fails without touching
            // the database.
            if (string.IsNullOrEmpty(instance.Name))
            {
                throw new ArgumentException("The instance name is required.");
            }
            using (var db = RepositoryDb.Open(true))
            {
                // FOR UPDATE locks an existing row of the same name, compared case-insensitively,
                // until the transaction ends; with no row, First gives the default pair whose Key
                // is 0.
                var existing = db.First("SELECT id, deleted_on IS NOT NULL AS deleted FROM instances WHERE lower(name) = lower(@name) FOR UPDATE",
                    r => new KeyValuePair<int, bool>(r.Int("id"), r.Bool("deleted")), "name", instance.Name);
                int id;
                if (existing.Key == 0)
                {
                    // A new instance starts with the caller's IsManaged flag and no deleted_on,
                    // and action reports "created".
                    id = Convert.ToInt32(db.Scalar("INSERT INTO instances (name, owner, location, is_managed) VALUES (@name, @owner, @location, @managed) RETURNING id",
                        "name", instance.Name, "owner", instance.Owner, "location", instance.Location, "managed", instance.IsManaged));
                    action = "created";
                }
                else
                {
                    id = existing.Key;
                    // Owner and location are overwritten even with null. is_managed stays true
                    // while any product_instances row links the instance, whatever the caller
                    // sends, and clearing deleted_on restores a deleted instance.
                    db.Execute("UPDATE instances SET owner = @owner, location = @location, " +
                               "is_managed = @managed OR EXISTS (SELECT 1 FROM product_instances WHERE instance_id = @id), deleted_on = NULL WHERE id = @id",
                        "owner", instance.Owner, "location", instance.Location, "managed", instance.IsManaged, "id", id);
                    action = existing.Value ? "undeleted" : "updated";
                }
                // Tags are added to the instance's existing ones, not replaced; null Tags leaves
                // them as they are.
                if (instance.Tags != null)
                {
                    AddInstanceTags(db, id, instance.Tags);
                }
                // Read back before Commit within the same transaction, so the result already shows
                // the uncommitted changes and tags.
                var created = LoadInstances(db, "AND id = @id", "id", id).First();
                db.Commit();
                return created;
            }
        }

        /// <summary>Records that the product manages these instances and returns all the instances it manages.</summary>
        public static ProductInstances RegisterProductInstances(int productId, RegisterProductInstances instanceIds)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // A null id list becomes empty, which inserts and updates nothing but still
                // returns the product's current instances.
                var ids = (instanceIds ?? new RegisterProductInstances()).ToArray();
                // Only ids of existing, non-deleted instances are linked; a link that would
                // conflict with an existing row is skipped, so registering an instance again does
                // not fail.
                db.Execute("INSERT INTO product_instances (product_id, instance_id) SELECT @product, id FROM instances WHERE id = ANY(@ids) AND deleted_on IS NULL ON CONFLICT DO NOTHING",
                    "product", productId, "ids", ids);
                db.Execute("UPDATE instances SET is_managed = true WHERE id = ANY(@ids) AND deleted_on IS NULL", "ids", ids);
                // The result holds every instance the product manages, not only the ids just
                // passed.
                var instances = LoadInstances(db, "AND EXISTS (SELECT 1 FROM product_instances pi WHERE pi.instance_id = i.id AND pi.product_id = @product)",
                    "product", productId);
                db.Commit();
                return instances;
            }
        }

        /// <summary>Deletes an unmanaged instance; grooming removes it for good later. A managed instance can't be deleted.</summary>
        public static void DeleteInstance(int instanceId)
        {
            using (var db = RepositoryDb.Open())
            {
                // The cast to bool? lets a missing or already deleted instance come back as null,
                // distinct from false for an unmanaged one; managed means the flag is set or a
                // product links the instance.
                var instance = db.First("SELECT is_managed OR EXISTS (SELECT 1 FROM product_instances WHERE instance_id = @id) AS managed FROM instances WHERE id = @id AND deleted_on IS NULL",
                    r => (bool?)r.Bool("managed"), "id", instanceId);
                if (instance == null)
                {
                    throw new ArgumentException(string.Format("There is no instance {0}.", instanceId));
                }
                if (instance.Value)
                {
                    throw new InvalidOperationException(string.Format("Instance {0} is managed by a product and can't be deleted.", instanceId));
                }
                // The row stays with its deletion time, which LoadInstances filters out and
                // CreateInstance can clear again.
                db.Execute("UPDATE instances SET deleted_on = @now WHERE id = @id", "now", DateTime.UtcNow, "id", instanceId);
            }
        }

        #endregion

        #region Tags

        public static Tags GetTags()
        {
            using (var db = RepositoryDb.Open())
            {
                var tags = new Tags();
                // Names come back in the database's text order.
                tags.AddRange(db.Query("SELECT name FROM tags ORDER BY name", r => r.Str("name")));
                return tags;
            }
        }

        public static void AddTags(Tags tags)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // Inside a transaction, so a failure on one name leaves none of the new tags.
                EnsureTags(db, tags);
                db.Commit();
            }
        }

        /// <summary>Deletes the tags (case-insensitive) and takes them off every instance.</summary>
        public static void DeleteTags(Tags tags)
        {
            using (var db = RepositoryDb.Open())
            {
                // Names are trimmed and lowercased before matching, so " Web " deletes the tag
                // web.
                db.Execute("DELETE FROM tags WHERE lower(name) = ANY(@names)", "names", LowerNames(tags));
            }
        }

        /// <summary>Renames a tag; when a tag of the new name exists, the two are merged under it.</summary>
        public static void RenameTag(string oldName, string newName)
        {
            using (var db = RepositoryDb.Open(true))
            {
                object oldId = db.Scalar("SELECT id FROM tags WHERE lower(name) = lower(@name)", "name", oldName ?? "");
                if (oldId == null)
                {
                    throw new ArgumentException(string.Format("There is no tag '{0}'.", oldName));
                }
                // The old tag's own id is excluded, so a change of case only, e.g. web to Web, is
                // a plain rename rather than a merge.
                object newId = db.Scalar("SELECT id FROM tags WHERE lower(name) = lower(@name) AND id <> @id", "name", newName, "id", oldId);
                if (newId == null)
                {
                    db.Execute("UPDATE tags SET name = @name WHERE id = @id", "name", newName, "id", oldId);
                }
                else
                {
                    // Merging copies the old tag's links to the surviving tag, skipping instances
                    // that already carry it, before the old tag is deleted.
                    db.Execute("INSERT INTO instance_tags (instance_id, tag_id) SELECT instance_id, @new FROM instance_tags WHERE tag_id = @old ON CONFLICT DO NOTHING",
                        "new", newId, "old", oldId);
                    db.Execute("DELETE FROM tags WHERE id = @old", "old", oldId);
                }
                db.Commit();
            }
        }

        /// <summary>Sets ("update"), adds ("add") or removes ("delete") tags on an instance; new tag names are created.</summary>
        public static void SetInstanceTags(int instanceId, Tags tags, string action)
        {
            using (var db = RepositoryDb.Open(true))
            {
                tags = tags ?? new Tags();
                // The action is matched case-sensitively; any value other than "delete" or
                // "update", null included, adds the tags.
                switch (action)
                {
                    case "delete":
                        db.Execute("DELETE FROM instance_tags WHERE instance_id = @id AND tag_id IN (SELECT id FROM tags WHERE lower(name) = ANY(@names))",
                            "id", instanceId, "names", LowerNames(tags));
                        break;
                    case "update":
                        // update first removes every tag from the instance, then links the given
                        // ones, all in one transaction.
                        db.Execute("DELETE FROM instance_tags WHERE instance_id = @id", "id", instanceId);
                        AddInstanceTags(db, instanceId, tags);
                        break;
                    default:
                        AddInstanceTags(db, instanceId, tags);
                        break;
                }
                db.Commit();
            }
        }

        /// <summary>Puts the tag (created when new) on exactly the given instances.</summary>
        public static void SetTagInstances(string tag, SetInstances instances)
        {
            using (var db = RepositoryDb.Open(true))
            {
                // The tag is created first so its id can be looked up; the lookup ignores case.
                EnsureTags(db, new[] { tag });
                object tagId = db.Scalar("SELECT id FROM tags WHERE lower(name) = lower(@name)", "name", tag);
                // All of the tag's links are removed before the given instances are linked, so the
                // tag ends up on exactly those; ids with no instances row are ignored by the
                // INSERT ... SELECT.
                db.Execute("DELETE FROM instance_tags WHERE tag_id = @tag", "tag", tagId);
                db.Execute("INSERT INTO instance_tags (instance_id, tag_id) SELECT id, @tag FROM instances WHERE id = ANY(@ids)",
                    "tag", tagId, "ids", (instances ?? new SetInstances()).ToArray());
                db.Commit();
            }
        }

        private static void EnsureTags(RepositoryDb db, IEnumerable<string> tags)
        {
            // Null or blank names are skipped and the rest are trimmed; a name that conflicts with
            // an existing tag is left alone.
            foreach (string tag in tags.Where(t => !string.IsNullOrWhiteSpace(t)))
            {
                db.Execute("INSERT INTO tags (name) VALUES (@name) ON CONFLICT DO NOTHING", "name", tag.Trim());
            }
        }

        private static void AddInstanceTags(RepositoryDb db, int instanceId, IEnumerable<string> tags)
        {
            EnsureTags(db, tags);
            // Links by the trimmed, lowercased names, so tags match whatever case they were stored
            // in; links the instance already has are kept.
            db.Execute("INSERT INTO instance_tags (instance_id, tag_id) SELECT @id, id FROM tags WHERE lower(name) = ANY(@names) ON CONFLICT DO NOTHING",
                "id", instanceId, "names", LowerNames(tags));
        }

        private static string[] LowerNames(IEnumerable<string> names)
        {
            // A null list and null entries give nothing; e.g. [" Web ", null, "DB"] becomes
            // ["web", "db"].
            return (names ?? new string[0]).Where(n => n != null).Select(n => n.Trim().ToLower()).ToArray();
        }

        #endregion

        #region Alerts

        private static Alerts LoadAlerts(string where, params object[] args)
        {
            using (var db = RepositoryDb.Open())
            {
                var alerts = new Alerts();
                // Cleared alerts are excluded, and where is appended after that test, so it must
                // start with AND; alerts come newest first, with ties broken by the higher id.
                alerts.AddRange(db.Query("SELECT id, product_id, instance_name, category, severity, summary, description, occurred_on FROM alerts " +
                                         "WHERE deleted_on IS NULL " + where + " ORDER BY occurred_on DESC, id DESC",
                    r => new Alert
                    {
                        Id = r.Int("id"),
                        ProductId = r.Int("product_id"),
                        InstanceName = r.Str("instance_name"),
                        Category = r.Str("category"),
                        Severity = r.Int("severity"),
                        Summary = r.Str("summary"),
                        Description = r.Str("description"),
                        OccurredOn = r.Date("occurred_on")
                    }, args));
                return alerts;
            }
        }

        public static Alerts GetAlerts()
        {
            // Every alert not cleared, from all products.
            return LoadAlerts("");
        }

        /// <summary>The alerts of one product (0: all products) and one instance (null: all instances).</summary>
        public static Alerts GetFilteredAlerts(int productId, string instance)
        {
            // A product of 0 and an instance of null each turn their test into TRUE; the instance
            // compares case-insensitively.
            return LoadAlerts("AND (@product = 0 OR product_id = @product) AND (@instance::text IS NULL OR lower(instance_name) = lower(@instance::text))",
                "product", productId, "instance", instance);
        }

        /// <summary>
        /// Raises an alert. The same alert (product, instance, category and summary) raised before is
        /// updated, and un-deleted if it had been cleared.
        /// </summary>
        public static void CreateAlert(Alert alert)
        {
            // An unset OccurredOn (DateTime.MinValue) is taken as the current UTC time.
            DateTime occurred = alert.OccurredOn == DateTime.MinValue ? DateTime.UtcNow : alert.OccurredOn;
            using (var db = RepositoryDb.Open(true))
            {
                // IS NOT DISTINCT FROM treats two nulls as equal, so an alert without an instance,
                // category or summary still finds its earlier copy; every matching row, cleared or
                // not, is updated and restored.
                int count = db.Execute("UPDATE alerts SET severity = @severity, description = @description, occurred_on = @occurred, deleted_on = NULL " +
                                       "WHERE product_id = @product AND lower(instance_name) IS NOT DISTINCT FROM lower(@instance::text) " +
                                       "AND category IS NOT DISTINCT FROM @category::text AND summary IS NOT DISTINCT FROM @summary::text",
                    "severity", alert.Severity, "description", alert.Description, "occurred", occurred, "product", alert.ProductId,
                    "instance", alert.InstanceName, "category", alert.Category, "summary", alert.Summary);
                // A new row is inserted only when no earlier alert matched; the transaction keeps
                // the update and the insert together.
                if (count == 0)
                {
                    db.Execute("INSERT INTO alerts (product_id, instance_name, category, severity, summary, description, occurred_on) " +
                               "VALUES (@product, @instance, @category, @severity, @summary, @description, @occurred)",
                        "product", alert.ProductId, "instance", alert.InstanceName, "category", alert.Category, "severity", alert.Severity,
                        "summary", alert.Summary, "description", alert.Description, "occurred", occurred);
                }
                db.Commit();
            }
        }

        /// <summary>Clears (deletes) every alert of the product; grooming removes them for good later.</summary>
        public static void ClearAlertsForAGivenProduct(int productId)
        {
            using (var db = RepositoryDb.Open())
            {
                // Alerts already cleared keep their first deletion time, because of the deleted_on
                // IS NULL test.
                db.Execute("UPDATE alerts SET deleted_on = @now WHERE product_id = @product AND deleted_on IS NULL",
                    "now", DateTime.UtcNow, "product", productId);
            }
        }

        #endregion
    }
}
