// Stand-in for Common.Core.Helpers.VolumeHelper (outside editor framework): working replacement, volume roots, serial numbers and free space from DriveInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Common.Infrastructure.Common.Collections;

namespace Common.Core.Helpers
{
    public static class VolumeHelper
    {
        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// The root of the volume holding the path: the longest mounted drive root that contains
        /// it ("C:\", "/", "/media/usb"), else Path.GetPathRoot.
        /// </summary>
        public static string GetRootNameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            var fullPath = Path.GetFullPath(path);
            var comparison = IsWindows ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var root = GetDrives()
                .Select(d => d.RootDirectory.FullName)
                .Where(r => IsUnder(fullPath, r, comparison))
                .OrderByDescending(r => r.Length)
                .FirstOrDefault();

            return root ?? Path.GetPathRoot(fullPath);
        }

        /// <summary>The serial number of the volume mounted at the root, or empty when unknown.</summary>
        public static string GetVolumeSerialNumberByRootName(string rootName)
        {
            if (string.IsNullOrEmpty(rootName))
            {
                return string.Empty;
            }

            if (IsWindows)
            {
                var root = rootName.EndsWith("\\") ? rootName : rootName + "\\";
                return GetVolumeInformation(root, null, 0, out var serialNumber, out _, out _, null, 0)
                    ? serialNumber.ToString("X8", CultureInfo.InvariantCulture)
                    : string.Empty;
            }

            // No serial numbers here: the mounted device and the volume size identify the volume.
            var device = GetMountedDevice(rootName);
            var drive = GetDrives().FirstOrDefault(d => d.RootDirectory.FullName == rootName);
            if (device == null || drive == null)
            {
                return string.Empty;
            }

            return Fnv1a(device + "|" + drive.DriveFormat + "|" + drive.TotalSize).ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>Links every mounted root with its serial number, marking shared serial numbers.</summary>
        public static DoubleKeyLazyConcurrentDictionary<string, string, VolumeLetterSerialNumberLink> LinkRootNamesWithVolumeSerialNumbers()
        {
            var links = new DoubleKeyLazyConcurrentDictionary<string, string, VolumeLetterSerialNumberLink>(false);
            foreach (var drive in GetDrives())
            {
                var rootName = drive.RootDirectory.FullName;
                var serialNumber = GetVolumeSerialNumberByRootName(rootName);
                if (string.IsNullOrEmpty(serialNumber))
                {
                    continue;
                }

                var link = new VolumeLetterSerialNumberLink
                {
                    VolumeLetter = rootName,
                    VolumeSerialNumber = serialNumber,
                    Key = (rootName, serialNumber)
                };
                UpdateVolumeInfoDuplicationStatus(links, link);
                links.TryAdd(link);
            }

            return links;
        }

        /// <summary>When a linked root has the same serial number, both are marked duplicated.</summary>
        public static void UpdateVolumeInfoDuplicationStatus(DoubleKeyLazyConcurrentDictionary<string, string, VolumeLetterSerialNumberLink> links, VolumeLetterSerialNumberLink link)
        {
            foreach (var other in links.Values.Where(l => l.VolumeSerialNumber == link.VolumeSerialNumber && l.VolumeLetter != link.VolumeLetter))
            {
                other.IsDuplicatedVolumeInfo = true;
                link.IsDuplicatedVolumeInfo = true;
            }
        }

        /// <summary>Total size and the free space available to this user on the volume at the root.</summary>
        public static bool GetDiskFreeSpace(string rootFullName, out ulong totalDiskSize, out ulong freeSpace)
        {
            var drive = new DriveInfo(GetRootNameFromPath(rootFullName));
            totalDiskSize = (ulong)drive.TotalSize;
            freeSpace = (ulong)drive.AvailableFreeSpace;
            return true;
        }

        private static IEnumerable<DriveInfo> GetDrives()
        {
            return DriveInfo.GetDrives().Where(d =>
            {
                try
                {
                    return d.IsReady;
                }
                catch (IOException)
                {
                    return false;
                }
            });
        }

        private static bool IsUnder(string fullPath, string root, StringComparison comparison)
        {
            if (!fullPath.StartsWith(root, comparison))
            {
                return false;
            }

            return fullPath.Length == root.Length
                   || root.EndsWith(Path.DirectorySeparatorChar.ToString())
                   || fullPath[root.Length] == Path.DirectorySeparatorChar;
        }

        /// <summary>The device mounted at the root, from /proc/mounts.</summary>
        private static string GetMountedDevice(string rootName)
        {
            const string mountsPath = "/proc/mounts";
            if (!File.Exists(mountsPath))
            {
                return null;
            }

            var mountPoint = rootName.Length > 1 ? rootName.TrimEnd('/') : rootName;
            return File.ReadAllLines(mountsPath)
                .Select(line => line.Split(' '))
                .Where(parts => parts.Length > 1 && parts[1].Replace("\\040", " ") == mountPoint)
                .Select(parts => parts[0])
                .LastOrDefault();
        }

        private static uint Fnv1a(string text)
        {
            var hash = 2166136261;
            foreach (var b in Encoding.UTF8.GetBytes(text))
            {
                hash = (hash ^ b) * 16777619;
            }

            return hash;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);
    }
}
