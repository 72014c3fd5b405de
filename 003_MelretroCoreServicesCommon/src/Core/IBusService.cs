/*
 * Declares the WCF REST contract for a central service covering alerts, invitations, roles,
 * product registration and upgrades, product instances, permissions, tags and users, plus version
 * and status queries. Each operation ties an HTTP verb and a UriTemplate to a method. Template
 * variables bind to parameters of the same name regardless of case. A remaining parameter is read
 * from the JSON request body. Operations that return void send the caller no data, only the HTTP
 * status or an error response. Batch deletes use PUT with a literal method=delete query, so the
 * items to remove can travel in the body.
 */
using System.IO;
using PluginCommon;
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ComponentModel;

namespace Melretro.CoreServices.Common.Core
{
    [ServiceContract]
    public interface IBusService
    {
        /// <summary>
        /// Name gives this operation the contract name Alerts instead of its C# name. The fixed
        /// /Alerts/all path keeps it apart from the filtered query on /Alerts.
        /// </summary>
        [OperationContract(AsyncPattern = false, Name = "Alerts")]
        [WebGet(UriTemplate = "/Alerts/all", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a filtered list of alerts")]
        Alerts GetAlerts();

        /// <summary>
        /// The whole Alerts object is the request body. POST on /Alerts shares its path with the
        /// filtered GET, and the verb decides which runs.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Alerts", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Register or un-delete an alert")]
        void CreateAlerts(Alerts alert);

        /// <summary>
        /// Name keeps this operation distinct from GetAlerts in the contract. productId is
        /// converted from query text to int, so a non-numeric value fails before the method runs.
        /// </summary>
        [OperationContract(AsyncPattern = false, Name = "FileteredAlerts")]
        [WebGet(UriTemplate = "/Alerts?productId={productId}&instance={instance}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a filtered list of all alerts")]
        Alerts GetFilteredAlerts(int productId = 0, string instance = null);

        /// <summary>
        /// EmailDetail is not named in the template, so it is read from the JSON body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/InviteUser", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Invite User")]
        void InviteUser(EmailDetail EmailDetail);

        #region Roles
        /// <summary>
        /// WebInvoke with Method GET acts like WebGet: there is no body, and every input must come
        /// from the URI, which here supplies none.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Roles", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get list of all roles")]
        Roles GetRoles();


        /// <summary>
        /// productid arrives as the raw path-segment text, not as a number.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/{productid}/Roles", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get list of roles for a product")]
        Roles GetRolesByProduct(string productid);

        /// <summary>
        /// Same path as GetRolesByProduct; only the verb differs. role comes from the body and
        /// productid from the path.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Products/{productid}/Roles", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Add a Role to a Product")]
        Roles CreateRole(Roles role, string productid);

        #endregion

        #region Products

        /// <summary>
        /// An empty UriTemplate maps to the service's base address. With a Stream parameter and
        /// Bare body style, WCF passes the raw request body unparsed, so no RequestFormat applies.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "", ResponseFormat = WebMessageFormat.Json)]
        [Description("Register a Product")]
        Product CreateProduct(System.IO.Stream data);

        /// <summary>
        /// Same raw-stream handling as CreateProduct, with productId taken from the last path
        /// segment.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/Upgrade/{productId}", ResponseFormat = WebMessageFormat.Json)]
        [Description("Upgrade a Product")]
        Product UpgradeProduct(System.IO.Stream data, string productId);

        /// <summary>
        /// loadable is converted from query text to bool, while shortname is passed on as text.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products?loadable={loadable}&shortname={shortname}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a list of all registered products. Default will return only loadable products")]
        Products GetProducts(bool loadable = true, string shortname = null);

        /// <summary>
        /// DELETE on the same path that UpdateProduct serves with PUT, so the verb alone picks the
        /// operation.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "DELETE", UriTemplate = "/Products/{productId}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Unregister a specific Product")]
        void UnRegisterProduct(string productId);


        /// <summary>
        /// productId comes from the path, and the body is read into an UpdateProduct object; the
        /// resulting Product is returned.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Products/{productId}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update Specific product")]
        Product UpdateProduct(string productId, UpdateProduct product);

        /// <summary>
        /// Configurations is read from the body. Nothing is returned, so success shows only as the
        /// HTTP status.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "Products/{productid}/SecurityConfigurations", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Assign Permission")]
        void AddSecurityConfigurations(string productid, Configurations configurations);

        

        #endregion

        #region Product Instances
        
        /// <summary>
        /// Although this path sits under /Products, its segment binds to instanceId, so callers
        /// pass an instance id there, not a product id.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/{instanceId}/ConnectionCredentials", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get the connection credentials of an instance of a product")]
        ConnectionCredentials GetConnectionCredentialsOfProductInstance(string instanceId);


        /// <summary>
        /// The template's lower-case names still bind to productName and instanceName because
        /// matching ignores case. version and instanceName come from the query string, not the
        /// path.
        /// </summary>
        [Description("Get a list of all instances of the products with the respective productname")]
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/{productname}?version={version}&instancename={instancename}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Products GetIntancesOfProduct(string productName, string version, string instanceName = null);

        /// <summary>
        /// All three keys are path segments here, so each must be present for this route to match.
        /// </summary>
        [Description("Get a product instance based on Product, Version and InstanceName")]
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/{productname}/version/{version}/Instances/{instancename}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Product GetProductInstance(string productName, string version, string instanceName);

        /// <summary>
        /// One segment shorter than GetProductInstance. This C# overload shares its name with the
        /// instance filter further down, which needs its own contract Name as a result.
        /// </summary>
        [Description("Get a list of products based on Product and Version")]
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/{productname}/version/{version}/Instances", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Products GetProductInstances(string productName, string version);

        /// <summary>
        /// The literal IsAvailable segment is matched before the {productname} variable in the same
        /// position. Query values bind by name, so the parameter order here does not matter. The
        /// answer reaches the caller only as HTTP status or an error response.
        /// </summary>
        [Description("Check if the instance name exists or not")]
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Products/IsAvailable?productname={productname}&instancename={instancename}&version={version}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void CheckIntancesOfProductExists(string productname, string version, string instancename);
        #endregion

        #region permission
        /// <summary>
        /// The Permission body carries everything; the path holds no id.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Permissions", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Assign Permission")]
        void AssignPermission(Permission permission);

        /// <summary>
        /// permission_id comes from the path and the new values from the Permission body.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Permissions/{permission_id}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update an Permission")]
        void UpdatePermission(Permission permission, string permission_id);

        /// <summary>
        /// Same path as UpdatePermission; DELETE selects revocation and needs no body.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "DELETE", UriTemplate = "/Permissions/{permission_id}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Delete Permission")]
        void RevokePermission(string permission_id);

        
        #endregion
        #region Service Methods
        /// <summary>
        /// Takes no input; the returned string is written as JSON because ResponseFormat is Json.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "GET", UriTemplate = "/Version", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get the version of this service")]
        string GetVersion();

        /// <summary>
        /// GET on /Status with no inputs, answered with a GetServiceStatusResponse object.
        /// </summary>
        [OperationContract()]
        [WebInvoke(Method = "GET", UriTemplate = "/Status", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get the status of this service")]
        GetServiceStatusResponse GetServiceStatus();

        #endregion Service Methods

        #region "Instances / Product Instances"
        /// <summary>
        /// Name gives this overload its own operation name. WCF requires unique operation names in
        /// a contract, so without it this would clash with the GetProductInstances above. All five
        /// filters, including managed, arrive as query text.
        /// </summary>
        [OperationContract(AsyncPattern = false, Name = "FileteredProductInstances")]
        [WebGet(UriTemplate = "/Instances?op={op}&name={name}&owner={owner}&location={location}&managed={managed}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a filtered list of all instances - discovered or managed")]
        ProductInstances GetProductInstances(string name, string owner, string location, string op, string managed);

        /// <summary>
        /// The whole batch travels in one body, and the call returns CreateInstanceResults rather
        /// than the created instances.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Instances", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Add a collection of instances")]
        CreateInstanceResults CreateInstances(CreateInstances instance);

        /// <summary>
        /// productid comes from the path and the instances to register from the body. The call
        /// returns them as ProductInstances.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Products/{productid}/RegisterInstances", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Register given instances for this product")]
        ProductInstances RegisterProductInstances(string productid, RegisterProductInstances registerproductinstances);

        /// <summary>
        /// instanceid is taken from the path; the void return carries no confirmation beyond the
        /// HTTP status.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "DELETE", UriTemplate = "/Instances/{instanceid}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Delete an unmanaged instance")]
        void DeleteUnmanagedInstance(string instanceid);




        #endregion

        #region "Tags"
        /// <summary>
        /// Plain GET on /Tags; POST on the same path adds tags.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebGet(UriTemplate = "/Tags", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get all tags defined - cross products")]
        Tags GetAllTags();

        /// <summary>
        /// All tags to add come in one Tags body.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Tags", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Add a mess of tags - cross products")]
        void AddTags(Tags requests);

        /// <summary>
        /// PUT with the literal query method=delete lets the tag list travel in the body. A PUT to
        /// /Tags without that literal does not match this route.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Tags?method=delete", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Delete a mess of tags - cross application")]
        void DeleteTags(Tags tags);

        /// <summary>
        /// tagname comes from the path and newname from the query string.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Tags/{tagname}?newname={newname}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Rename a tag")]
        void RenameTag(string tagname, string newname);
        #endregion

        #region Users

        /// <summary>
        /// GET on /Users with no query, returning every user.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Users", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a list of all users")]
        Users GetUsers();

        /// <summary>
        /// The query key is account, and its value binds to the username parameter.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Users?account={username}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a user based on name")]
        User GetUserForName(string username);

        /// <summary>
        /// /Users/{userid} is also the path for DeleteUser (DELETE) and UpdateUser (PUT), so the
        /// verb decides which runs.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Users/{userid}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Get a user for an id")]
        User GetUser(string userid);

        /// <summary>
        /// The CreateUser body carries the new user, and the stored User is returned.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Users", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Add a user to the system")]
        User CreateUser(CreateUser user);

        /// <summary>
        /// userid comes from the path; no body is needed.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "DELETE", UriTemplate = "/Users/{userid}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Delete a user from the system")]
        void DeleteUser(string userid);

        /// <summary>
        /// Batch form of DeleteUser, using the same method=delete PUT pattern as DeleteTags. The
        /// ids arrive in an IntIds body, while the single-user path carries its id as text.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Users?method=delete", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Delete users from the system")]
        void DeleteUsers(IntIds userids);

        /// <summary>
        /// userid comes from the path, and newname, isactive and email come from the query as text.
        /// sid is not in the template, so WCF reads it from the request body.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "PUT", UriTemplate = "/Users/{userid}?isactive={isactive}&email={email}&newname={newname}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update the active flag for a user")]
        void UpdateUser(string userid, string newname, string isactive, string email, string sid);

        /// <summary>
        /// POST on a sub-path of the user. user comes from the body as EditUser and userid from the
        /// path.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "POST", UriTemplate = "/Users/{userid}/Permissions", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update an Permissions and ")]
        void EditPermissions(EditUser user, string userid);

        /// <summary>
        /// The literal IsDashboardAdministrator segment is matched before the {userid} variable in
        /// GetUser's template. The URL names no user, and with no return value the answer is only
        /// the HTTP status or an error response.
        /// </summary>
        [OperationContract(AsyncPattern = false)]
        [WebInvoke(Method = "GET", UriTemplate = "/Users/IsDashboardAdministrator", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [Description("Update an Permissions and ")]
        void CheckIfUserIsDashboardAdministrator();

        #endregion
    }
}
