// Stand-in for Unity's UnityEngine.SystemInfo: the device's id and model, taken from this machine.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string uniqueId;

		// A SHA-1 hex of the machine id (or, without one, the host and user names): the same on every run here.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueId != null) return uniqueId;
				string source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
				if (source.Length == 0) source = Environment.MachineName + "/" + Environment.UserName;
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(source));
				return uniqueId = Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
	}
}
