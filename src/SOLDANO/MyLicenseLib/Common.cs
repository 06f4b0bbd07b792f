/*
 * Issues and checks signed license strings, and derives a machine identifier that ties a license
 * to one computer. GenerateKey turns the License object into JSON and appends an HMAC-SHA256
 * signature in Base64 after a '|'. ValidateKey splits that string, recomputes the signature with
 * the same secret, then reads the JSON back and rejects a license that has expired or whose
 * HardwareID differs from the identifier HardwareInfo computes now. HardwareInfo tries a fixed
 * sequence of sources in turn, skipping placeholder and virtual-disk values, and falls back to a
 * name-based value built from the machine name.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace MyLicenseLib
{
    // 1. Lisans detayları
    public class License
    {
        public DateTime ExpirationDate { get; set; }
        public string ProductName { get; set; }
        public string Owner { get; set; }
        
        // Lisansın donanıma bağlanması için eklenen ID alanı
        public string HardwareID { get; set; }

        // Lisans anahtarı üretme
        public string GenerateKey(string secret)
        {
            // All public properties are serialized, so every field must be set before signing, and
            // no string field may contain '|', because ValidateKey accepts only exactly two parts.
            string dataToSign = JsonConvert.SerializeObject(this);
            
            // The HMAC key is the UTF-8 bytes of the secret, so ValidateKey must receive the
            // identical string or every signature will differ.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] signatureBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(dataToSign));
                string signature = Convert.ToBase64String(signatureBytes);
                
                // The resulting key has the form json|base64signature, and the JSON stays readable
                // in it.
                return dataToSign + "|" + signature;
            }
        }

        // Lisans doğrulama
        public static bool ValidateKey(string licenseKey, string secret)
        {
            // A null licenseKey throws here instead of returning false.
            string[] parts = licenseKey.Split('|');
            if (parts.Length != 2) return false;

            string dataToSign = parts[0];
            string providedSignature = parts[1];

            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] computedHashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(dataToSign));
                string computedSignature = Convert.ToBase64String(computedHashBytes);

                // The signature is checked before deserializing, so only JSON signed with the
                // secret is ever parsed.
                if (computedSignature != providedSignature)
                    return false;
            }

            // İmza doğruysa JSON'u ayrıştır
            License currentLicense;
            try
            {
                // Malformed JSON makes the method return false through the catch instead of
                // throwing.
                currentLicense = JsonConvert.DeserializeObject<License>(dataToSign);
            }
            catch { return false; }

            // Tarih Kontrolü: Lisans süresi geçmiş mi?
            if (DateTime.Now > currentLicense.ExpirationDate)
                return false;

            // Donanım Kimliği Kontrolü
            string activeHardwareId = HardwareInfo.GetHardDriveSerialNumber();
            // A key issued for one machine fails on another because the live identifier differs,
            // for example a license bound to "ABC123" compared against "XYZ789".
            if (!string.Equals(currentLicense.HardwareID, activeHardwareId, StringComparison.InvariantCultureIgnoreCase))
                return false;

            // Reached only after the signature, the expiry date and the hardware checks have all
            // passed.
            return true;
        }
    }

    // 2. Donanım Bilgisi Yönetimi
    public static partial class HardwareInfo
    {
        /// <summary>
        /// Win32 call that fills a volume's name, serial number, component length, flags and
        /// file-system name for a given root path.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetVolumeInformation(
            string rootPathName,
            StringBuilder volumeNameBuffer,
            int volumeNameSize,
            out uint volumeSerialNumber,
            out uint maximumComponentLength,
            out uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer,
            int fileSystemNameSize);

        // Geriye uyumlu isimlendirme (mevcut kodların çalışmaya devam etmesi için)
        public static string GetHardDriveSerialNumber()
        {
            // Returns exactly what GetHardwareId returns.
            return GetHardwareId();
        }

        /// <summary>
        /// Donanım Kimliği üretir. Bu method sırasıyla;
        /// 1. Fiziksel medya seri numarası
        /// 2. Disk sürücüsü seri numarası
        /// 3. Sistem Kimliği (UUID)
        /// 4. BIOS seri numarası
        /// 5. Anakart seri numarası
        /// 6. OS Makine Parmak İzi (MachineGuid)
        /// 7. Sistem volüm seri numarası
        /// 8. MAC Adresi
        /// kaynaklarını dener ve ilk geçerli değeri döndürür.
        /// </summary>
        public static string GetHardwareId()
        {
            // 1. Fiziksel disk (SSD/HDD) seri numarası
            string physicalMediaSerial = GetPhysicalMediaSerial();
            // The first source that passes its checks wins, so reordering these steps changes the
            // identifier on machines that already have one, and licenses bound to the old value
            // stop validating.
            if (IsValidHardwareId(physicalMediaSerial) && !IsGenericVirtualSerial(physicalMediaSerial))
                return physicalMediaSerial;

            // 2. DiskDrive WMI bilgisi
            string diskDriveSerial = GetDiskDriveSerial();
            if (IsValidHardwareId(diskDriveSerial) && !IsGenericVirtualSerial(diskDriveSerial))
                return diskDriveSerial;

            // 3. Sistem ürün UUID'si
            string sysUuid = GetSystemUuid();
            // UUID sources are checked with IsValidUuid rather than the virtual-serial filter,
            // because a GUID never matches those disk names.
            if (IsValidUuid(sysUuid))
                return sysUuid;

            // 4. Fiziksel BIOS Seri Numarası
            string biosSerial = GetBiosSerial();
            if (IsValidHardwareId(biosSerial) && !IsGenericVirtualSerial(biosSerial))
                return biosSerial;

            // 5. Anakart Seri Numarası
            string baseboardSerial = GetBaseBoardSerial();
            if (IsValidHardwareId(baseboardSerial) && !IsGenericVirtualSerial(baseboardSerial))
                return baseboardSerial;

            // 6. Windows MachineGuid (Değişmez kurulum parmak izi)
            string machineGuid = GetWindowsMachineGuid();
            if (IsValidUuid(machineGuid))
                return machineGuid;

            // 7. Sistem Volüm Seri Numarası
            string volumeSerial = GetSystemVolumeSerialNumber();
            // Volume serial and MAC only need the general validity check.
            if (IsValidHardwareId(volumeSerial))
                return volumeSerial;

            // 8. Ethernet veya Wi-Fi MAC Adresi
            string macAddress = GetMacAddress();
            if (IsValidHardwareId(macAddress))
                return macAddress;

            // Tümü başarısız olursa makine ismine dayalı stabil bir fallback
            return "UCK-" + Environment.MachineName;
        }

        /// <summary>
        /// Tries the 64-bit registry view first, so a 32-bit process reads the real key instead of
        /// the redirected one, then tries the default view, and returns an empty string if both
        /// fail.
        /// </summary>
        private static string GetWindowsMachineGuid()
        {
            try
            {
                // 64 Bit registry'den okumayı dene
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)
                                                                                   .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    if (key != null)
                    {
                        object val = key.GetValue("MachineGuid");
                        if (val != null)
                        {
                            string guid = val.ToString()?.Trim();
                            // Upper-cased so that the same GUID gives the same identifier whatever
                            // case it was stored in.
                            if (IsValidUuid(guid)) return guid.ToUpperInvariant();
                        }
                    }
                }
            }
            catch { }

            // Yedek: Standart registry üzerinden oku
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    if (key != null)
                    {
                        object val = key.GetValue("MachineGuid");
                        if (val != null)
                        {
                            string guid = val.ToString()?.Trim();
                            if (IsValidUuid(guid)) return guid.ToUpperInvariant();
                        }
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        private static string GetMacAddress()
        {
            try
            {
                // Returns the first adapter, in enumeration order, that is up and is neither
                // loopback nor tunnel, and whose address passes the checks below.
                foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                        nic.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback &&
                        nic.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel)
                    {
                        string mac = nic.GetPhysicalAddress()?.ToString();
                        // A 6-byte address is printed as 12 hex digits with no separators, so
                        // shorter strings are skipped.
                        if (!string.IsNullOrEmpty(mac) && mac.Length >= 12)
                        {
                            // An all-zero address such as 000000000000 is rejected and the next
                            // adapter is tried.
                            if (!mac.All(c => c == '0'))
                                return mac;
                        }
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        // Kimlik geçerli mi kontrol edici metotlar
        public static bool IsValidHardwareId(string id)
        {
            // Trims the value, requires at least 4 characters, and rejects known placeholder texts
            // case-insensitively, so "To Be Filled By O.E.M." returns false.
            if (string.IsNullOrWhiteSpace(id)) return false;
            id = id.Trim();

            if (id.Length < 4) return false;

            string lower = id.ToLowerInvariant();
            if (lower == "none" || 
                lower == "to be filled by o.e.m." || 
                lower == "default string" || 
                lower == "system serial number" || 
                lower == "chassis serial number" || 
                lower == "123456789" || 
                lower == "0123456789")
            {
                return false;
            }

            // Rejects strings made only of zeros and separators: "0000-0000" returns false, while
            // "00A0" passes.
            if (id.All(c => c == '0' || c == ' ' || c == '.' || c == '-' || c == '_'))
                return false;

            return true;
        }

        /// <summary>
        /// Rejects the three listed constant values, then accepts any parseable non-empty GUID, and
        /// otherwise accepts a non-GUID string of at least 8 characters that passes
        /// IsValidHardwareId, so "ABC12345" is valid.
        /// </summary>
        public static bool IsValidUuid(string uuid)
        {
            if (string.IsNullOrWhiteSpace(uuid)) return false;
            uuid = uuid.Trim();

            // Bilinen sahte genel UUID'ler
            if (uuid.Equals("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF", StringComparison.OrdinalIgnoreCase)) return false;
            if (uuid.Equals("00000000-0000-0000-0000-000000000000", StringComparison.OrdinalIgnoreCase)) return false;
            if (uuid.Equals("03000200-0400-0500-0006-000700080009", StringComparison.OrdinalIgnoreCase)) return false;

            if (System.Guid.TryParse(uuid, out System.Guid guidResult))
            {
                return guidResult != System.Guid.Empty;
            }

            // Standart formatta değilse minimum 8 karakterli alfanümerik olmalı
            return uuid.Length >= 8 && IsValidHardwareId(uuid);
        }

        /// <summary>
        /// A null or blank serial counts as generic, so a source that returned nothing is skipped.
        /// </summary>
        private static bool IsGenericVirtualSerial(string serial)
        {
            if (string.IsNullOrWhiteSpace(serial)) return true;
            string s = serial.Trim().ToLowerInvariant();
            if (s == "virtual hd" || 
                s == "virtual disk" || 
                s == "qemu harddisk" || 
                s == "vbox harddisk")
            {
                return true;
            }
            // Any serial starting with "vb" and at most 14 characters long is treated as generic:
            // "vbabc123-4567" (13 characters) is rejected, while a 15-character one is kept.
            if (s.StartsWith("vb") && s.Length <= 14)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sistemin sanal makine üzerinde çalışıp çalışmadığını kontrol eder.
        /// </summary>
        public static bool IsVirtualMachine()
        {
            // True only when the description begins with "Sanal Sunucu" (case ignored), so
            // changing that text changes this result.
            string systemInfo = HardwareInfo.GetSystemTypeDescription();
            return systemInfo.StartsWith("Sanal Sunucu", StringComparison.OrdinalIgnoreCase);
        }
    }
}
