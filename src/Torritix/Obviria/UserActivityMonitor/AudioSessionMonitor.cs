/*
 * Reports whether a meeting application is using an audio capture device, and returns null while
 * an audio driver installation is flagged as running. IsConferenceCallOn finds an explorer process
 * and works inside an impersonation context taken from it. It collects active capture endpoints
 * through GetSoundDevices and passes them to GetSessions, which turns each endpoint's sessions
 * into non-system AudioSessionControl2 objects. The caller owns every object in both lists and
 * disposes them in a finally block, whether or not a match was found.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Torritix.Obviria.FrameworkCore;
using CSCore.CoreAudioAPI;
using CSCore.Win32;

namespace Torritix.Obviria.UserActivityMonitor
{
    /// <summary>
    /// Monitors for user using audio while calling from applications
    /// </summary>
    public static class AudioSessionMonitor
    {
        /// <summary>
        /// Identify the user activity by monitoring which audio application is in use.
        /// </summary>
        /// <returns>Is conference call on</returns>
        public static bool? IsConferenceCallOn()
        {
            try
            {
                // Null rather than false means the answer is unknown while the update scheduler
                // reports an audio installation; the UserActivity callers treat null as false.
                if (IsAudioDriverInstalling())
                {
                    return null;
                }

                // Only the first explorer process found is used; with none there is nothing to
                // impersonate, so the result is false.
                var explorer = Process.GetProcessesByName("explorer").FirstOrDefault();
                if (explorer == null)
                {
                    return false;
                }

                // Disposes the explorer Process object when the block ends, and keeps all device
                // and session enumeration inside the impersonation taken from that process.
                using (explorer)
                using (var imp = ImpersonationContext.From(explorer).Impersonate())
                {
                    var devices = GetSoundDevices();
                    var sessions = GetSessions(devices);

                    try
                    {
                        foreach (AudioSessionControl2 audioSession in sessions)
                        {
                            // Lowering the identifier makes matching case-insensitive: an
                            // identifier containing ZOOM.EXE becomes one containing zoom.exe, and
                            // it matches if that session is also active.
                            string sessionIdentifier = audioSession.SessionIdentifier.ToLowerInvariant();
                            if (!string.IsNullOrEmpty(sessionIdentifier) && 
                                audioSession.SessionState == AudioSessionState.AudioSessionStateActive &&
                                MEETING_APPLICATION.Any(app => sessionIdentifier.Contains(app)))
                            {
                                // Returning from inside the try still runs the finally below, so
                                // every collected session and device is disposed.
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        sessions.ForEach(session => session.Dispose());
                        devices.ForEach(device => device.Dispose());
                    }
                }
                return false;
            }
            catch(Exception)
            {
                // Any failure, including one in impersonation or enumeration, yields false rather
                // than null.
                return false;
            }
        }

        /// <summary>
        /// Represents the meeting applications.
        /// </summary>
        private static readonly string[] MEETING_APPLICATION = { "zoom.exe", "teams.exe", "skype.exe", "avayaagent.exe" };
    
        
        /// <summary>
        /// Get all enumerated active sound capture devices.
        /// </summary>
        /// <returns>Returns List of Devices</returns>
        private static List<MMDevice> GetSoundDevices()
        {
            try
            {
                var devices = new List<MMDevice>();
                // The enumerator and the endpoint collection are disposed here, but each MMDevice
                // added to the list stays alive and is the caller's to dispose.
                using (var enumerator = new MMDeviceEnumerator())
                {
                    using (var mmDevices = enumerator.EnumAudioEndpoints(DataFlow.Capture, DeviceState.Active))
                    {
                        foreach (var device in mmDevices)
                        {
                            devices.Add(device);
                        }
                    }
                }
                return devices;
            }
            catch (Exception)
            {
                // On failure an empty list comes back, so GetSessions finds no sessions and the
                // check returns false.
                return new List<MMDevice>();
            }            
        }

        /// <summary>
        /// Get the audio Sessions from the devices.
        /// </summary>
        internal static List<AudioSessionControl2> GetSessions(List<MMDevice> devices)
        {
            try
            {
                List<AudioSessionControl2> audioSessions = new List<AudioSessionControl2>();
                foreach (var device in devices)
                {
                    using (var sessionManager = AudioSessionManager2.FromMMDevice(device))
                    {

                        using (var sessionEnumerator = sessionManager.GetSessionEnumerator())
                        {
                            foreach (var session in sessionEnumerator)
                            {
                                // The original session control is disposed as soon as the query
                                // returns. The AudioSessionControl2 object is kept unless it is
                                // the system sounds session, in which case it is disposed.
                                var session2 = session.QueryInterface<AudioSessionControl2>();
                                session.Dispose();
                                if (!session2.IsSystemSoundSession)
                                {
                                    audioSessions.Add(session2);
                                }
                                else
                                {
                                    session2.Dispose();
                                }
                            }
                        }
                    }
                }
                return audioSessions;
            }
            catch (Exception)
            {
                return new List<AudioSessionControl2>();
            }
        }

        /// <summary>
        /// Checking if Audio Driver Installation is running.
        /// </summary>
        /// <returns>The Bool True or False.</returns>
        private static bool IsAudioDriverInstalling()
        {
            return Torritix.Obviria.ServiceShell.Configuration.ServiceCfg.UpdateScheduler.IsAudioInstallationRunning;
        }
    }
}
