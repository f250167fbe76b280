// Stand-in for the missing audio library (AudioLib). The OS mixer is a device: VolumeControl is a plain stand-in that
// keeps the application's volume and display name it is given. SystemSounds plays the framework's system sounds.
using System;

namespace AudioLib
{
    public class VolumeControl
    {
        public enum VolCtrlDevice { DEVICE_DEFAULT }

        public const int MaxVolume = 10000;
        private bool m_initialized;

        public VolumeControl(VolCtrlDevice device) { Device = device; }

        public VolCtrlDevice Device { get; private set; }
        public int Volume { get; private set; } = MaxVolume;
        public string DisplayName { get; private set; } = string.Empty;

        /// <summary>Opens the application's session of the device's mixer.</summary>
        public void InitializeApplicationVolume() { m_initialized = true; }

        /// <summary>Sets the application's level, 0 .. 10000.</summary>
        public void SetApplicationVolume(int level)
        {
            if (!m_initialized) throw new InvalidOperationException("The application volume is not initialized.");
            Volume = Math.Max(0, Math.Min(MaxVolume, level));
        }

        /// <summary>The name the mixer shows for the application.</summary>
        public void SetDisplayName(string name)
        {
            if (!m_initialized) throw new InvalidOperationException("The application volume is not initialized.");
            DisplayName = name ?? string.Empty;
        }

        public void Release() { m_initialized = false; }
    }

    public static class SystemSounds
    {
        public enum SystemSound { AlarmAlert }

        public static void PlaySystemSound(SystemSound sound)
        {
            if (sound == SystemSound.AlarmAlert)
                System.Media.SystemSounds.Exclamation.Play();
        }
    }
}
