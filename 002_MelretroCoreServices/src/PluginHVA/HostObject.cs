/*
 * Declares, as abstract members only, the callbacks a host hands an add-in through
 * IPlugin.Initialize; a concrete host subclass supplies the behaviour. The calls fall into product
 * synchronization, alerts, instances, permissions and roles, users, and dashboard widgets. All of
 * them but GetPrincipal take an IPrincipal as their last parameter.
 */
using System.Security.Principal;
using PluginCommon;

namespace PluginHVA.PipelineSegments
{
    /// <summary>
    /// The callbacks the host offers an add-in. Each takes the principal the add-in acts for (see GetPrincipal);
    /// the host refuses calls without one.
    /// </summary>
    public abstract class HostObject
    {
        /// <summary>
        /// Yields a principal from a header string; that principal is what an add-in then passes to
        /// the other callbacks.
        /// </summary>
        public abstract IPrincipal GetPrincipal(string header);

        /// <summary>
        /// Product ids travel as strings in the synchronization, credential, permission and widget
        /// callbacks, while GetFilteredAlerts takes an int.
        /// </summary>
        public abstract CreateInstanceResults SynchronizeInstances(string productId, CreateInstances instances, IPrincipal principal);
        public abstract void SynchronizeAlerts(string productId, Alerts alerts, IPrincipal principal);
        public abstract void SynchronizeSecurity(string productId, Configurations configurations, IPrincipal principal);
        public abstract ConnectionCredentials GetConnectionCredentialsOfProductInstance(string productId, IPrincipal principal);

        public abstract void CreateAlerts(string productId, Alerts alert, IPrincipal principal);
        /// <summary>
        /// Every parameter has a default, so an add-in may call this with no arguments; productId 0
        /// and instance null are the values the repository's GetFilteredAlerts treats as no filter.
        /// </summary>
        public abstract Alerts GetFilteredAlerts(int productId = 0, string instance = null, IPrincipal principal = null);

        public abstract ProductInstances GetProductInstances(string name, string owner, string location, string op, string managed, IPrincipal principal);
        public abstract CreateInstanceResults CreateInstances(CreateInstances instance, IPrincipal principal);
        public abstract ProductInstances RegisterProductInstances(string productid, RegisterProductInstances registerproductinstances, IPrincipal principal);

        public abstract void AssignPermission(string productId, Permission permission, IPrincipal principal);
        /// <summary>
        /// UpdatePermission and RevokePermission identify the permission by its string id, while
        /// AssignPermission passes only the Permission payload.
        /// </summary>
        public abstract void UpdatePermission(string productId, Permission permission, string permission_id, IPrincipal principal);
        public abstract void RevokePermission(string productId, string permission_id, IPrincipal principal);
        public abstract Roles GetRoles(IPrincipal principal);

        public abstract Users GetUsers(IPrincipal principal);
        public abstract User GetUserForName(string username, IPrincipal principal);
        public abstract User GetUser(string userid, IPrincipal principal);
        public abstract User CreateUser(CreateUser user, IPrincipal principal);
        public abstract void DeleteUser(string userid, IPrincipal principal);
        public abstract void DeleteUsers(IntIds userids, IPrincipal principal);
        /// <summary>
        /// UpdateUser takes each setting as a separate string, isactive included, whereas EditUser
        /// takes them bundled in an EditUser object.
        /// </summary>
        public abstract void UpdateUser(string userid, string newname, string isactive, string email, string sid, IPrincipal principal);
        public abstract void EditUser(EditUser user, string userid, IPrincipal principal);

        public abstract DashboardWidgets GetWidgets(IPrincipal principal);
        public abstract DashboardWidget GetWidget(string widgetid, IPrincipal principal);
        public abstract DashboardWidgets AddWidgets(string productID, Widgets widgets, IPrincipal principal);
        public abstract Widget UpdateWidgetConfiguration(string productID, string widgetID, UpdateWidget widget, IPrincipal principal);
    }
}
