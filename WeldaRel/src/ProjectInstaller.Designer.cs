namespace WeldaRel
{
    partial class ProjectInstaller
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.EvvazoProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.WeldaRelInstaller = new System.ServiceProcess.ServiceInstaller();

            this.EvvazoProcessInstaller.Account = System.ServiceProcess.ServiceAccount.NetworkService;
            this.EvvazoProcessInstaller.Password = null;
            this.EvvazoProcessInstaller.Username = null;
            this.EvvazoProcessInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.EvvazoProcessInstaller_AfterInstall);

            this.WeldaRelInstaller.ServiceName = "LSCM SDK System";

            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.EvvazoProcessInstaller,
            this.WeldaRelInstaller});
        }

        private System.ServiceProcess.ServiceProcessInstaller EvvazoProcessInstaller;
        private System.ServiceProcess.ServiceInstaller WeldaRelInstaller;
    }
}
