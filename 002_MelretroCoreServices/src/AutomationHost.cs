using System;
using Melretro.CoreServices.Authentication;
using Melretro.CoreServices.Repository.Repositories.PluginAuthentication;
using Melretro.CoreServices.Bus;
using PluginHVA;
using PluginHVA.PipelineSegments;
using System.Security.Principal;
using System.AddIn.Hosting;
using System.Xml.Serialization;
using PluginCommon;
using TracerX;

namespace Melretro.CoreServices
{
    /// <summary>
    /// Host class for the Add in to callback
    /// </summary>
    public class AutomationHost : HostObject
   {
        /// <summary>
        /// Every call the add-in makes is forwarded to one of these two services. The host keeps no
        /// other state.
        /// </summary>
        private BusService _service;
        private DashboardService _dashboard;

        private static readonly Logger LogX = Logger.GetLogger( "AutomationHost" );

        /// <summary>
        /// Productplugins creates one host per activated add-in, and all of them share the same bus
        /// and dashboard services.
        /// </summary>
        public AutomationHost( BusService service, DashboardService dashboard )
        {
            _service = service;
            _dashboard = dashboard;
        }

        /// <summary>
        /// Method to Add new product instances
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="instances">Instances</param>
        /// <param name="principal">User</param>
        public override CreateInstanceResults SynchronizeInstances(string productId, CreateInstances instances, IPrincipal principal)
       {
            // Every operation here except GetPrincipal starts with this check. Without a principal
            // the call is dropped and returns null, or nothing for void members, instead of
            // throwing.
            if (principal == null)
                return null;

           // This uses the same service call as CreateInstances below, and productId is not passed
           // on.
           return _service.CreateInstances( instances );
       }

        /// <summary>
        /// Method to Synchronize the Alerts
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="alerts">Alerts collection</param>
        /// <param name="principal">User</param>
        public override void SynchronizeAlerts(string productId, Alerts alerts, IPrincipal principal)
        {
            if (principal == null)
                return ;

            // Unlike CreateAlerts, this passes productId on to the service.
            _service.AlertSynchronization( productId, alerts );
        }

        /// <summary>
        /// Method to invoke Base service to add Configurations
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="configurations">datastore configurations</param>
        /// <param name="principal">Current User</param>
        public override void SynchronizeSecurity(string productId, Configurations configurations, IPrincipal principal)
        {
            if (principal == null)
                return ;
            _service.AddSecurityConfigurations(productId, configurations );
        }

        /// <summary>
        /// Method to get the identity
        /// </summary>
        /// <param name="header">header header for basic/SWT</param>
        public override IPrincipal GetPrincipal(string header)
        {
            var mgr = new CustomAuthenticationManager();
            // The scheme prefix is matched case-insensitively and includes its trailing space, so
            // "basic abc" matches but "BasicX abc" does not. header must not be null, because
            // StartsWith on a null string throws.
            if (header.StartsWith( "BASIC ", StringComparison.InvariantCultureIgnoreCase ))
            {
                return mgr.BasicAuthentication( header );
            }

            // Headers with the ICSToken scheme go to SWT validation instead of basic credentials.
            if (header.StartsWith( "ICSToken ", StringComparison.InvariantCultureIgnoreCase ))
            {
                return mgr.SwtAuthentication( header );
            }

            // Any other scheme, including an empty header, returns null rather than an error.
            return null;
        }

        /// <summary>
        /// Method to get the SQL Login Information
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="principal">USER Principal</param>
        public override ConnectionCredentials GetConnectionCredentialsOfProductInstance(string productId, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.GetConnectionCredentialsOfProductInstance( productId );
        }

        /// <summary>
        /// Method to insert the Alerts into the repository
        /// </summary>
        /// <param name="productId">Product Instance id</param>
        /// <param name="alert">alert collection</param>
        /// <param name="principal">Current user</param>
        public override void CreateAlerts(string productId, Alerts alert, IPrincipal principal)
        {
            if (principal == null)
                return ;

            _service.CreateAlerts( alert );
        }

        /// <summary>
        /// Method to get the Alerts based on the filters
        /// </summary>
        /// <param name="productId">PRoduct id</param>
        /// <param name="instance">Instance</param>
        /// <param name="principal">Currentuser</param>
        public override Alerts GetFilteredAlerts(int productId = 0, string instance = null, IPrincipal principal = null)
        {
            // principal defaults to null, so a call that leaves it out always gets null back. The
            // productId default of 0 and instance default of null are passed to the service
            // unchanged.
            if (principal == null)
                return null;
            
            return _service.GetFilteredAlerts( productId,instance  );
        }


        /// <summary>
        /// Method to Get the product instances based on the filters
        /// </summary>
        /// <param name="name">Instance Name</param>
        /// <param name="owner">Owner</param>
        /// <param name="location">Location</param>
        /// <param name="op">Operation</param>
        /// <param name="managed">managed(True/ False)</param>
        /// <param name="principal">User principal</param>
        public override ProductInstances GetProductInstances(string name, string owner, string location, string op, string managed, IPrincipal principal)
        {
            if (principal == null)
                return null;

            // The filter values are passed on as strings; managed is not parsed into a bool here.
            return _service.GetProductInstances( name,owner,location,op,managed );
        }

        /// <summary>
        /// Method to Create the instances
        /// </summary>
        /// <param name="instance">Data that requires to add</param>
        /// <param name="principal">USer</param>
        /// <returns>Created Product instances info</returns>
        public override CreateInstanceResults CreateInstances(CreateInstances instance, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.CreateInstances( instance );
        }

        /// <summary>
        /// Method to register a new product instance
        /// </summary>
        /// <param name="productid">Product id fro which we are registering instances</param>
        /// <param name="registerproductinstances">Instances needed to register</param>
        /// <param name="principal">User</param>
        /// <returns>Registered product instance id</returns>
        public override ProductInstances RegisterProductInstances(string productid, RegisterProductInstances registerproductinstances, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.RegisterProductInstances( productid, registerproductinstances );
        }

        /// <summary>
        /// Method to assign the permissions 
        /// </summary>
        /// <param name="productId">PRoduct id</param>
        /// <param name="permission">Permission that needs to apply on the instance</param>
        /// <param name="principal">User</param>
        public override void AssignPermission(string productId, Permission permission, IPrincipal principal)
        {
            if (principal == null)
                return ;

            // productId is not forwarded; the service receives only the permission.
            _service.AssignPermission( permission );
        }

        /// <summary>
        /// Method to update Permissions
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="permission">Permission</param>
        /// <param name="permission_id">Permission if</param>
        /// <param name="principal">User</param>
        public override void UpdatePermission(string productId, Permission permission, string permission_id, IPrincipal principal)
        {
            if (principal == null)
                return ;

            // The id to update travels separately from the permission body.
            _service.UpdatePermission( permission, permission_id );
        }

        /// <summary>
        /// METhod to Revoke the permissions
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="permission_id">Permission id</param>
        /// <param name="principal">User</param>
        public override void RevokePermission(string productId, string permission_id, IPrincipal principal)
        {
            if (principal == null)
                return ;

            _service.RevokePermission( permission_id );
        }

        /// <summary>
        /// METhod to get roles
        /// </summary>
        /// <param name="principal">User</param>
        /// <returns>Roles</returns>
        public override Roles GetRoles( IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.GetRoles();
        }

        /// <summary>
        /// Method to get the users collection in the repository
        /// </summary>
        /// <param name="principal">User</param>
        /// <returns>Users</returns>
        public override Users GetUsers( IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.GetUsers();
        }

        /// <summary>
        /// Method to get the userdetails based on the user name
        /// </summary>
        /// <param name="username">USer name</param>
        /// <param name="principal">USer</param>
        /// <returns>User information</returns>
        public override User GetUserForName(string username, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.GetUserForName( username );
        }

        /// <summary>
        /// Method to Get the users details
        /// </summary>
        /// <param name="userid">USer id</param>
        /// <param name="principal">USer</param>
        /// <returns>User information</returns>
        public override User GetUser(string userid, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.GetUser( userid );
        }

        /// <summary>
        /// Method to Create Users
        /// </summary>
        /// <param name="user">USer to be created</param>
        /// <param name="principal">User</param>
        /// <returns>Created user</returns>
        public override User CreateUser(CreateUser user, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _service.CreateUser( user );
        }

        /// <summary>
        /// Method to Delete user
        /// </summary>
        /// <param name="userid">User id</param>
        /// <param name="principal">User</param>
        public override void DeleteUser(string userid, IPrincipal principal)
        {
            if (principal == null)
                return ;

            _service.DeleteUser( userid );
        }

        /// <summary>
        /// Method to DeleteUsers
        /// </summary>
        /// <param name="userids">Users to be deleted</param>
        /// <param name="principal">USers</param>
        public override void DeleteUsers(IntIds userids, IPrincipal principal)
        {
            if (principal == null)
                return ;

            _service.DeleteUsers( userids );
        }

        /// <summary>
        /// Method to update the User
        /// </summary>
        /// <param name="userid">User id</param>
        /// <param name="newname">User Name</param>
        /// <param name="isactive">Active(true/false)</param>
        /// <param name="email">Email id</param>
        /// <param name="sid">SID</param>
        /// <param name="principal">USer</param>
        public override void UpdateUser(string userid, string newname,string isactive,string email, string sid, IPrincipal principal)
        {
            if (principal == null)
                return ;

            // isactive stays a string here and is handed to the service unparsed.
            _service.UpdateUser( userid, newname, isactive, email, sid );
        }

        /// <summary>
        /// Method to Edit User Permissions based on Role
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="userid">User id</param>
        /// <param name="principal">Current User</param>
        public override void EditUser(EditUser user, string userid, IPrincipal principal)
        {
            if (principal == null)
                return ;

            // EditUser maps to the service's permission edit, not to a user-details update.
            _service.EditPermissions( user, userid );
        }

        #region dashboard related methods

        /// <summary>
        /// Method to get the widgets on dashboard
        /// </summary>
        /// <param name="principal">User</param>
        /// <returns>DashboardWidgets</returns>
        public override DashboardWidgets GetWidgets( IPrincipal principal)
        {
            if (principal == null)
                return null;

            // The whole widget list is returned, without filtering by product.
            return _dashboard.GetWidgets();
        }

        /// <summary>
        /// Method to Get the Widget based on widget id
        /// </summary>
        /// <param name="widgetid">Widget id</param>
        /// <param name="principal">User</param>
        /// <returns>Dashboard Widget information</returns>
        public override DashboardWidget GetWidget(string widgetid, IPrincipal principal)
        {
            if (principal == null)
                return null;

            return _dashboard.GetWidget( widgetid );
        }

        /// <summary>
        /// Dashboard usage
        /// Method to Add Widgets 
        /// </summary>
        /// <param name="productID">Product id</param>
        /// <param name="widgets">Widgets</param>
        /// <param name="principal">User</param>
        /// <returns>Added Widgets</returns>
        public override DashboardWidgets AddWidgets(string productID, Widgets widgets, IPrincipal principal)
        {
            if (principal == null)
                return null;

            // The product's current widgets are read first, so the count check below can compare
            // against them.
            DashboardWidgets instanceWidgets = _dashboard.GetWidgetsByProduct( productID );
            // Widgets are added only while the product has fewer stored widgets than the request
            // carries. With 3 stored and 5 requested the call goes through; with 5 stored and 5
            // requested it returns null. When it goes through, the full request is passed on, not
            // just the difference.
            if (instanceWidgets.Count >= widgets.Count)
                return null;

           return _dashboard.AddWidgets( productID, widgets );
        }

        /// <summary>
        /// Method to update the Widget Configuration
        /// </summary>
        /// <param name="productID">PRoduct id</param>
        /// <param name="widgetID">Widget id</param>
        /// <param name="widget">Updated Widget data</param>
        /// <param name="principal">User</param>
        /// <returns>Updated Widget data</returns>
        public override Widget UpdateWidgetConfiguration(string productID, string widgetID, UpdateWidget widget, IPrincipal principal)
        {
            if (principal == null)
                return null;

            // productID, widgetID and the update body all go straight to the dashboard service.
            return _dashboard.UpdateWidgetConfiguration(productID, widgetID, widget);
        }


        #endregion
    }
}
