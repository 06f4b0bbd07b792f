/*
 * Reads hardware identifiers and classifies the machine as virtual or physical. The identifiers
 * are disk, BIOS, baseboard and system serials, the system UUID, and the serial of the volume
 * holding the Windows system folder. Every WMI read goes through ReadWmi, which returns the first
 * non-blank value of one property across all instances of a class. Each reader catches its own
 * errors and returns an empty string, so callers get no exceptions and must treat empty as
 * unknown.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;

namespace MyLicenseLib
{
    // Donanım kimliği kaynakları: her biri hata durumunda boş metin döndürür
    public static partial class HardwareInfo
    {
        private static string GetPhysicalMediaSerial() => ReadWmi("Win32_PhysicalMedia", "SerialNumber");

        private static string GetDiskDriveSerial() => ReadWmi("Win32_DiskDrive", "SerialNumber");

        private static string GetSystemUuid() => ReadWmi("Win32_ComputerSystemProduct", "UUID");

        private static string GetBiosSerial() => ReadWmi("Win32_BIOS", "SerialNumber");

        private static string GetBaseBoardSerial() => ReadWmi("Win32_BaseBoard", "SerialNumber");

        private static string GetSystemVolumeSerialNumber()
        {
            try
            {
                string root = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
                // Only the root is queried, for example C:\ from C:\Windows\System32. The serial
                // is printed as eight upper-case hex digits, so 0x1A2B gives 00001A2B. An empty
                // root or a false return falls through to the empty string.
                if (!string.IsNullOrEmpty(root) && GetVolumeInformation(root, null, 0, out uint serial, out _, out _, null, 0))
                    return serial.ToString("X8");
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Üretici ve modele göre cihaz tipi: sanal makinede "Sanal Sunucu", değilse fiziksel bilgisayar.
        /// </summary>
        public static string GetSystemTypeDescription()
        {
            try
            {
                // If both reads come back empty, the text is empty and the result below is just
                // the kind, without parentheses.
                string text = (ReadWmi("Win32_ComputerSystem", "Manufacturer") + " " + ReadWmi("Win32_ComputerSystem", "Model")).Trim();
                string lower = text.ToLowerInvariant();
                string[] virtualMarks = { "virtual", "vmware", "virtualbox", "qemu", "kvm", "xen", "hyper-v", "bochs", "parallels" };
                // This is a substring test on the lower-cased text. For example, manufacturer
                // "Microsoft Corporation" and model "Virtual Machine" contain "virtual" and give
                // "Sanal Sunucu (Microsoft Corporation Virtual Machine)".
                string kind = virtualMarks.Any(lower.Contains) ? "Sanal Sunucu" : "Fiziksel Bilgisayar";
                return text.Length > 0 ? kind + " (" + text + ")" : kind;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string ReadWmi(string wmiClass, string property)
        {
            try
            {
                // The query is built by concatenation, so class and property must be plain WMI
                // names, and every caller here passes literals.
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        string value = item[property]?.ToString()?.Trim();
                        // Null or blank values are skipped, so an instance with an empty serial
                        // does not hide a later one, and with no usable value the method returns
                        // the empty string.
                        if (!string.IsNullOrEmpty(value)) return value;
                    }
                }
            }
            catch { }
            return string.Empty;
        }
    }
}
