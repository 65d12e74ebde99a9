/*
 * Declares the contract of a license activator that COM clients can bind to through a fixed
 * interface GUID. An instance is set up from a product id and two key strings. Its members cover
 * setting a server name, dialect code and product key, and activating online or manually,
 * optionally against a named license file. They also cover deactivation, reading the hardware
 * code, tuning per-component hardware matching points for PCs and laptops, and trial-day handling.
 * Errors surface through the message and code properties.
 */
using System;
using System.Runtime.InteropServices;

namespace WelreNor
{
    /// <summary>
    /// COM clients find the interface by this identifier, so changing it breaks existing bindings.
    /// </summary>
    [GuidAttribute("D32E3324-26F7-47da-BE17-9390987FA385")]
    public interface ILicenseActivator
    {
        string IPLSA_ERROR_MSG { get; set; }
        int IPLSA_ERROR_CODE { get; set; }
        void ICreateLicenseActivator(string Iprodid, string Imodulus_N, string Ipublickey);
        void IPLSA_set_servername(string Iservername);
        bool IPLSA_set_dialectcode(string Idialectcode);
        bool IPLSA_set_product_key(string Iproductkey);
        string IPLSA_get_product_key();
        bool IPLSA_is_activated();
        bool IPLSA_activate();
        bool IPLSA_activate(string ILicenseFileName);
        string IPLSA_get_hardware_code();
        bool IPLSA_verify_productkey();
        bool IPLSA_manual_activate(string I_activation_code);
        bool IPLSA_manual_activate(string I_activation_code, string ILicense_FileName);
        /// <summary>
        /// Thresholds and points are Byte values, so each is limited to 0 through 255.
        /// </summary>
        void IPLSA_change_threshold_hardware_match_point_parm_PC(Byte I_threshold_hardware_match_point);
        void IPLSA_change_threshold_hardware_match_point_parm_LAPTOP(Byte I_threshold_hardware_match_point);
        void IPLSA_change_CDROM_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_CONTROLLER_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_CPU_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_HARDDISK_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_MACADDRESS_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_MOTHERBOARD_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_VIDEOCARD_parm(Byte PC_matching_point, Byte PC_missing_point, Byte LAPTOP_matching_point, Byte LAPTOP_missing_point);
        void IPLSA_change_trial_days(int Trial_days);
        bool IPLSA_deactivate();
        bool IPLSA_deactivate(string ILicenseFileName);
        /// <summary>
        /// The remaining day count comes back through the ref parameter, separate from the bool
        /// result.
        /// </summary>
        bool IPLSA_get_trial_remain_days(ref int remain_trial_days);
        bool IPLSA_is_trial_version_activated();
        bool IPLSA_trial_version_activate();
    }
}
