/*
 * Builds a machine hardware code from WMI data. get_hardwarecode first calls every get_* query,
 * which fill the string fields and the laptop flag. It then hashes each present string to a small
 * number, packs those numbers behind the laptop flag into one ulong, adds a check bit and passes
 * the hex text to PL_PKIClass.Encode. The queries share state only through the instance fields, so
 * all of them must run before packing. A component whose query finds nothing or throws keeps its
 * default, so its slot stays 0.
 */
using System.Management;
using System.Text;
using System.Security.Cryptography;

namespace WelreNor
{
    public class PL_HardwareInfo
    {
        // Hardware-info를 채우기 위해 사용되는 길이표현값
        // Hshort_len는 짧은 Hardware-info을 표현하는 비트길이
        // Hlong_len는 긴 Hardware-info을 표현하는 비트길이
        private ulong Hshort_len = 15; 
        /// <summary>
        /// Both values serve as the modulus for hashed components and, plus one, as the radix of
        /// their slot. 15 yields 1 to 15 in a base-16 digit, and 255 yields 1 to 255 in a base-256
        /// digit, leaving 0 to mean the component was not found.
        /// </summary>
        private ulong Hlong_len = 255;

        // hardware_key 생성을 위한 스트링 값
        private string HdiskModel = null;
        private string CdRomModel = null;
        private string ScsiController = null;
        private string IdeController = null;        
        private string MotherBoard = null;
        private string MacAddress = null;
        private string VideoCard = null;
        private string CpuModel = null;
        private string CpuSerialNumber = null;

        // hardware_key 생성을 위한 최종 길이표현값 
        // Hshort_len 과 hash 알고리즘 출력값에 의해 결정된다. 
        private ulong disk_hash = 0;
        private ulong cdrom_hash = 0;
        private ulong controller_hash = 0;
        private ulong board_hash = 0;
        private ulong network_hash = 0;
        private ulong display_hash = 0;
        private ulong cpu_hash = 0;
        /// <summary>
        /// Set to 1 for a laptop; it picks the leading value 2 or 3 of the packed code.
        /// </summary>
        private ulong is_laptop = 0;

        private char Hlog_flag = ' ';

        public PL_HardwareInfo()
        {
            Hset_logflag();
        }

        /// <summary>
        /// The log flag is fetched once here and reused by every later log call.
        /// </summary>
        private void Hset_logflag()
        {
            PLSA_Error error = new PLSA_Error(Hlog_flag);
            Hlog_flag = error.get_log_flag();
        }

        private bool H_Log_print(string ifunction_name, int iposition)
        {
            return H_Log_print(ifunction_name, iposition, "");
        }
        /// <summary>
        /// A new PLSA_Error is built per message with the stored flag. Position 0 marks method
        /// entry, and 1 marks the point in get_hardwarecode after hashing.
        /// </summary>
        private bool H_Log_print(string ifunction_name, int iposition, string iexplanation)
        {
            PLSA_Error error = new PLSA_Error(Hlog_flag);
            return error.Log_print(ifunction_name, iposition, iexplanation);
        }

        // chassistype에 대하여 얻어서 짜투리값에 사용한다. 
        private void get_chassistype()
        {
            H_Log_print("get_chassistype", 0);
            try
            {
                // If the query returns no enclosure, is_laptop keeps its value; with several, the
                // last one decides.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher
                    ("SELECT * FROM Win32_SystemEnclosure  where tag = 'system enclosure 0'");
                
                ManagementObjectCollection managementObjectCollection = searcher.Get();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    short[] chassistype = managementObject.Properties["ChassisTypes"].Value as short[];
                    // Only the first chassis type is checked. A missing property or empty array
                    // throws here and sends control to the battery fallback.
                    short chassis_value = chassistype[0];

                    // Values 8 through 14 count as laptop, so 10 gives 1 and 3 gives 0.
                    if(chassis_value > 7 && chassis_value < 15)
                    {
                        is_laptop = 1;
                    }
                    else
                    {
                        is_laptop = 0;
                    }
                }
            }
            catch
            {               
                // Exceptions raised inside this fallback are not caught here and propagate out of
                // get_hardwarecode.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher
                    ("SELECT * FROM Win32_Battery");

                foreach (ManagementObject managementObject in searcher.Get())
                {
                    string battery_status = "";
                    try
                    {
                        battery_status = managementObject["BatteryStatus"].ToString();
                    }
                    catch
                    {
                        // An unreadable status is treated as "10", which leaves is_laptop
                        // unchanged.
                        battery_status = "10";
                    }

                    if (battery_status != "10")
                    {
                        is_laptop = 1;
                    }
                    // Only the first battery is examined.
                    break;
                }
            }
            return;
        }
        // harddisk 에 대하여 얻어온다. 
        private void get_hardisk_info()
        {
            H_Log_print("get_hardisk_info", 0);
            try
            {
                ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

                foreach (ManagementObject share in searcher.Get())
                {
                    // Only the first drive is used. If reading the property throws, HdiskModel
                    // keeps its earlier value, and the other single-value queries below behave the
                    // same way.
                    HdiskModel = share["Model"].ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_cdrom_info()
        {
            H_Log_print("get_cdrom_info", 0);
            try
            {
                ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_CDROMDrive");

                foreach (ManagementObject share in searcher.Get())
                {
                    CdRomModel = share["Name"].ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_scsicontroller_info()
        {
            H_Log_print("get_scsicontroller_info", 0);
            try
            {
                ManagementObjectSearcher searcher =
                   new ManagementObjectSearcher("SELECT * FROM Win32_SCSIController");

                foreach (ManagementObject share in searcher.Get())
                {
                    ScsiController = share["Name"].ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_idecontroller_info()
        {
            H_Log_print("get_idecontroller_info", 0);
            try
            {
                ManagementObjectSearcher searcher =
                   new ManagementObjectSearcher("SELECT * FROM Win32_IDEController");

                foreach (ManagementObject share in searcher.Get())
                {
                    IdeController = share["Name"].ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_motherboard_info()
        {
            H_Log_print("get_motherboard_info", 0);
            // Reset so the concatenation below does not append to text from an earlier call.
            this.MotherBoard = null;
            try
            {
                ManagementObjectSearcher searcher =
                 new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");

                foreach (ManagementObject share in searcher.Get())
                {
                    this.MotherBoard = this.MotherBoard + share["Manufacturer"].ToString();
                    // If reading Product throws, MotherBoard keeps only the manufacturer text
                    // already appended.
                    this.MotherBoard = this.MotherBoard + share["Product"].ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_networkadaptor_info()
        {
            H_Log_print("get_networkadaptor_info", 0);
            try
            {
                ManagementObjectSearcher searcher =
                 new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");

                foreach (ManagementObject share in searcher.Get())
                {
                    // The first adapter with IP enabled supplies the MAC address; adapters without
                    // IP are skipped.
                    if ((bool)share["IPEnabled"] == true)
                    {
                        MacAddress = share["MACAddress"].ToString();
                        break;
                    }
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_videocard_info()
        {
            H_Log_print("get_videocard_info", 0);
            try
            {
                ManagementObjectSearcher searcher =
                 new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");

                foreach (ManagementObject share in searcher.Get())
                {
                    VideoCard = share["Name"].ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        private void get_cpu_info()
        {
            H_Log_print("get_cpu_info", 0);
            try
            {
                ManagementClass searcher =
                new ManagementClass("Win32_Processor");

                ManagementObjectCollection managementObjectCollection = searcher.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // ProcessorId is read before Name, so a failure on Name leaves the serial set
                    // and the model null.
                    CpuSerialNumber = managementObject.Properties["ProcessorId"].Value.ToString();

                    CpuModel = managementObject.Properties["Name"].Value.ToString();
                    break;
                }
                return;
            }
            catch
            {
                return;
            }
        }

        // 기계의 Hardware-code를 생성한다. 
        public string get_hardwarecode()
        {
            H_Log_print("get_hardwarecode", 0);

            // 관련 시스템 하드웨어 문자열 얻어오기
            get_chassistype();
            get_hardisk_info();
            get_cdrom_info();
            get_scsicontroller_info();
            get_idecontroller_info();
            get_motherboard_info();
            get_networkadaptor_info();
            get_videocard_info();
            get_cpu_info();


            if (this.HdiskModel != null)
            {
                // Example: a last MD5 byte of 200 gives 200 % 15 = 5, stored as 6.
                this.disk_hash = hash(this.HdiskModel) % Hshort_len + 1;
            }

            if (this.CdRomModel != null)
            {
                this.cdrom_hash = hash(this.CdRomModel) % Hshort_len + 1;
            }
            // A SCSI controller name takes precedence; the IDE name is used only when no SCSI name
            // was found.
            if (this.ScsiController != null)
            {
                this.controller_hash = hash(this.ScsiController) % Hshort_len + 1;
            }
            else if (this.IdeController != null)
            {
                this.controller_hash = hash(this.IdeController) % Hshort_len + 1;
            }

            if (this.MotherBoard != null)
            {
                this.board_hash = hash(this.MotherBoard) % Hshort_len + 1;

            }
            if (this.MacAddress != null)
            {
                // The MAC address gets a full base-256 slot, so a byte of 200 gives 200 % 255 + 1
                // = 201.
                this.network_hash = hash(this.MacAddress) % Hlong_len + 1;
            }
            if (this.VideoCard != null)
            {
                this.display_hash = hash(this.VideoCard) % Hshort_len + 1;
            }

            if (this.CpuModel != null || this.CpuSerialNumber != null)
            {
                // Concatenation treats a null part as empty, so either the model or the serial
                // alone still yields a slot value.
                this.cpu_hash = hash(this.CpuModel + this.CpuSerialNumber) % Hlong_len + 1;
            }

            H_Log_print("get_hardwarecode", 1);

                // Packing uses mixed radix. For a laptop with disk 6, cdrom 0 and controller 1,
                // the value runs 3, then 3*16+6 = 54, 54*16+0 = 864, 864*16+1 = 13825, and so on.
                // Five base-16 digits and two base-256 digits follow the leading 2 or 3, so the
                // total stays below 2 to the 38th and the shift below cannot overflow.
                ulong hwcode = 2 + is_laptop;
                hwcode = hwcode * (Hshort_len + 1) + disk_hash;
                hwcode = hwcode * (Hshort_len + 1) + cdrom_hash;
                hwcode = hwcode * (Hshort_len + 1) + controller_hash;
                hwcode = hwcode * (Hshort_len + 1) + board_hash;
                hwcode = hwcode * (Hlong_len + 1) + network_hash;
                hwcode = hwcode * (Hshort_len + 1) + display_hash;
                hwcode = hwcode * (Hlong_len + 1) + cpu_hash;

                PL_PKIClass pk = new PL_PKIClass();
                // The check bit is the low bit of PL_PKIClass.checksum taken over the packed
                // value.
                ulong checkbit = pk.checksum(hwcode) % 2;
                // After the shift the two low bits are free: bit 0 receives the check bit and bit
                // 1 stays 0.
                hwcode <<= 2; // object size is increased. 
                if (checkbit == 1)
                {
                    hwcode++;
                }
                // The value is handed over as lowercase hexadecimal without leading zeros.
                return pk.Encode(hwcode.ToString("x"));
            
        }

        /// <summary>
        /// Returns the last byte of the MD5 digest of the ASCII string.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private ulong hash(string str)
        {
            H_Log_print("hash", 0);
            // A null string yields 0 without hashing.
            if (str == null)
            {
                return 0;
            }
            MD5 md5 = MD5.Create();//실제로 md5 class는 HashAlgorithm의 객체들의 상속으로 구축된다. 
            // Encoding.ASCII turns characters outside ASCII into '?', so names differing only in
            // such characters hash alike.
            byte[] result = md5.ComputeHash(Encoding.ASCII.GetBytes(str));//result값은 16(16 x 8 = 128bit)길이이다. 
            // The result is a single byte, 0 to 255, which the caller reduces further by its
            // modulus.
            return result[result.Length - 1];
        }
    }
}
