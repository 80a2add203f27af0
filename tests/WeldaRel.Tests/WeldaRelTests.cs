using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Xunit;

public class WeldaRelTests
{
    static WeldaRelTests()
    {
        // Mono writes EventLog entries as files under this folder (read on each EventLog use).
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "WeldaRel.Tests-" + Guid.NewGuid().ToString("N")));
    }

    static FieldInfo Field(string name) => typeof(WeldaRel.WeldaRel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

    [Fact] // The native start on its own thread logs its context; stop runs the native stop and waits.
    public void ConsoleOnStart_LogsTheNativeContext_ConsoleOnStopStopsIt()
    {
        var service = new WeldaRel.WeldaRel();
        service.ConsoleOnStart(new string[0]);

        Assert.True(((Thread)Field("tService").GetValue(service)).Join(10000));
        var entry = service.EventLog.Entries.Cast<EventLogEntry>().Single();
        Assert.Equal("LSCM SDK System", entry.Source);
        Assert.Matches(@"^EvvazoStartSystem return [1-9]\d*$", entry.Message);

        service.ConsoleOnStop();
        Assert.False(((Thread)Field("tServiceStop").GetValue(service)).IsAlive);
    }

    [Fact] // OnStop waits for a start still running past the first 2 s, outside the service controller too; the native
           // stop waits for the context that start returns.
    public void ConsoleOnStop_WaitsForTheStartThread()
    {
        var service = new WeldaRel.WeldaRel();
        bool stopWaited = false;
        var start = new Thread(() => { Thread.Sleep(3000); stopWaited = ((Thread)Field("tServiceStop").GetValue(service)).IsAlive; });
        start.Start();
        Field("tService").SetValue(service, start);

        service.ConsoleOnStop();
        Assert.False(start.IsAlive);
        Assert.True(stopWaited);
    }

    [Fact] // As installutil does: the RunInstaller(true) type, created and run, installs the service as NetworkService.
    public void InstallTool_FindsProjectInstaller_ServiceNameAndAccount()
    {
        var type = typeof(WeldaRel.WeldaRel).Assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(Installer))
            && t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller));
        var installer = (Installer)Activator.CreateInstance(type);
        var state = new Hashtable();
        installer.Install(state);
        installer.Commit(state);

        Assert.Equal(ServiceAccount.NetworkService, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
        Assert.Equal(new WeldaRel.WeldaRel().ServiceName, installer.Installers.OfType<ServiceInstaller>().Single().ServiceName);
    }
}
