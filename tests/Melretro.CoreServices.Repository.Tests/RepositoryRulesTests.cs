/*
 * Tests the repository's rules against a live database. Initialize registers the core product and
 * its administrators and refuses a stored schema newer than the code's. The connection status
 * follows the stored schema version each time that version is read. The other tests cover how
 * permissions follow roles, products and users, how a product's instances and registrations change
 * with upgrade and delete, and how a dashboard view places the widgets of a user's products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Helpers;
using PluginCommon;
using Xunit;

namespace Melretro.CoreServices.Repository.Tests
{
    public class RepositoryRulesTests : RepositoryTest
    {
        [Fact]
        public void InitializeRegistersTheCoreProductWithItsAdministratorsAndRefusesANewerSchema()
        {
            // A second Initialize with a newer version returns the same product, and GetProduct
            // then finds it under that version, so the version was updated in place. The blank
            // entry and the differently cased repeat of the administrator add no extra user
            // permission: each lookup below finds exactly one.
            var core = RepositoryHelper.Initialize("http://127.0.0.1:1", "1.2.3.4", new[] { "DOM\\Admin", " " });
            Assert.Equal(core.Id, RepositoryHelper.Initialize("http://127.0.0.1:1", "1.2.3.5", new[] { "dom\\admin" }).Id);
            Assert.Equal(core.Id, RepositoryHelper.GetProduct(Constants.CWF_PRODUCT_NAME, Constants.CWF_INSTANCE_NAME, "1.2.3.5").Id);
            foreach (var user in new[] { RepositoryHelper.GetUser("Dom\\ADMIN"), RepositoryHelper.GetUser(2) })
            {
                var permission = Assert.Single(user.Permissions);
                Assert.Equal(core.Id, permission.ProductID);
                Assert.Equal(Constants.CWF_ADMIN_ROLE, permission.RoleName);
            }
            Assert.Equal(RepositoryManager.SchemaVersion, RepositoryManager.f_GetRepositoryVersion());
            Assert.Equal(RepositoryConnectionStatus.Connected, RepositoryManager.RepositoryConnectionStatus);

            // Storing a schema newer than RepositoryManager.SchemaVersion makes Initialize throw.
            // The status it leaves behind is IncompatibleVersion as well.
            Sql("UPDATE repository_info SET version = '99.0'");
            var ex = Assert.Throws<RepositoryConnectionException>(() => RepositoryManager.Initialize("127.0.0.1", Database, CancellationToken.None, false));
            Assert.Equal(RepositoryConnectionStatus.IncompatibleVersion, ex.ErrorStatus);
            Assert.Equal(RepositoryConnectionStatus.IncompatibleVersion, RepositoryManager.RepositoryConnectionStatus);
        }

        [Fact]
        public void TheStatusFollowsTheStoredSchemaVersionBackToConnected()
        {
            Sql("UPDATE repository_info SET version = '99.0'");
            RepositoryManager.f_GetRepositoryVersion();
            Assert.Equal(RepositoryConnectionStatus.IncompatibleVersion, RepositoryManager.RepositoryConnectionStatus);
            Sql("UPDATE repository_info SET version = @p0", RepositoryManager.SchemaVersion);
            RepositoryManager.f_GetRepositoryVersion();
            Assert.Equal(RepositoryConnectionStatus.Connected, RepositoryManager.RepositoryConnectionStatus);
        }

        [Fact]
        public void AUsersPermissionsFollowItsRolesAndProducts()
        {
            var product = RepositoryHelper.CreateProduct(new CreateProduct { Name = "P", Version = "1", InstanceName = "a" });
            var roles = RepositoryHelper.CreateRole(new Roles { new Role { Name = "viewer" }, new Role { Name = "editor" } }, product.Id);
            var user = RepositoryHelper.CreateUser(new CreateUser { Account = "dom\\bob", UserType = "U" });
            Assert.Null(RepositoryHelper.GetUser("dom\\alice"));

            // Assigning the viewer role twice leaves one viewer permission, not two. The account
            // lookup also ignores case.
            RepositoryHelper.AssignPermission(new Permission { UserID = user.Id, RoleID = roles[0].Id, ProductID = product.Id });
            RepositoryHelper.AssignPermission(new Permission { UserID = user.Id, RoleID = roles[0].Id, ProductID = product.Id });
            RepositoryHelper.AssignPermission(new Permission { UserID = user.Id, RoleID = roles[1].Id, ProductID = product.Id });
            Assert.Equal(new[] { "viewer", "editor" }, RepositoryHelper.GetUser("DOM\\Bob").Permissions.Select(p => p.RoleName));

            // Permissions[0] is the viewer permission, as the assertion above shows. Once it is
            // revoked, only editor remains, and updating the revoked id throws
            // KeyNotFoundException.
            int first = RepositoryHelper.GetUser(user.Id).Permissions[0].PermissionID;
            RepositoryHelper.RevokePermission(first);
            Assert.Equal("editor", Assert.Single(RepositoryHelper.GetUser(user.Id).Permissions).RoleName);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => RepositoryHelper.UpdatePermission(new Permission(), first));

            // Creating a role whose name already exists for the product returns the existing
            // role's id.
            Assert.Equal(roles[1].Id, RepositoryHelper.CreateRole(new Roles { new Role { Name = "editor" } }, product.Id)[0].Id);
            // Deleting the product also removes the user's permissions on it. The user itself
            // stays until DeleteUsers.
            RepositoryHelper.DeleteProduct(product.Id);
            Assert.Empty(RepositoryHelper.GetUser(user.Id).Permissions);
            RepositoryHelper.DeleteUsers(new IntIds { user.Id });
            Assert.Null(RepositoryHelper.GetUser(user.Id));
        }

        [Fact]
        public void AProductKeepsItsInstancesAndRegistrations()
        {
            // Registers product P version 1 under an instance name with connection credentials and
            // a REST URL. Q shares instance name "a" but is a different product.
            Func<string, Product> register = instance => RepositoryHelper.CreateProduct(new CreateProduct { Name = "P", Version = "1", InstanceName = instance,
                ConnectionUser = "dom\\svc", ConnectionPassword = "secret", RestURL = "P/" + instance });
            var a = register("a");
            var b = register("b");
            RepositoryHelper.CreateProduct(new CreateProduct { Name = "Q", Version = "1", InstanceName = "a" });

            Assert.Equal(new[] { "a", "b" }, RepositoryHelper.GetIntancesOfProduct("P", "1").Select(p => p.InstanceName));
            // The true flag gives two of the three registered products and false gives all three.
            Assert.Equal(2, RepositoryHelper.GetProducts(true).Count);
            Assert.Equal(3, RepositoryHelper.GetProducts(false).Count);

            // Upgrading only instance "a" still leaves two instances of P at version 2. Both
            // instances of P therefore move to the new version.
            Assert.Equal("2", RepositoryHelper.UpgradeProduct(new UpgradeProduct { Version = "2" }, a.Id).Version);
            Assert.Equal(2, RepositoryHelper.GetIntancesOfProduct("P", "2").Count);
            Assert.Equal("c", RepositoryHelper.UpdateProduct(b.Id, new UpdateProduct { InstanceName = "c" }).InstanceName);

            string action;
            var managed = RepositoryHelper.CreateInstance(new CreateInstance { Name = "srv1", Tags = new Tags { "prod" } }, out action);
            Assert.Equal(new[] { managed.Id }, RepositoryHelper.RegisterProductInstances(a.Id, new RegisterProductInstances { managed.Id }).Select(i => i.Id));

            // Product a, which has the one registered managed instance, returns 1. Product b,
            // which has none, returns 0.
            Assert.Equal(1, RepositoryHelper.DeleteProduct(a.Id));
            Assert.Equal(0, RepositoryHelper.DeleteProduct(b.Id));
        }

        [Fact]
        public void AViewShowsThePlacedWidgetsOfTheUsersProducts()
        {
            var p = RepositoryHelper.CreateProduct(new CreateProduct { Name = "P", Version = "1", InstanceName = "a" });
            var q = RepositoryHelper.CreateProduct(new CreateProduct { Name = "Q", Version = "1", InstanceName = "a" });
            // w1 asks for column 2 and w2 for column 9, and spare gives no column. Product Q's
            // widget qw asks for column 2 and carries its own settings "s".
            RepositoryHelper.p_RegisterWidgets(p.Id, new Widgets { new Widget { Name = "w1", DefaultColumn = 2 }, new Widget { Name = "w2", DefaultColumn = 9 }, new Widget { Name = "spare" } });
            int qw = RepositoryHelper.p_RegisterWidgets(q.Id, new Widgets { new Widget { Name = "qw", DefaultColumn = 2, Settings = "s" } })[0].Id;

            // The permissions name only product P, so qw is left out of the view. Of the three
            // columns, w1 lands in the second, so default columns count from 1. w2's column 9 lies
            // past the last column, yet w2 is placed in the last one.
            var view = RepositoryHelper.p_GetViewConfigurationById(1, new List<UserPermission> { new UserPermission { ProductID = p.Id } });
            Assert.Equal(new[] { 0, 1, 1 }, view.Columns.Select(c => c.Widgets.Count));
            Assert.Equal("w2", view.Columns[2].Widgets[0].Name);
            // spare has no default column, so it is placed nowhere and is offered as a widget to
            // add.
            Assert.Equal(new[] { "spare" }, RepositoryHelper.GetWidgetsToAddByView("1").Select(w => w.Name));

            // After the view's layout is cleared, qw is placed in the first column with settings
            // "mine" and then renamed there. Passing null permissions shows it although it belongs
            // to Q.
            RepositoryHelper.deleteViewConfigurationOfView("1");
            var column = new Column { Id = view.Columns[0].Id, Widgets = new DashboardWidgets { new DashboardWidget { Id = qw, Settings = "mine" } } };
            RepositoryHelper.updateViewConfiguration("Dashboard", column);
            RepositoryHelper.updateWidgetSettings(column.Id, qw, new UpdateWidget { Name = "renamed" });
            var placed = Assert.Single(RepositoryHelper.p_GetViewConfigurationById(1, null).Columns.SelectMany(c => c.Widgets));
            Assert.Equal("renamed/mine", placed.Name + "/" + placed.Settings);
            // The placed copy keeps its own name and settings, while the registered widget keeps
            // "s". Settings given at placement therefore belong to the view, not to the widget.
            Assert.Equal("s", RepositoryHelper.p_GetWidgetById(qw).Settings);

            // Resetting view 1 to defaults places three of the four registered widgets again.
            Assert.Equal(3, RepositoryHelper.p_ResetToDefaultWidgets(1).Columns.Sum(c => c.Widgets.Count));
        }
    }
}
