// Stand-in for Windows service control (System.ServiceProcess.ServiceController) on machines without Windows, on the
// registry stand-in: a service exists when HKLM\SYSTEM\CurrentControlSet\Services\<name> does; its state is the DWORD
// value Status of that key, and each custom command it is sent is added to the REG_MULTI_SZ value Commands there.
// As on Windows, Start returns while the service is StartPending; it reports Running once its start-up time, counted
// from the QWORD value StartTime (UTC ticks), has passed. What the service does with a command is not rebuilt.
using System;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    internal enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    internal sealed class ServiceController : IDisposable
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services\";
        private static readonly TimeSpan StartUpTime = TimeSpan.FromMilliseconds(500);
        private readonly string m_serviceName;

        public ServiceController(string name)
        {
            m_serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                RegistryKey serviceKey = OpenServiceKey();
                ServiceControllerStatus status = (ServiceControllerStatus)Convert.ToInt32(serviceKey.GetValue("Status", (int)ServiceControllerStatus.Stopped));
                bool started = DateTime.UtcNow.Ticks - Convert.ToInt64(serviceKey.GetValue("StartTime", 0L)) >= StartUpTime.Ticks;
                return status == ServiceControllerStatus.StartPending && started ? ServiceControllerStatus.Running : status;
            }
        }

        public void Start()
        {
            RegistryKey serviceKey = OpenServiceKey();
            serviceKey.SetValue("StartTime", DateTime.UtcNow.Ticks, RegistryValueKind.QWord);
            serviceKey.SetValue("Status", (int)ServiceControllerStatus.StartPending);
        }

        /// <summary>
        /// Polls the status until it is the one wanted; throws TimeoutException when the time is up.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Custom commands lie in 128 to 255 and need a running service.
        /// </summary>
        public void ExecuteCommand(int command)
        {
            RegistryKey serviceKey = OpenServiceKey();
            if (command < 128 || command > 255 || Status != ServiceControllerStatus.Running)
            {
                throw new InvalidOperationException($"Cannot control {m_serviceName} service on computer '.'.");
            }
            string[] commands = (serviceKey.GetValue("Commands") as string[]) ?? new string[0];
            serviceKey.SetValue("Commands", commands.Append(command.ToString()).ToArray(), RegistryValueKind.MultiString);
        }

        public void Dispose()
        {
        }

        private RegistryKey OpenServiceKey()
        {
            return Registry.LocalMachine.OpenSubKey(ServicesKey + m_serviceName, true) ?? throw new InvalidOperationException($"Service {m_serviceName} was not found on computer '.'.");
        }
    }
}
