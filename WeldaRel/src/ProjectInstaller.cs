using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace WeldaRel
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        /// <summary>
        /// RunInstaller lets the install tool find this class. The service runs as NetworkService.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void EvvazoProcessInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
        }
    }
}
