using System;
using Melretro.CoreServices.Common.Rest;
using Newtonsoft.Json;
using PluginCommon;

namespace Melretro.CoreServices.Common.Example
{
    /// <summary>
    /// Asks a running Core Services (base address as the first argument, default http://127.0.0.1:15300)
    /// for its version, its status and its users.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string baseUrl = (args.Length > 0 ? args[0] : "http://127.0.0.1:15300").TrimEnd('/');
            try
            {
                Console.WriteLine("Version: " + JsonConvert.DeserializeObject<string>(new RestClient(baseUrl + "/Version").MakeRequest()));

                var status = JsonConvert.DeserializeObject<GetServiceStatusResponse>(new RestClient(baseUrl + "/Status").MakeRequest());
                Console.WriteLine("Can run: " + status.CanRun);
                foreach (var problem in status.ServiceStatuses)
                    Console.WriteLine("  " + problem.State + ": " + problem.Message);

                var users = JsonConvert.DeserializeObject<Users>(new RestClient(baseUrl + "/Users").MakeRequest());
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
