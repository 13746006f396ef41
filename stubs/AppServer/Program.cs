// Stand-in for the application server: hosts KGnWayudService at
// net.tcp://localhost:<port>/IKGnWayudWCF until the process is stopped.
using KGnWayudBD.ServiceReference;
using System;
using System.ServiceModel;
using System.Threading;
namespace AppServer
{
    public static class Program
    {
        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KGnWayudService));
            host.AddServiceEndpoint(typeof(IKGnWayudWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKGnWayudWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Console.WriteLine("AppServer listening at " + Start(port).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
