using System.ServiceProcess;
using DashConnectService;

namespace DashConnectService
{

  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main()
    {
      // ServiceBase.Run blocks until the service stops. It only works when launched by the service
      // control manager.
      ServiceBase[] ServicesToRun;
      ServicesToRun = new ServiceBase[]
      {
          new Service()
      };
      ServiceBase.Run(ServicesToRun);
    }
  }

}
