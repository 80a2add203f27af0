using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace WeldaRel
{
    public partial class WeldaRel : ServiceBase
    {
        private unsafe void* pContext;


        [DllImport("LSCMSDKSystem.dll", EntryPoint = "EvvazoStartSystem")]
        public static extern unsafe void* EvvazoStartSystem();
        [DllImport("LSCMSDKSystem.dll", EntryPoint = "EvvazoStopSystem")]
        public static extern unsafe void EvvazoStopSystem(void* context);

        private System.Threading.Thread tService = null;
        private System.Threading.Thread tServiceStop = null;

        private unsafe void InitService()
        {
            pContext = null;
        }

        private unsafe void StartService()
        {
            pContext = EvvazoStartSystem();
            // Logs the handle as a number. A long holds a 64-bit pointer.
            EventLog.WriteEntry("EvvazoStartSystem return " + (long)pContext);
        }

        private unsafe void StopService()
        {
            // A stop that comes while the native start is still running waits for its context.
            tService.Join();
            EvvazoStopSystem(pContext);
        }

        public WeldaRel()
        {
            InitializeComponent();

            InitService();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // The native start runs on its own thread, so OnStart returns without waiting for
                // it.
                tService = new System.Threading.Thread(new System.Threading.ThreadStart(StartService));
                tService.Start();
            }
            catch
            {
            }
        }

        protected override void OnStop()
        {
            try
            {
                tServiceStop = new System.Threading.Thread(new System.Threading.ThreadStart(StopService));
                tServiceStop.Start();

                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();

                do
                {
                    // Stop also waits for the start thread. Each pass blocks up to 2 s per thread,
                    // then asks the service controller for 3 more seconds.
                    if (tService.Join(TimeSpan.FromSeconds(2)) && tServiceStop.Join(TimeSpan.FromSeconds(2)))
                        break;
                    else if (stopwatch.ElapsedMilliseconds > 60000)
                    {
                        // After one minute, OnStop returns even if either thread is still running.
                        stopwatch.Stop();
                        break;
                    }
                    else
                        try { RequestAdditionalTime(3000); } catch { } // no service controller to ask (ConsoleOnStop, Mono): keep waiting
                } while (tService.IsAlive || tServiceStop.IsAlive);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Public wrappers for the protected start and stop handlers.
        /// </summary>
        public void ConsoleOnStart(string[] args)
        {
            OnStart(args);
        }

        public void ConsoleOnStop()
        {
            OnStop();
        }
    }
}
