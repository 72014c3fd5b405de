/*
 * Implements the bus web service operations on one shared instance, because the service behavior
 * is InstanceContextMode.Single, so a single object and its static logger serve every request.
 * Most methods turn route strings into integer ids, reject bad input with HTTP fault exceptions
 * and then pass the work to RepositoryHelper. Registering or upgrading a product takes a multipart
 * upload and saves and extracts the package under the application base directory. It then writes
 * the repository record, starts the plugin add-ins and restarts the web app Windows service. User,
 * permission, tag, alert and instance calls follow the same parse, validate and delegate pattern,
 * and user changes are also reported to DataSyncHelper. The service status report combines the
 * assembly version with a probe of the repository database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Sockets;
using System.Net;

using Melretro.CoreServices.Authentication;
using Melretro.CoreServices.Common;
using Melretro.CoreServices.Common.Core;
using Melretro.CoreServices.Helpers;
using Melretro.CoreServices.Properties;
using PluginCommon;
using TracerX;
using UserPrincipal = PluginCommon.Authentication.UserPrincipal;
using Configuration = PluginCommon.Configuration;
using System.ServiceModel.Web;
using Melretro.CoreServices.Repository;
using System.Data.SqlClient;
using Melretro.CoreServices.Repository.Helpers;

namespace Melretro.CoreServices.Bus
{
    /// <summary>
    /// BusService class is the entry point for all the SM Bus Operations.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class BusService : IBusService
    {
        /// <summary>
        /// Static logger shared by every call. With the single-instance behavior, concurrent
        /// requests all write through this one logger.
        /// </summary>
        private static readonly Logger LogX = Logger.GetLogger("BusService");

        
        public Alerts GetAlerts()
        {
            // Returns whatever the repository helper gives back, without filtering or checks here.
            return RepositoryHelper.GetAlerts();
        }

        /// <summary>
        /// The defaults of 0 and null are passed to the repository unchanged, so the filter meaning
        /// of "no product" or "no instance" is decided there.
        /// </summary>
        public Alerts GetFilteredAlerts(int productId = 0, string instance = null)
        {
            return RepositoryHelper.GetFilteredAlerts(productId, instance);
        }

        public void CreateAlerts(Alerts alerts)
        {
            // Alerts are stored one at a time with no validation or deduplication in this method.
            // An exception part way through leaves the alerts already created in place.
            foreach (var alert in alerts)
            {
                RepositoryHelper.CreateAlert(alert);
            }
        }

        //PM APIS
        public void AlertSynchronization(string ProductId, Alerts alerts)
        {
            // The product id arrives as route text. Anything int.TryParse rejects, such as "abc",
            // an empty string or a number above int.MaxValue, becomes a 400 before the repository
            // is touched.
            int intProductId;
            if (!int.TryParse(ProductId, out intProductId))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            try
            {
                // The product's existing alerts are removed first, so the incoming list replaces
                // them rather than merging. For example, 3 stored alerts and 2 incoming ones leave
                // exactly those 2 afterwards, and an empty list leaves none.
                RepositoryHelper.ClearAlertsForAGivenProduct(intProductId);

                foreach (var alert in alerts)
                {
                    alert.ProductId = intProductId; // to make sure client doesnot have access to assign ProductId from HTTP
                    RepositoryHelper.CreateAlert(alert);
                }
            }

            catch (Exception ex)
            {
                // The failure is logged with its message only and then rethrown unchanged. Alerts
                // already cleared or created before the failure stay as they are.
                LogX.ErrorFormat("Exception Raised In Alerts Synchronization API: {0} ", ex.Message);
                throw;
            }
        }

        //New APIs
        public void InviteUser(EmailDetail EmailDetail)
        {
            using (LogX.InfoCall("InviteUser"))
            {
                // Declared outside the try so that only building the settings is wrapped, while
                // sending the mail below runs outside it.
                EMailHelper email;
                try
                {
                    // The caller's email details become the base settings dictionary, and the SMTP
                    // server, port, SSL flag, account, encrypted password and footer are added
                    // from fixed constants.
                    var parameters = EmailDetail.ToEmailSettings();
                    parameters.Add("SmtpServerName", Constants.SmtpServerName);
                    parameters.Add("SmtpServerPort", Constants.SmtpServerPort);
                    parameters.Add("UseSSL", Constants.UseSSL);
                    parameters.Add("UserName", Constants.EmailUserName);
                    parameters.Add("EncryptedPassword", Constants.EmailPassword);
                    parameters.Add("Footer", "Melretro-Dashboard");

                    var settings = new EmailSettings(parameters);
                    email = new EMailHelper(settings);
                }
                catch (Exception ex)
                {
                    // Any failure while building the settings or the helper is replaced by a plain
                    // Exception carrying only the original message prefixed with the configuration
                    // notice, so the original exception type and stack are not kept.
                    string msg = "Invalid email configuration: " + ex.Message;
                    throw new Exception(msg);
                }

                // Sending runs outside the try above, so SMTP errors reach the caller unchanged.
                // The message body is the configured template, with the invite's WebURL put in as
                // argument {0}.
                email.SendEMail(Settings.Default.EmailSubject,
                string.Format(Settings.Default.EmailMessage, EmailDetail.WebURL));
            }
        }


        //CWF Roles

        public Roles GetRoles()
        {
            // A null result from the repository becomes 404. An empty but non-null Roles
            // collection is still returned as-is.
            Roles roles = RepositoryHelper.GetRoles();
            if (roles == null)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.NotFound);
            }
            return roles;
        }

        public Roles GetRolesByProduct(string productid)
        {
            // Only a FormatException from int.Parse becomes a 400 here. A parsed value of zero or
            // below is rejected next, so "0" and "-3" both give 400 while "7" goes through.
            int product_id;
            try
            {
                product_id = int.Parse(productid);
            }
            catch (FormatException)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            // Product ids must be positive, so zero and negative ids never reach the repository.
            if (product_id <= 0)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            return RepositoryHelper.GetRoles(product_id);
        }

        public Roles CreateRole(Roles createRoles, string productid)
        {
            // Uses the same parsing rules as GetRolesByProduct: non-numeric text and ids of zero
            // or below give 400 before the role is created for that product.
            int product_id;
            try
            {
                product_id = int.Parse(productid);
            }
            catch (FormatException)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            if (product_id <= 0)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            return RepositoryHelper.CreateRole(createRoles, product_id);
        }


        public string GetVersion()
        {
            // The logging scope wraps the call, so entering and leaving GetVersion is traced.
            using (LogX.InfoCall("GetVersion"))
            {
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        public GetServiceStatusResponse GetServiceStatus()
        {
            GetServiceStatusResponse status = new GetServiceStatusResponse();
            status.Version = GetVersion();
            // The service starts out as runnable. The only thing that clears the flag below is a
            // non-null repository status.
            status.CanRun = true; 
            status.ServiceStatuses = new List<ServiceStatus>();

            // GetRepositoryStatus returns null only for a Connected repository, so any entry in
            // ServiceStatuses means the repository is not usable and CanRun becomes false.
            ServiceStatus repositoryStatus = GetRepositoryStatus();
            if (repositoryStatus != null)
            {
                status.ServiceStatuses.Add(repositoryStatus);
                status.CanRun = false;
            }
            return status;
        }


        private ServiceStatus GetRepositoryStatus()
        {
            using (LogX.DebugCall("GetRepositoryStatus()"))
            {
                // Starts from the manager's last known connection status. This value is used as-is
                // only if the probe below throws nothing and then updates it.
                RepositoryConnectionStatus status = RepositoryManager.RepositoryConnectionStatus;
                Exception exception = null;
                try
                {
                    LogX.Debug("GetRepositoryDatabaseState");
                    // Probes the database state with a limit of 15 (seconds, matching the
                    // connection timeout below). A null result or an offline state is turned into
                    // an exception so that the catch block decides the final status.
                    DatabaseState dbState = RepositoryManager.GetRepositoryDatabaseState(15);
                    if (dbState == null)
                    {
                        // The message depends on whether the repository manager has finished
                        // initializing. The resulting status is the same either way unless the
                        // exception carries its own.
                        if (RepositoryManager.Initialized)
                        {
                            throw new ApplicationException("The repository database is not available.");
                        }
                        else
                        {
                            throw new ApplicationException("The repository database is being initialized.");
                        }
                    }
                    if (!dbState.Online)
                    {
                        if (RepositoryManager.Initialized)
                        {
                            throw new ApplicationException(string.Format("The repository database is {0}.", dbState.StateDescription));
                        }
                        else
                        {
                            throw new ApplicationException("The repository database has been created and is being initialized.");
                        }
                    }

                    // Database is online. Open a connection, get its version.
                    using (Npgsql.NpgsqlConnection connection = RepositoryManager.OpenConnection(TimeSpan.FromSeconds(15)))
                    {
                        string version = RepositoryManager.f_GetRepositoryVersion();
                        LogX.Debug("GetServiceStatus.f_GetRepositoryVersion = " + version);
                        // The status is re-read after a successful probe, so the manager's current
                        // value, normally Connected, decides the result.
                        status = RepositoryManager.RepositoryConnectionStatus;
                    }
                }
                catch (Exception ex)
                {
                    // A repository connection exception carries its own status, such as
                    // IncompatibleVersion or LicenseExpired. Every other failure, including the
                    // ApplicationExceptions above, maps to RepositoryUnavailable.
                    RepositoryConnectionException reEx = ex as RepositoryConnectionException;
                    if (reEx != null)
                    {
                        status = reEx.ErrorStatus;
                    }
                    else
                    {
                        status = RepositoryConnectionStatus.RepositoryUnavailable;
                    }
                    // The exception is kept so that the ServiceStatus built below can report why
                    // the repository is unavailable.
                    exception = ex;
                    ExceptionLogger.Log(LogX, "GetServiceStatus() Repository Exception!", ex);
                }

                // Maps the connection status to a service state: initializing becomes Starting, an
                // incompatible version becomes Upgrading and an expired license becomes
                // LicenseExpired. Connected gives null, meaning healthy, and anything else is
                // reported as RepositoryUnavailable.
                switch (status)
                {
                    case RepositoryConnectionStatus.AlreadyInitializing:
                        return new ServiceStatus(ServiceState.Starting, exception);
                    case RepositoryConnectionStatus.Connected:
                        return null;
                    case RepositoryConnectionStatus.IncompatibleVersion:
                        return new ServiceStatus(ServiceState.Upgrading, exception);
                    case RepositoryConnectionStatus.LicenseExpired:
                        return new ServiceStatus(ServiceState.LicenseExpired, exception);
                    default:
                        return new ServiceStatus(ServiceState.RepositoryUnavailable, exception);
                }
            }
        }


        public Product UpdateProduct(string productId, UpdateProduct product)
        {
            try
            {
                // The product and user are taken from the current web request context. The
                // overload below does the work, so it can also be called with an explicitly
                // supplied user.
                Product cwfProduct = WebHelper.GetCWFProduct();
                UserPrincipal user = WebHelper.GetUserFromContext();
                return UpdateProduct(productId, product, user, cwfProduct);
            }
            catch (UnauthorizedAccessException)
            {

                unauthorized();
                return null;
            }
        }

        public Product UpdateProduct(string productId, UpdateProduct product, UserPrincipal user, Product requestingProduct)
        {
            if (user == null)
            {
                // Without an authenticated user the update is refused before any repository
                // access.
                throw new UnauthorizedAccessException();
            }
            // Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for a null
            // string, so an id of 0 depends on the lookup below returning null.
            int id = Convert.ToInt32(productId);
            Product cwfProduct = RepositoryHelper.GetProduct(id);
            if (cwfProduct == null)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }

            // When the caller leaves the password out, the stored encrypted password is decrypted
            // and used, so the credential check below still runs against the product's current
            // password.
            if (product.ConnectionPassword == null)
            {
                product.ConnectionPassword = EncryptionHelper.QuickDecrypt(cwfProduct.ConnectionPassword);
            }

            // ValidateConnectionCredentials returns null for credentials that fail with a
            // Win32Exception, and that null is reported as a 400 with the message "Invalid
            // Connection Credentials".
            IPrincipal connectionCredentials = ValidateConnectionCredentials(product.ConnectionUser, product.ConnectionPassword);
            
            if (connectionCredentials == null)
            {
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid Connection Credentials");
            }
            if (cwfProduct == null)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            else
            {
                Products cwfProducts = RepositoryHelper.GetProducts(false);
                // The stored instance name is lowercased before the comparison. When no new
                // instance name is supplied, that lowercased name is used, so the duplicate search
                // finds the product itself, and that match is allowed.
                cwfProduct.InstanceName = cwfProduct.InstanceName.ToLower();
                if (product.InstanceName == null)
                {
                    product.InstanceName = cwfProduct.InstanceName;
                }
                // Looks for any product with the same name and version as the stored one and the
                // requested instance name. For example, renaming instance "a" of product 5 to "b"
                // fails if product 7 already has that name, version and instance "b".
                Product existingproduct =
                    cwfProducts.Find(
                        delegate(Product a) { return (a.Name.Equals(cwfProduct.Name) && a.InstanceName.Equals(product.InstanceName) && a.Version.Equals(cwfProduct.Version)); });
                // A match is a conflict only when it is a different product id. Matching the
                // product being updated is the normal case when the instance name is unchanged.
                if (existingproduct != null && existingproduct.Id != cwfProduct.Id)
                {
                    throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Product Instance already Exists");
                }
                // The repository update returns the refreshed product, and that refreshed product,
                // not the incoming request object, is what the caller receives.
                cwfProduct = RepositoryHelper.UpdateProduct(id, product);
                string connectionPassword = EncryptionHelper.QuickDecrypt(cwfProduct.ConnectionPassword) ?? Constants.ServiceAdminPassword;
                string connectionUser = cwfProduct.ConnectionUser ?? Constants.ServiceAdminAccount;
                LogX.InfoFormat("Updated the Product having product Id: {0}", id);
                return cwfProduct;
            }
        }

        private void unauthorized()
        {
            // Sends the forbidden response through the current web context. The caller then
            // returns null.
            WebHelper.SendForbidden();
        }

       
        public Products GetProducts(bool loadableOnly, string name)
        {
            // The name is passed as the second repository argument and the third is left null.
            // CheckIntancesOfProductExists instead passes a product name as the third argument.
            return RepositoryHelper.GetProducts(loadableOnly, name, null);
        }

        /// <summary>
        /// Used to get the Connection Credentials when Product Instance Id is Known
        /// </summary>
        /// <param name="instanceId">Product Instance Id</param>
        /// <returns>Connection Credentials(User Name and Password)</returns>
        public ConnectionCredentials GetConnectionCredentialsOfProductInstance(string instanceId)
        {
            // Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
            // The parsed id is passed on without range checks.
            int productId = Convert.ToInt32(instanceId);
            return RepositoryHelper.GetConnectionCredentialsOfProductInstance(productId);
        }

        /// <summary>
        /// Used to retrieve all or certain instances of a product
        /// </summary>
        /// <param name="productName">Name of the product</param>
        /// <param name="version">Version number of Product</param>
        /// <param name="instanceName">if <null> Method will return all instances of the product, else a specific instance</param>
        /// <returns>An instance or Multiple instances depending on the value of <InstanceName> parameter</returns>
        public Products GetIntancesOfProduct(string productName, string version, string instanceName)
        {
            // Starts from an empty collection so that the specific-instance path returns an empty
            // list, not null, when no match is found.
            Products products = new Products();
            if (instanceName == null)
            {
                // A null instance name means all instances of the given name and version, and the
                // repository's collection replaces the empty one.
                products = GetProductInstances(productName, version);
            }
            else
            {
                // Looks up the single instance. When it exists, the result is a one-element
                // collection.
                Product product = GetProductInstance(productName, version, instanceName);
                if (product != null)
                {
                    products.Add(GetProductInstance(productName, version, instanceName));
                }
                else
                {
                    return products;
                }
            }
            return products;
        }

        /// <summary>
        /// Returns a Specific Instance of a Product with 3 parameters
        /// </summary>
        /// <param name="productName">Name of the product</param>
        /// <param name="version">Version Number of Product</param>
        /// <param name="instanceName">Name of the Instance</param>
        /// <returns>Product</returns>
        public Product GetProductInstance(string productName, string version, string instanceName)
        {
            // Reorders the arguments to the repository's order of name, instance and version.
            return RepositoryHelper.GetProduct(productName, instanceName, version);
        }

        /// <summary>
        /// Returns all instances of a product with its name and version number
        /// </summary>
        /// <param name="productName">Name of the product</param>
        /// <param name="version">Version Number of the product</param>
        /// <returns>List of products</returns>
        public Products GetProductInstances(string productName, string version)
        {
            // Returns every instance that the repository holds for the name and version pair.
            return RepositoryHelper.GetIntancesOfProduct(productName, version);
        }

        
        
        public string UpdateJarFile(string jarFile)
        {
            // Only builds the path of the jar file under the application's ProductPlugins\Jars
            // folder and does not touch the file. For example, "a.jar" gives
            // <base>\ProductPlugins\Jars\a.jar.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins", "Jars", jarFile);
        }

        public IPrincipal ValidateConnectionCredentials(string connectionUser, string connectionPassword)
        {
            // A new authentication manager is created for each check, so no validation state is
            // kept between calls.
            CustomAuthenticationManager auth = new CustomAuthenticationManager();
            IPrincipal user = null;
            try
            {
                user = auth.Validate(connectionUser, connectionPassword);
            }
            catch (Win32Exception)
            {
                LogX.Info("Invalid Connection Credentials");
            }
            catch (Exception ex)
            {
                LogX.ErrorFormat("Unable To Validate the Connection Credentials: {0}", ex.Message);
                throw;
            }
            return user;
        }

        public Product UpgradeProduct(Stream data, string productId)
        {
            // The product must already exist. An unknown id gives a 400 with the message "Invalid
            // Product Id" before the upload stream is read.
            int id = Convert.ToInt32(productId);
            Product existingProduct = RepositoryHelper.GetProduct(id);
            if (existingProduct == null)
            {
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid Product Id");
            }
            // Parses the multipart body and expects the file under the form field "product".
            // Success, the file name, content, content type and the remaining form parameters all
            // come from this parser.
            HttpMultipartParser parser = new HttpMultipartParser(data, "product");
            try
            {
                if (parser.Success)
                {
                    // A part without a file name is rejected, because the file name is used both
                    // as the save path and as the extraction target.
                    if (parser.Filename == null)
                    {
                        LogX.Info("Invalid File Name");
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid File Name");

                    }
                    // Saves and extracts the uploaded package, then removes the zip's directory.
                    // SaveZipFile rejects names that resolve outside the base directory.
                    SaveZipFile(parser.Filename, parser.ContentType, parser.FileContents);
                    DirectoryOperations.DeleteZipDirectory(parser.Filename);
                    //WCF call to deactivte the tokens
                    Productplugins.Instance.DeactivateToken(Convert.ToString(existingProduct.Id), existingProduct.Name, existingProduct.Version);
                    Product updatedProduct;
                    // The add-in folder is named by the existing product's name and version, for
                    // example ProductPlugins\AddIns\Name-1.0. Its tokens are deactivated and the
                    // folder is deleted before the new parameters are read.
                    string[] parts = {AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins\\AddIns\\", existingProduct.Name + "-" + existingProduct.Version};
                    //Delete The plugin Folder
                    DirectoryOperations.DeleteDirectory(Path.Combine(parts));
                    UpgradeProduct upgradeProduct;
                    try
                    {
                        // Each value is read from the form by its lowercase key. Any failure while
                        // reading or constructing them is reported as a 400 with the message
                        // "Stream has invalid keys".
                        upgradeProduct = new UpgradeProduct(parser.Parameters["name"],
                            parser.Parameters["shortname"],
                            parser.Parameters["version"],
                            UpdateJarFile(parser.Parameters["jarfile"]),
                            parser.Parameters["description"], 
                            parser.Parameters["defaultpage"],
                            parser.Parameters["restfile"]);
                    }
                    catch (Exception)
                    {
                        LogX.Info("Stream has invalid keys");
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest,
                            "Stream has invalid keys");
                    }
                    // The repository record is upgraded in place under the same id before the
                    // add-ins are started.
                    updatedProduct = RepositoryHelper.UpgradeProduct(upgradeProduct,id);
                    //WCF call to start the plugins
                    try
                    {
                        // All add-ins are restarted, not only the upgraded product's. A failure
                        // here is reported as a 400 even though the repository has already been
                        // upgraded.
                        Productplugins.Instance.StartAddIns();
                    }
                    catch (Exception)
                    {
                        LogX.Info("Unable to Start AddIns");
                        
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest,
                        "Unable to Start AddIns");
                    }
                    // Restarting the web app service logs its own failures and never throws, so
                    // the upgraded product is returned even when the restart did not complete.
                    RestartWebApplicationService();
                    return updatedProduct;
                }
                
                else
                {
                    LogX.Info("Unable to parse the stream");
                    throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest,
                            "Unable to parse the stream");
                }


            }
            catch (CoreWebFaultException)
            {
                throw ;
            }
            
            catch (Exception ex)
            {
                // Other exceptions, such as a FormatException from the id conversion inside the
                // try or I/O errors, are logged with their message and rethrown.
                LogX.ErrorFormat("Error while Upgrading the Product: {0}", ex.Message);
                throw;
            }
            return null;
        }

        
        public Product CreateProduct(Stream stream)
        {
            // Same multipart contract as the upgrade: the package comes in the "product" field and
            // the registration values come in as form parameters.
            HttpMultipartParser parser = new HttpMultipartParser(stream, "product");
            try
            {
                if (parser.Success)
                {
                    // The connection user is lowercased first, so both the credential check and
                    // the stored record use the lowercase account. A missing key fails here and
                    // reaches the generic catch.
                    parser.Parameters["connectionuser"] = parser.Parameters["connectionuser"].ToLower();

                    Product product = null;
                    if (parser.Filename == null)
                    {
                        LogX.Info("Invalid File Name");
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid File Name");

                    }
                    // The package is saved and extracted before the credentials and form values
                    // are checked, so the files are already in place when those checks run.
                    SaveZipFile(parser.Filename, parser.ContentType, parser.FileContents);
                    DirectoryOperations.DeleteZipDirectory(parser.Filename);
                    // Credentials are checked against the authentication manager. A null principal
                    // means they failed and stops the registration with a 400.
                    IPrincipal principal =
                        ValidateConnectionCredentials(parser.Parameters["connectionuser"],
                        parser.Parameters["connectionpassword"]);

                    if (principal == null)
                    {
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid Connection Credentials");
                    }

                    CreateProduct createProduct;
                    try
                    {
                        // The registration time is the current UTC time and the jar path is built
                        // under ProductPlugins\Jars. Any failure reading the form values is
                        // reported as a 400 together with the original message.
                        createProduct = new CreateProduct(parser.Parameters["name"],
                            parser.Parameters["instancename"],
                            parser.Parameters["shortname"],
                            parser.Parameters["version"],
                            parser.Parameters["registeringuser"],
                            DateTime.UtcNow,
                            parser.Parameters["location"],
                            parser.Parameters["connectionuser"],
                            parser.Parameters["connectionpassword"],
                            parser.Parameters["status"],
                            parser.Parameters["resturl"],
                            parser.Parameters["weburl"],
                            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins", "Jars", parser.Parameters["jarfile"]),
                            parser.Parameters["description"],
                            parser.Parameters["defaultpage"],
                            parser.Parameters["restfile"]);
                        
                    }
                    catch (Exception exception)
                    {
                        LogX.ErrorFormat("Error while Parsing Parameters: {0}", exception.Message);
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest,
                            string.Format("Error while Parsing Parameters: {0}", exception.Message));
                    }
                    // Runs two checks in order: instance name format and name reuse for the
                    // product name in CheckIntancesOfProductExists, then the exact name, instance
                    // and version match in CreateProduct.
                    CheckIntancesOfProductExists(createProduct.Name, createProduct.Version, createProduct.InstanceName);
                    product = CreateProduct(createProduct);
                    try
                    {
                        // Only the add-ins for the newly created product are started here. A
                        // failure gives a 400 after the repository record already exists.
                        Productplugins.Instance.StartAddIns(product);
                        
                    }
                    catch (Exception)
                    {
                        LogX.Info("Unable to Start the AddIns");
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest,
                        "Unable to Start the AddIns");
                    }
                    // The web app service is restarted last. Restart failures are logged and do
                    // not stop the product from being returned.
                    RestartWebApplicationService();
                    return product;
                }
                
                else
                {
                    LogX.Info("Unable to parse the stream");
                    throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest,
                            "Unable to parse the stream");

                }

            }
            catch (CoreWebFaultException)
            {
                throw;
            }
            
            catch (Exception exception)
            {
                LogX.ErrorFormat("Error during registration of product: {0}", exception.Message);
                throw;
            }
        }

        public Product CreateProduct(CreateProduct product)
        {
            // Loads every product and checks in memory that no product already has the same name,
            // instance name and version.
            Products products = RepositoryHelper.GetProducts(false);
            //Check if there are any insatnces that exist
            try
            {
                Product exists = products.Find(delegate(Product a) { return (a.Name.Equals(product.Name) && a.InstanceName.Equals(product.InstanceName) && a.Version.Equals(product.Version)); });
                if (exists != null)
                {
                    // This fault is caught by the catch just below and replaced by a
                    // CoreWebFaultException with the message "Product Instance already Exists".
                    // Any other failure during the search is reported with the same message.
                    throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
                }

            }
            catch (Exception exception)
            {
                LogX.ErrorFormat("Error during registration of product instance: {0}", exception.Message);
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Product Instance already Exists");
            }

            // Reached only when no name, instance and version match was found. The repository
            // creates the product and returns it.
            return RepositoryHelper.CreateProduct(product);
        }

        public void CheckIntancesOfProductExists(string productName, string version, string instanceName)
        {
            // Checks run in order: a null instance name, then the character rule, then a
            // case-sensitive name clash with any stored instance of the same product name,
            // whatever its version.
            if (instanceName == null)
            {
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Cannot pass null for instance name");
            }

            // The pattern is anchored and needs at least one character. For example, "web-01"
            // matches, while "web_01", "web 01" and "" give no match and are rejected.
            string pattern = @"^[a-zA-Z0-9-]+$"; //accept only alphanumeric and hyphen
            Regex rg = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection match = rg.Matches(instanceName);

            if (match.Count == 0)
            {
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid Instance Name, Use only alpha numeric characters and hyphen");
            }

            // Fetches the products filtered by name through the repository's third argument. An
            // empty result skips the loop.
            Products products = RepositoryHelper.GetProducts(false, null, productName);
            if (products.Count != 0)
            {
                foreach (Product cwfProduct in products)
                {
                    // Uses ordinal, case-sensitive string equality, so "Web-01" and "web-01" are
                    // not treated as the same here.
                    if (cwfProduct.InstanceName == instanceName)
                    {
                        throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, string.Format("{0} with the instance name: {1} has already  been registered, use a different instance name", productName, instanceName));
                    }

                }
            }
        }

        public Product GetProduct(string productName, string version, string instanceName)
        {
            // Same lookup as GetProductInstance, with the arguments reordered to name, instance
            // and version for the repository.
            return RepositoryHelper.GetProduct(productName, instanceName, version);
        }

        public void SaveZipFile(string fileName, string contentType, Byte[] myBytes)
        {
            // The file name is joined to the application base directory and resolved to a full
            // path, so relative segments such as "..\" are resolved before the check below.
            string[] parts = { AppDomain.CurrentDomain.BaseDirectory, fileName };
            string baseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // A trailing separator is added so that the prefix check compares whole folder names.
            // Without it, a sibling folder such as "<base>Extra" would also start with the base
            // path.
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }
            string filePath = Path.GetFullPath(Path.Combine(parts));
            // The resolved path must be inside the base directory, compared case-insensitively,
            // and longer than it. For example, "..\x.zip" resolves outside and "" resolves to the
            // base itself, so both give 400.
            if (!filePath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase) || filePath.Length == baseDirectory.Length)
            {
                LogX.Info("Invalid File Name");
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Invalid File Name");
            }
            // Create a stream and write the uploaded file data into it        
            FileStream stream = new FileStream(filePath, FileMode.Create);
            // The finally block closes the stream even when the write fails, so the file handle is
            // released before the exception moves up.
            try
            {
                stream.Write(myBytes, 0, myBytes.Length);
            }
            finally
            {
                // close the stream    
                stream.Close();
                stream.Dispose();
            }

            // Extraction receives the original file name, not the resolved full path, and runs
            // only after the write has completed and the stream has been closed.
            DirectoryOperations.ProductExtracter(fileName);
        }

        public void UnRegisterProduct(string productId)
        {
            int intProductid;

            // Non-numeric ids give 400. The logged value is the TryParse output, which is 0 after
            // a failed parse.
            if (!int.TryParse(productId, out intProductid))
            {
                LogX.ErrorFormat("Invalid Porduct Id: {0}",intProductid);
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }

            // The product is loaded before deletion so that its id, name and version are still
            // available for the plugin clean-up after the repository row is gone.
            Product cwfProduct = RepositoryHelper.GetProduct(intProductid);
            if (cwfProduct == null)
            {
                LogX.ErrorFormat("Invalid Porduct Id: {0}", intProductid);
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            // The repository delete runs outside the try, so its failures reach the caller. The
            // count it returns chooses the clean-up path below.
            int registrationCount = RepositoryHelper.DeleteProduct(intProductid);
            try
            {
                // When the count is zero, the product's tokens are deactivated and its add-in
                // folder, named by product name and version, is deleted. Otherwise only its web
                // services are stopped.
                if (registrationCount == 0)
                {
                    //WCF CALL to deactivate the tokens 
                    Productplugins.Instance.DeactivateToken(Convert.ToString(cwfProduct.Id), cwfProduct.Name, cwfProduct.Version);
                    string[] parts = { AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins\\AddIns\\", cwfProduct.Name + "-" + cwfProduct.Version };
                    //Delete The plugin Folder
                    DirectoryOperations.DeleteDirectory(Path.Combine(parts));
                }
                else
                {
                    Productplugins.Instance.StopProductWebServices(Convert.ToString(cwfProduct.Id), cwfProduct.Name, cwfProduct.Version);
                }

            }
            catch (Exception exception)
            {
                LogX.ErrorFormat("Error While Deactivating the Token: {0}", exception.Message);
            }

        }

        public void RestartWebApplicationService()
        {
            ServiceController serviceController = null;
            try
            {
                // Controls the Windows service by its fixed name. Every failure, including a
                // missing service, is logged in the catch below and never thrown to the caller.
                serviceController = new ServiceController("MelretroDashboardWebAppService");

                if (serviceController.Status.Equals(ServiceControllerStatus.Running))
                {
                    // After asking the service to stop, the status is polled up to 300 times at
                    // 200 ms, about 60 seconds in total. Refresh is needed because
                    // ServiceController keeps the status it last read.
                    serviceController.Stop();

                    for (int waitCount = 0; waitCount < 300; waitCount++)
                    {
                        if (serviceController.Status == ServiceControllerStatus.Stopped)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(200);
                        serviceController.Refresh();
                    }
                }

                // The service is started only when it is now Stopped. A service that was in
                // another state, such as StartPending or still StopPending after the wait, is left
                // alone and an error is logged.
                if (serviceController.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    serviceController.Start();

                    // Waits for Running with the same limit of 300 polls at 200 ms. The final
                    // status decides whether success or failure is logged.
                    for (int waitCount = 0; waitCount < 300; waitCount++)
                    {
                        if (serviceController.Status.Equals(ServiceControllerStatus.Running))
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(200);
                        serviceController.Refresh();
                    }

                    if (serviceController.Status.Equals(ServiceControllerStatus.Running))
                    {
                        LogX.Info("Windows web app service has been restarted");
                    }
                    else
                    {
                        LogX.Error("Windows web app service was not restarted, state = <" + serviceController.Status.ToString() + ">");
                    }
                }
                else
                {
                    LogX.Error("Windows web app service was not stopped, will not attempt a restart, state=<" + serviceController.Status.ToString() + ">");
                }

            }
            catch (Exception ex)
            {
                LogX.Error("Failed to restart the Windows web app service, ex: " + ex.ToString());
            }
            finally
            {
                // The controller is disposed in every case, including when the constructor or a
                // status read threw.
                if (serviceController != null)
                    serviceController.Dispose();
            }
        }

        private void Ping(string host, int port)
        {
            // Opens an IPv4 TCP socket. The host must be a literal IP address, because
            // IPAddress.Parse does not resolve names.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Connect to the web application server
            try
            {
                socket.Connect(IPAddress.Parse(host), port);
                LogX.Info("Transmitting the Restart Command");
                // Sends a fixed ASCII command string in one Send call and then closes the socket.
                // Connection or send failures are logged at info level and not rethrown.
                socket.Send(Encoding.ASCII.GetBytes(
                    "restart-buserver-RESTART_KEY_PLACEHOLDER"));
                LogX.Info("Send Complete");
                socket.Close();
                LogX.Info("Closed the Connection");
            }

            catch (Exception)
            {
                LogX.Info(
                    "Unable to send command to Restart the Web Application Service");
            }
            finally
            {

                // Close the socket if necessary
                try
                {
                    // The close is repeated in finally so that the socket is released on the
                    // failure path too. A second close after success is tolerated, and a close
                    // error is only logged.
                    socket.Close();
                }

                catch
                {
                    LogX.Info("Unable to Close the socket");
                }

            }
        }
        
        /// <summary>
        /// This method replaces the list of users\groups with their roles for a given product.
        /// The existing permissions of the product are cleared and each configuration is assigned.
        /// Duplicate user ids in the list are rejected.
        /// </summary>
        /// <param name="productid"></param>
        /// <param name="configurations"></param>
        public void AddSecurityConfigurations(string productid, Configurations configurations)
        {
            int intProductid;
            // A non-numeric product id gives 400 before anything is changed.
            if (!int.TryParse(productid, out intProductid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            else
            {
                // Duplicate user ids are found by comparing the size of a HashSet of the ids with
                // the list size. For example, [3, 5, 3] gives a set of 2 against 3 entries, so the
                // request is rejected.
                List<int> Userids=new List<int>();
                foreach (Configuration configuration in configurations)
                {
                    Userids.Add(configuration.UserID);
                }
                HashSet<int> uniqueuserids = new HashSet<int>(Userids);
                // This check runs before the product's permissions are cleared, so a rejected list
                // leaves the existing permissions as they were.
                if (uniqueuserids.Count != configurations.Count)
                {
                    throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
                }
                // All permissions for the product are cleared first and then re-created one per
                // configuration. An empty list leaves the product with no permissions.
                RepositoryHelper.ClearPermissionsForProduct(intProductid);
                foreach (Configuration configuration in configurations)
                {
                    RepositoryHelper.AssignPermission(new Permission
                                                          (){
                                                              RoleID = configuration.RoleID,
                                                              ProductID = intProductid,
                                                              UserID = configuration.UserID

                                                          }
                        );
                }

            }
        }
        public ProductInstances GetProductInstances(string name, string owner, string location, string op, string managed)
        {
            // Filters are passed to the repository as raw strings; how op and managed are
            // interpreted is decided there.
            return RepositoryHelper.GetProductInstances(name, owner, location, op, managed);
        }

        public CreateInstanceResults CreateInstances(CreateInstances createInstances)
        {
            CreateInstanceResults createInstanceResults = new CreateInstanceResults();
            // An empty request returns an empty result collection without touching the repository.
            if (createInstances.Count == 0)
            {
                return createInstanceResults;
            }
            string action = null;
            foreach (CreateInstance createInstance in createInstances)
            {
                // The action is reset for each item so that a value from the previous item cannot
                // leak into a failed one.
                action=null;
                CreateInstanceResult createInstanceResult = new CreateInstanceResult();
                try
                {
                    // The repository reports through its out parameter which action it took for
                    // this item, and that text becomes the result's Action.
                    createInstanceResult.Instance = RepositoryHelper.CreateInstance(createInstance, out action);
                    createInstanceResult.Action = action;
                    

                }
                catch (Exception e)
                {
                   
                    // A failing item does not stop the batch. Its result has no Instance and
                    // carries the exception message as its Action, so the results stay one per
                    // input and in the same order.
                    createInstanceResult.Action = e.Message;
                    
                    
                }
                createInstanceResults.Add(createInstanceResult);
            }
            return createInstanceResults;
        }

        public ProductInstances RegisterProductInstances(string productid, RegisterProductInstances registerproductinstances)
        {
            int intProductid;
            // The product id must parse as an integer, otherwise 400. The registration itself, and
            // its result, come from the repository.
            if (!int.TryParse(productid, out intProductid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            else
            {
                return RepositoryHelper.RegisterProductInstances(intProductid,registerproductinstances);
            }
        }

        public void DeleteUnmanagedInstance(string instanceid)
        {
            int intInstanceid;

            // Non-numeric ids give 400. The logged value is the TryParse output, 0 after a
            // failure.
            if (!int.TryParse(instanceid, out intInstanceid))
            {
                LogX.ErrorFormat("Invalid Porduct Id: {0}", intInstanceid);
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }

            try
            {
                // Any repository failure during the delete is logged and reported as a 400,
                // whatever its cause.
                RepositoryHelper.DeleteInstance(intInstanceid);
            }
            catch(Exception ex)
            {
                LogX.ErrorFormat("Error While Deleting the Product: {0}", ex.Message);
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
        }

        #region Custom Security APIS

        public void AssignPermission(Permission permission)
        {
            // Passes the permission object straight to the repository with no checks here.
            RepositoryHelper.AssignPermission(permission);
        }

        public void UpdatePermission(Permission permission ,string permission_id)
        {
            int intPermissionId;

            // The permission id comes from the route and must parse as an integer, otherwise 400.
            // The body supplies the new values.
            if (!int.TryParse(permission_id, out intPermissionId))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            RepositoryHelper.UpdatePermission(permission,intPermissionId);
        }

        public void RevokePermission(string permission_id)
        {
            int intPermissionId;

            // Same id rule as UpdatePermission: non-numeric text gives 400, a parsed id goes to
            // the repository.
            if (!int.TryParse(permission_id, out intPermissionId))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            RepositoryHelper.RevokePermission(intPermissionId);
        }

        #endregion

        public void AddTags(Tags tags)
        {
           // Tags go straight to the repository; duplicates and validation are handled there.
           RepositoryHelper.AddTags(tags);
        }

        public void DeleteTags(Tags tags)
        {
            RepositoryHelper.DeleteTags(tags);
        }

        public void RenameTag(string oldname, string newname)
        {
            // Only the new name is checked here. A null or empty value gives an
            // ArgumentNullException, and the old name is passed on as given.
            if (String.IsNullOrEmpty(newname))
            {
                throw new ArgumentNullException("newname", "Query parameter 'newname' must be set to a valid value");
            }

            RepositoryHelper.RenameTag(oldname, newname);
        }

        public void SetInstanceTags(string instanceid, Tags tags, string action)
        {
            int intInstanceid;

            // A non-numeric instance id gives 404 here, not the 400 used elsewhere in this class.
            if (!int.TryParse(instanceid, out intInstanceid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.NotFound);
            }

            // No action means "update". Only update, add and delete are accepted, in any case, and
            // anything else gives 501.
            if (action == null)
            {
                action = "update";
            }
            switch (action.ToLower())
            {
                case "update":
                case "add":
                case "delete": break;
                default: throw new WebFaultException(System.Net.HttpStatusCode.NotImplemented);
            }

            // The action is lowercased again so that the repository always receives one of the
            // three lowercase words.
            RepositoryHelper.SetInstanceTags(intInstanceid, tags, action.ToLower());
        }

        public void SetTagInstances(string tag, SetInstances instances)
        {
            // The tag name and instance set go straight to the repository.
            RepositoryHelper.SetTagInstances(tag, instances);
        }

        public Tags GetAllTags()
        {
            return RepositoryHelper.GetTags();
        }

        public void CheckIfUserIsDashboardAdministrator()
        {
            Product cwfProduct = WebHelper.GetCWFProduct();
            UserPrincipal user = WebHelper.GetUserFromContext();
            // Throws a 400 for a user who is not an administrator of the dashboard product;
            // returning normally means the check passed.
            if (!user.isAdminForCWF(cwfProduct))
            {
                throw new CoreWebFaultException(System.Net.HttpStatusCode.BadRequest, "Requested user is not a dashboard administrator");
            }
        }

        public Users GetUsers()
        {
            return RepositoryHelper.GetUsers();
        }

        public User GetUser(string userid)
        {
            int intUserid;

            // Non-numeric user ids give 400. What comes back for an unknown id is decided by the
            // repository.
            if (!int.TryParse(userid, out intUserid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }

            return RepositoryHelper.GetUser(intUserid);
        }

        public User GetUserForName(string username)
        {
            // A null or empty user name gives 400 before the repository lookup.
            if (string.IsNullOrEmpty(username))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            return RepositoryHelper.GetUser(username);
        }

        public User CreateUser(CreateUser createUser)
        {
            // The account is lowercased before the domain lookup, the duplicate check and storage,
            // so accounts differing only in case are treated as the same user.
            createUser.Account = createUser.Account.ToLower();
            // When domain lookup is on, ordinary user types must exist as domain users and the
            // group type must exist as a domain group. The network monitoring group type skips
            // both checks.
            if (Settings.Default.LookupUsersInDomain && createUser.UserType !=Constants.GroupUserType && createUser.UserType != Constants.NetworkMonitoringGroup && !WebHelper.doesUserExist(createUser.Account))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            if (Settings.Default.LookupUsersInDomain && createUser.UserType == Constants.GroupUserType && !WebHelper.doesGroupExist(createUser.Account))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }

            User existingUser = RepositoryHelper.GetUser(createUser.Account);
            // An existing account with the same lowercased name gives 409 Conflict.
            if (existingUser != null)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.Conflict);
            }
            User newUser = RepositoryHelper.CreateUser(createUser);

            // Only users with a non-empty SID are reported to data sync; users without a SID are
            // stored but not announced.
            if (!String.IsNullOrEmpty(newUser.SID))
            {
                DataSyncHelper.NotifyUserChangedA(newUser.Id, newUser);
            }
            return newUser;
        }

        public void DeleteUser(string userid)
        {
            int intUserid;

            if (!int.TryParse(userid, out intUserid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }

            // When a current user is known, deleting one's own id is refused. Without a current
            // user the delete goes ahead.
            var currUserPrincipal = CustomAuthorizationPolicy.GetCurrentUser();
            if (currUserPrincipal != null)
            {
                var currUserid = currUserPrincipal.User.Id;
                if (intUserid == currUserid)
                {
                    throw new ArgumentException("Not allowed to delete yourself");
                }
            }

            // The repository delete comes first. The sync notification is sent only if it did not
            // throw.
            RepositoryHelper.DeleteUser(intUserid);
            DataSyncHelper.NotifyUserDeletedA(intUserid);
        }

        /// <summary>
        /// Deletes each user with the id in the 'ids' list.
        /// </summary>
        public void DeleteUsers(IntIds ids)
        {
            // A null or empty id list returns at once without touching the repository.
            if (ids == null || ids.Count == 0)
            {
                return;
            }

            var currUserPrincipal = CustomAuthorizationPolicy.GetCurrentUser();
            if (currUserPrincipal != null)
            {
                var currUserid = currUserPrincipal.User.Id;
                // If the list contains the caller's own id, the whole batch is refused before any
                // user is deleted.
                if (ids.Contains(currUserid))
                {
                    throw new ArgumentException("Not allowed to delete yourself");
                }
            }

            RepositoryHelper.DeleteUsers(ids);
            // Notifications run on a background task after the repository delete. The call returns
            // before they finish, and exceptions inside the task do not reach the caller.
            Task.Factory.StartNew(() =>
            {
                foreach (var userid in ids)
                {
                    DataSyncHelper.NotifyUserDeleted(userid);
                }
            });
        }

        public void UpdateUser(string userid, string newaccount, string isenabled, string email, string sid = null)
        {
            int intUserid;

            if (!int.TryParse(userid, out intUserid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            // The user is loaded first so that unchanged fields keep their stored values. An
            // unknown id gives 404.
            User user = RepositoryHelper.GetUser(intUserid);
            if (user == null)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.NotFound);
            }

            bool bIsEnabled = user.IsEnabled;
            if (!string.IsNullOrEmpty(isenabled))
            {
                // A missing or unparseable enabled flag keeps the current value. For example,
                // "yes" leaves the flag unchanged, while "False" disables the user.
                if (!bool.TryParse(isenabled, out bIsEnabled))
                    bIsEnabled = user.IsEnabled;
            }

            // The current account is trimmed before the case-insensitive comparison, so only a
            // real name change triggers the domain and duplicate checks.
            string newAccount = user.Account.Trim();
            if (!string.IsNullOrEmpty(newaccount))
            {
                newaccount = newaccount.Replace('/', '\\'); // D4H saves different
                if (!newAccount.Equals(newaccount, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (Settings.Default.LookupUsersInDomain && user.UserType != Constants.GroupUserType && !WebHelper.doesUserExist(newaccount))
                    {
                        throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
                    }
                    if (Settings.Default.LookupUsersInDomain && user.UserType == Constants.GroupUserType && !WebHelper.doesGroupExist(newaccount))
                    {
                        throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
                    }

                    var newUser = RepositoryHelper.GetUser(newaccount);
                    // If the new name is already taken, the response is set to 409 with a message
                    // and the method returns without changing anything, instead of throwing.
                    if (newUser != null)
                    {
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.Conflict;
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.StatusDescription =
                            "Rename user failed because a user with the new name already exists";
                        return;
                    }
                }
                // The supplied name is used even when it differs only in case, so a change of case
                // is saved without the domain and duplicate checks.
                newAccount = newaccount;
            }

            bool changed = false;
            // A null SID keeps the stored one. Otherwise the change flag is set only when it
            // differs from the stored SID, with a missing stored SID treated as empty.
            if (sid == null)
            {
                sid = user.SID;
            }
            else
            {
                var  currentSID = user.SID ?? string.Empty;
                changed = !sid.Equals(currentSID);
            }

            RepositoryHelper.UpdateUser(intUserid, newAccount, bIsEnabled, sid);
            
            // Still have to update the account and the isEnabled fields in
            // order to send the notifications below with correct values.
            if (changed)
            {
                user.Account = newAccount;
                user.IsEnabled = bIsEnabled;
                user.SID = sid;
                DataSyncHelper.NotifyUserChangedA(intUserid, user);
            }
        }

        public void EditPermissions(EditUser editUser, string userid)
        {
            int intUserid;

            if (!int.TryParse(userid, out intUserid))
            {
                throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
            }
            // An unknown user id gives 404 before any edit.
            User user = RepositoryHelper.GetUser(intUserid);
            if (user == null)
            {
                throw new WebFaultException(System.Net.HttpStatusCode.NotFound);
            }

            // The rename follows the same rules as UpdateUser: slashes become backslashes, the
            // domain is checked when enabled, and a clash sets 409 and returns without changes.
            string newAccount = user.Account.Trim();
            if (!string.IsNullOrEmpty(editUser.Account))
            {
                editUser.Account = editUser.Account.Replace('/', '\\'); // D4H saves different
                if (! newAccount.Equals(editUser.Account, StringComparison.CurrentCultureIgnoreCase ))
                {
                    if (Settings.Default.LookupUsersInDomain && user.UserType != Constants.GroupUserType && !WebHelper.doesUserExist(editUser.Account))
                    {
                        throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
                    }
                    if (Settings.Default.LookupUsersInDomain && user.UserType == Constants.GroupUserType && !WebHelper.doesGroupExist(editUser.Account))
                    {
                        throw new WebFaultException(System.Net.HttpStatusCode.BadRequest);
                    }
                    User newUser = RepositoryHelper.GetUser(editUser.Account);
                    if (newUser != null)
                    {
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.Conflict;
                        System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.StatusDescription =
                            "Rename user failed because a user with the new name already exists";
                        return;
                    }
                }
                newAccount = editUser.Account;
            }
            // The enabled flag always comes from the request and the SID is kept. The account,
            // enabled flag and full permission set are all rewritten by this call.
            RepositoryHelper.UpdateUser(intUserid, newAccount, editUser.IsEnabled, user.SID);
            // All of the user's permissions are cleared and then one is added per role entry, so
            // the list replaces the old set. An empty Roles list leaves the user with no
            // permissions.
            RepositoryHelper.ClearPermissionsForUser(intUserid);
            foreach (EditPermission editPermission in editUser.Roles)
            {
                RepositoryHelper.AssignPermission(new Permission
                {
                    UserID = intUserid,
                    RoleID = editPermission.RoleID,
                    ProductID = editPermission.ProductID
                });
            }
        }
    }
}
