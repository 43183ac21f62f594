// Stand-in for the PluginService, the separate program of the product that runs diagnostics on remote
// devices and talks to the support backend. It hosts the contract of Model.PluginService over
// BasicHttpBinding on 127.0.0.1, keeps its state in memory and starts from a seed file.
//
//   mono PluginService.exe <seed.xml> [port]     (port 8733 unless given)
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.PluginService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Seed seed;
            using (var reader = File.OpenRead(args[0]))
            {
                seed = (Seed)new XmlSerializer(typeof(Seed)).Deserialize(reader);
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8733;
            var address = new Uri(string.Format("http://127.0.0.1:{0}/PluginService", port));

            var host = new ServiceHost(new PluginServiceStandIn(seed), address);
            host.AddServiceEndpoint(typeof(IPluginService), new BasicHttpBinding(), string.Empty);
            host.Open();
            Console.WriteLine("PluginService stand-in listening at {0}", address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
