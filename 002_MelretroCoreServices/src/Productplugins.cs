using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Melretro.CoreServices.Bus;
using Melretro.CoreServices.Helpers;
using PluginHVA;
using PluginHVA.AddInSideAdapters;
using PluginHVA.PipelineSegments;
using System.IO;
using TracerX;

using PluginCommon;

namespace Melretro.CoreServices
{
    /// <summary>
    /// Class to Initialize the Add in Process and Activate the tokens
    /// </summary>
    public sealed class Productplugins
    {
        #region Private Variables
        /// <summary>
        /// This holds every add-in this instance has activated. Both activation paths check it
        /// first, so it holds at most one add-in per token name and version. Lookups match on that
        /// pair.
        /// </summary>
        private readonly Collection<IPlugin> _activatedPlugins = new Collection<IPlugin>();
        private static readonly Logger LogX = Logger.GetLogger("CoreServices");
        /// <summary>
        /// BusService
        /// </summary>
        private BusService _service;

        /// <summary>
        /// Dashboard service
        /// </summary>
        private DashboardService _dashboard;
        #endregion
        /// <summary>
        /// The field is volatile so the unlocked read in Instance never sees a partly constructed
        /// object.
        /// </summary>
        private static volatile Productplugins instance = null;
        private static object syncRoot = new Object();

        /// <summary>
        /// Initializes a new instance of the Instance class for productplugins
        /// </summary>
        /// <param name="service">Bus service</param>
        /// <param name="dashboard">Dasboard service</param>
        private Productplugins( BusService service,DashboardService dashboard)
        {
            _service = service;
            _dashboard = dashboard;
        }

        /// <summary>
        /// This instance property allows to get the instance of the object
        /// Lazy loading property which checks if the instance is null or want to create new instance.
        /// </summary>
        /// <value>
        /// singleton value.
        /// </value>
        public static Productplugins Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // The check is repeated under the lock because another thread may have
                        // created the instance while this one was waiting.
                        if (instance == null)
                        {
                            instance = new Productplugins( new BusService(), new DashboardService() );
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Method to Find the tokens of Addins available
        /// </summary>
       public Collection<AddInToken> FindAllAddIns(string addInRoot)
      {
          // The pipeline store under addInRoot is rebuilt and then updated before FindAddIns reads
          // it. Warnings from either step are only logged and do not stop startup.
          string[] warnings = AddInStore.Rebuild( addInRoot );

            foreach(string warning in warnings)
            {
                LogX.Info("AddIn RebuildWarning" + warning);
            }

            string[] warnings2 = AddInStore.Update(addInRoot);
        
            foreach(string warning in warnings2)
            {
                LogX.Info("AddIn UpdateWarning" + warning);
            }
            
            Collection<AddInToken> tokens =
                AddInStore.FindAddIns(typeof (IPlugin), addInRoot );

          
          LogX.InfoFormat("Tokens Count= {0}", tokens.Count);
            

          return tokens;

      }
 
        /// <summary>
        /// Method to Activate all the tokens.
        /// </summary>
        /// <param name="tokens">Collection of Tokens which needs to be activated</param>
        private void ActivateTokens(Collection<AddInToken> tokens)
        {
            foreach (AddInToken token in tokens)
            {

                Products productinstances = RepositoryHelper.GetIntancesOfProduct( token.Name, token.Version );

                // A token with no registered instances is not activated. A token whose add-in
                // already runs is skipped, so a repeated StartAddIns does not load a second copy.
                if(productinstances.Count==0 || IsActivated(token))
                {
                    continue;
                }
                // Activate the Addins into our 'Host' plugin

                var plugin = token.Activate<IPlugin>(AddInSecurityLevel.Host);
                _activatedPlugins.Add(plugin);


                // Each add-in gets its own host object, but all of them share this singleton's
                // services.
                var hostobject = new AutomationHost( _service, _dashboard );
                plugin.Initialize(hostobject);

                foreach(var instance in productinstances)
                {
                    // Only instances whose version equals the token's version are started on this
                    // add-in.
                    if(instance.Version ==token.Version)
                    {
                        // The REST address is ProductBaseUrl followed by the instance's RestURL,
                        // and the instance id is passed as a string.
                        plugin.StartREST( Convert.ToString(instance.Id), Melretro.CoreServices.Common.Constants.ProductBaseUrl + instance.RestURL );
                        LogX.InfoFormat("Product Has been started on {0}",  Melretro.CoreServices.Common.Constants.ProductBaseUrl + instance.RestURL);
                    }
                }
            }
        }

        /// <summary>True when the add-in of this token already runs (it serves its instances already).</summary>
        private bool IsActivated(AddInToken token)
        {
            foreach (IPlugin plugin in _activatedPlugins)
            {
                AddInController controller = AddInController.GetAddInController( plugin );
                if (controller.Token.Name == token.Name && controller.Token.Version == token.Version)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Method to Activate all the tokens.
        /// For new product
        /// </summary>
        /// <param name="tokens">List of tokens</param>
        /// <param name="installedProduct">New Product Details</param>
        private void ActivateTokens(Collection<AddInToken> tokens, Product installedProduct)
        {
            // If the product's add-in already runs, only the new instance's REST endpoint is
            // started and nothing is activated again.
            foreach (IPlugin plugin in _activatedPlugins)
            {
                AddInController controller = AddInController.GetAddInController( plugin );
                if(controller.Token.Name == installedProduct.Name && controller.Token.Version== installedProduct.Version)
                {
                    plugin.StartREST( Convert.ToString(installedProduct.Id), Melretro.CoreServices.Common.Constants.ProductBaseUrl + installedProduct.RestURL );
                    return;
                }
            }

            foreach (AddInToken token in tokens)
            {
                // Only the new product's add-in is activated here
                if(token.Name!=installedProduct.Name || token.Version!=installedProduct.Version)
                {
                    continue;
                }

                // Activate the Addins into our 'Host' plugin

                var plugin = token.Activate<IPlugin>(AddInSecurityLevel.Host);
                _activatedPlugins.Add(plugin);
                var hostObject = new AutomationHost( _service, _dashboard );

                plugin.Initialize(hostObject);

                // The filter above already guarantees this match. The endpoint is started and the
                // method returns after the first matching token.
                if(token.Name==installedProduct.Name && token.Version==installedProduct.Version)
                {
                    plugin.StartREST( Convert.ToString(installedProduct.Id), Melretro.CoreServices.Common.Constants.ProductBaseUrl + installedProduct.RestURL );
                    LogX.InfoFormat("Product Has been started on {0}",  Melretro.CoreServices.Common.Constants.ProductBaseUrl + installedProduct.RestURL);
                    return;
                }
            }
        }

        /// <summary>
        /// Method to Stop the rest service of the product
        /// </summary>
        /// <param name="productId">Product id to be stoped</param>
        /// <param name="tokenName">token Name</param>
        /// <param name="tokenVersion">Token Version</param>
        public void StopProductWebServices( string productId, string tokenName, string tokenVersion )
        {
            foreach (IPlugin plugin in _activatedPlugins)
            {
                AddInController controller = AddInController.GetAddInController( plugin );
                if(controller.Token.Name == tokenName && controller.Token.Version== tokenVersion)
                {
                    // Only the first matching add-in stops this product's endpoint, and the add-in
                    // itself stays loaded.
                    plugin.StopREST( productId );
                    break;
                }
            }
        }

        /// <summary>
        /// Method to Deactivate the Token
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <param name="tokenName">Token name</param>
        /// <param name="tokenVersion">Token Version</param>
        public void DeactivateToken(string productId, string tokenName, string tokenVersion)
        {
            IPlugin found = null;
            foreach (IPlugin plugin in _activatedPlugins)
            {
                AddInController controller = AddInController.GetAddInController( plugin );
                if (controller.Token.Name == tokenName && controller.Token.Version == tokenVersion)
                {
                    plugin.StopREST(productId);
                    // REST is stopped before shutdown while the add-in can still handle the call.
                    controller.Shutdown();
                    found = plugin;
                    break;
                }
            }

           // When nothing matched, found is null and Remove returns false without throwing.
           _activatedPlugins.Remove(found);
        }

        /// <summary>
        /// Method to Update the tasks after the new product deployment
        /// </summary>
        /// <param name="tokenName">Token name</param>
        /// <param name="tokenVersion">Token version</param>
        /// <param name="location">Location of the product pluggin</param>
        /// <param name="user">User whom submitted</param>
        /// <param name="password">Password of the user to access the plugin</param>
        public void updateSetLocation(string tokenName, string tokenVersion,  string location, string user, string password)
        {
            foreach (IPlugin plugin in _activatedPlugins)
            {
                AddInController controller = AddInController.GetAddInController( plugin );
                if(controller.Token.Name == tokenName && controller.Token.Version== tokenVersion)
                {
                    return;
                }
            }

            // Reached only when no loaded add-in matches the name and version pair. A match
            // returns without logging.
            LogX.ErrorFormat("Unable to find AddIn for Product:{0}, Version :{1}", tokenName, tokenVersion);
        }

        /// <summary>
        /// Method to Start the Add ins in the product plugins folder
        /// </summary>
        public void StartAddIns()
        {
            
            // Find all plugins.
            var addInRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins");
            LogX.InfoFormat("AddIn Root = {0}" , addInRoot);
            // Add-ins are looked up in the ProductPlugins folder under the application base
            // directory.
            Collection<AddInToken> tokens = FindAllAddIns(addInRoot);
            ActivateTokens(tokens);
        }

        /// <summary>
        /// Method to start the Addin after deploying product
        /// </summary>
        /// <param name="product">Product</param>
        public void StartAddIns(Product product)
        {
            
            // Find all plugins.
            var addInRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductPlugins");
            LogX.InfoFormat("AddIn Root = {0}", addInRoot);
            Collection<AddInToken> tokens = FindAllAddIns(addInRoot);
            ActivateTokens(tokens,product);
        }
    }

}
