// Stand-in for the Unity engine's device information (SystemInfo): a desktop machine, described from what .NET reports.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static string operatingSystem { get { return "Linux " + Environment.OSVersion.Version; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo ().TotalAvailableMemoryBytes >> 20); } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		// Stable for this machine, as Unity's is.
		public static string deviceUniqueIdentifier {
			get { return Convert.ToHexString (SHA1.HashData (Encoding.UTF8.GetBytes (Environment.MachineName))).ToLowerInvariant (); }
		}
	}
}
