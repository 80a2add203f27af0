using System.ServiceProcess;

namespace WeldaRel
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Blocks until the service stops. It must be started by the service controller.
            ServiceBase.Run(new ServiceBase[] { new WeldaRel() });
        }
    }
}
