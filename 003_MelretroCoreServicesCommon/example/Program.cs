using System;
using Melretro.CoreServices.Common.Rest;
using Newtonsoft.Json;
using PluginCommon;

namespace Melretro.CoreServices.Common.Example
{
    /// <summary>
    /// Asks a running Core Services (base address as the first argument, default http://127.0.0.1:15300)
    /// for its version, its status and its users, signed in with Basic credentials when an account
    /// ("machine\user") and its password follow (needed while the service's EnableSecurity is on).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string baseUrl = (args.Length > 0 ? args[0] : "http://127.0.0.1:15300").TrimEnd('/');
            Func<string, RestClient> client = path =>
            {
                var rest = new RestClient(baseUrl + path);
                if (args.Length > 2)
                    rest.SetAuthenticationHeader(args[1], args[2]);
                return rest;
            };
            try
            {
                Console.WriteLine("Version: " + JsonConvert.DeserializeObject<string>(client("/Version").MakeRequest()));

                var status = JsonConvert.DeserializeObject<GetServiceStatusResponse>(client("/Status").MakeRequest());
                Console.WriteLine("Can run: " + status.CanRun);
                foreach (var problem in status.ServiceStatuses)
                    Console.WriteLine("  " + problem.State + ": " + problem.Message);

                var users = JsonConvert.DeserializeObject<Users>(client("/Users").MakeRequest());
                foreach (var user in users)
                    Console.WriteLine("User {0}: {1} ({2})", user.Id, user.Account, user.IsEnabled ? "enabled" : "disabled");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Core Services at {0} did not answer: {1}", baseUrl, ex.Message);
                return 1;
            }
        }
    }
}
