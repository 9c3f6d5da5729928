namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Gives the one ServiceStateMonitor that the service and its parts share.
    /// </summary>
    public static class StateMonitorFactory
    {
        private static readonly ServiceStateMonitor _Instance = new ServiceStateMonitor();

        public static ServiceStateMonitor GetInstance()
        {
            return _Instance;
        }
    }
}
