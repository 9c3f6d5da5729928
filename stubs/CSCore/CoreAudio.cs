// Stand-in for CSCore and Windows Core Audio, which this machine lacks. Endpoints and sessions come
// from the text file that AUDIO_SESSIONS_FILE names, one session a line, its fields split by tabs:
// data flow, device state, session identifier, session state, and true for a system-sound session.
// Each line is a device holding that one session.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSCore.Win32;

namespace CSCore.CoreAudioAPI
{
    public enum DataFlow { Render, Capture }

    [Flags]
    public enum DeviceState { Active = 1, Disabled = 2, NotPresent = 4, UnPlugged = 8 }

    public enum AudioSessionState { AudioSessionStateInactive, AudioSessionStateActive, AudioSessionStateExpired }

    public class MMDevice : ComObject
    {
        internal DataFlow DataFlow;
        internal DeviceState DeviceState;
        internal List<AudioSessionControl> Sessions = new List<AudioSessionControl>();
    }

    public class MMDeviceEnumerator : IDisposable
    {
        public MMDeviceCollection EnumAudioEndpoints(DataFlow dataFlow, DeviceState stateMask)
        {
            string file = Environment.GetEnvironmentVariable("AUDIO_SESSIONS_FILE");
            var lines = file == null ? new string[0] : File.ReadAllLines(file);
            var devices = lines.Where(line => line.Trim().Length > 0).Select(line => line.Split('\t')).Select(f => new MMDevice
            {
                DataFlow = (DataFlow)Enum.Parse(typeof(DataFlow), f[0]),
                DeviceState = (DeviceState)Enum.Parse(typeof(DeviceState), f[1]),
                Sessions = { new AudioSessionControl2(f[2], (AudioSessionState)Enum.Parse(typeof(AudioSessionState), f[3]), bool.Parse(f[4])) }
            });
            return new MMDeviceCollection(devices.Where(d => d.DataFlow == dataFlow && (d.DeviceState & stateMask) != 0).ToList());
        }

        public void Dispose() { }
    }

    public class ItemCollection<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> _items;

        internal ItemCollection(List<T> items) { _items = items; }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class MMDeviceCollection : ItemCollection<MMDevice>
    {
        internal MMDeviceCollection(List<MMDevice> devices) : base(devices) { }
    }

    public class AudioSessionManager2 : IDisposable
    {
        private readonly MMDevice _device;

        private AudioSessionManager2(MMDevice device) { _device = device; }

        public static AudioSessionManager2 FromMMDevice(MMDevice device) => new AudioSessionManager2(device);

        public AudioSessionEnumerator GetSessionEnumerator() => new AudioSessionEnumerator(_device.Sessions);

        public void Dispose() { }
    }

    public class AudioSessionEnumerator : ItemCollection<AudioSessionControl>
    {
        internal AudioSessionEnumerator(List<AudioSessionControl> sessions) : base(sessions) { }
    }

    public class AudioSessionControl : ComObject
    {
    }

    public class AudioSessionControl2 : AudioSessionControl
    {
        internal AudioSessionControl2(string sessionIdentifier, AudioSessionState sessionState, bool isSystemSoundSession)
        {
            SessionIdentifier = sessionIdentifier;
            SessionState = sessionState;
            IsSystemSoundSession = isSystemSoundSession;
        }

        public string SessionIdentifier { get; }
        public AudioSessionState SessionState { get; }
        public bool IsSystemSoundSession { get; }
    }
}

namespace CSCore.Win32
{
    /// <summary>
    /// In CSCore a ComObject wraps a COM pointer: QueryInterface asks COM for the interface, and
    /// Dispose releases the pointer. Here QueryInterface is only a cast and Dispose does nothing.
    /// The cast to AudioSessionControl2 succeeds because the devices hold only AudioSessionControl2
    /// sessions.
    /// </summary>
    public class ComObject : IDisposable
    {
        /// <summary>
        /// The same object seen as another of its interfaces.
        /// </summary>
        public T QueryInterface<T>() where T : ComObject => (T)this;

        public void Dispose() { }
    }
}
