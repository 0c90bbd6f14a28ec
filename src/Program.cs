/*
 * Entry point that hands one EldeRio instance to the service control manager.
 */
using System.ServiceProcess;

namespace EldeRio
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[]
            {
                  new EldeRio()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
