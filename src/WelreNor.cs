/*
 * Exposes a licensing library to COM through two classes with fixed GUIDs and no generated class
 * interface, so callers go through ISecureKeyGen and ILicenseActivator. Each wrapper holds one
 * inner object, which its ICreate method builds from a product id, a modulus and a public key, and
 * then forwards each interface call to it. The ICreate method must run first, because until then
 * the inner field is null. PL_PKIClass raises hex-string numbers to the public exponent modulo the
 * modulus, block by block, and converts between hex, ASCII and a 32-symbol alphabet. Every
 * PL_PKIClass method first logs its own name through PLSA_Error.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

using System.IO;

namespace WelreNor
{
    /// <summary>
    /// The explicit GUID keeps the COM class identity stable, and ClassInterfaceType.None limits
    /// COM clients to the ISecureKeyGen members implemented below.
    /// </summary>
    [GuidAttribute("D744353A-DEBB-4071-9845-03B52D958B08"), ClassInterface(ClassInterfaceType.None)]
    public class SecureKeyGen : WelreNor.ISecureKeyGen
    {
        /// <summary>
        /// Null until ICreateSecureKeyGen runs. Every member below except the constructor
        /// dereferences it, so calling any of them first throws NullReferenceException.
        /// </summary>
        private WelreNor.PL_SecureKeyGenClass mylicense;

        public SecureKeyGen()
        {
        }
        /// <summary>
        /// Reads and writes the message stored on the inner key generator, so it reflects the last
        /// call made through that object.
        /// </summary>
        public string IPLSG_ERROR_MSG
        {
            get
            {
                return mylicense.PLSG_ERROR_MSG;
            }
            set
            {
                mylicense.PLSG_ERROR_MSG = value;
            }
        }
        public int IPLSG_ERROR_CODE
        {
            get
            {
                return mylicense.PLSG_ERROR_CODE;
            }
            set
            {
                mylicense.PLSG_ERROR_CODE = value;
            }
        }
        /// <summary>
        /// Replaces any earlier inner object, which discards its error code, message and any key it
        /// held.
        /// </summary>
        void WelreNor.ISecureKeyGen.ICreateSecureKeyGen(string Iprodid, string Imodulus_N, string Ipublickey)
        {
            mylicense = new PL_SecureKeyGenClass(Iprodid, Imodulus_N, Ipublickey);
        }
        bool WelreNor.ISecureKeyGen.IPLSG_verify_product_key()
        {
            return mylicense.PLSG_verify_productkey();
        }
        bool WelreNor.ISecureKeyGen.IPLSG_set_dialectcode(string Idialectcode)
        {
            return mylicense.PLSG_set_dialectcode(Idialectcode);
        }
        string WelreNor.ISecureKeyGen.IPLSG_get_payload()
        {
            return mylicense.PLSG_get_payload();
        }
        /// <summary>
        /// The string is passed by ref so the inner object can write the key back to the caller.
        /// The bool return reports success.
        /// </summary>
        bool WelreNor.ISecureKeyGen.IPLSG_get_productkey(ref string OproductKey)
        {
            return mylicense.PLSG_get_productkey(ref OproductKey);
        }
        /// <summary>
        /// Same as the overload above, but forwards an explicit license file name instead of
        /// leaving the file choice to the inner object.
        /// </summary>
        bool WelreNor.ISecureKeyGen.IPLSG_get_productkey(ref string OproductKey, string ILicenseFileName)
        {
            return mylicense.PLSG_get_productkey(ref OproductKey, ILicenseFileName);
        }
        bool WelreNor.ISecureKeyGen.IPLSG_keep_productkey(string IproductKey)
        {
            return mylicense.PLSG_keep_productkey(IproductKey);
        }
        bool WelreNor.ISecureKeyGen.IPLSG_keep_productkey(string IproductKey, string ILicenseFileName)
        {
            return mylicense.PLSG_keep_productkey(IproductKey, ILicenseFileName);
        }
        bool WelreNor.ISecureKeyGen.IPLSG_set_productkey(string IproductKey)
        {
            return mylicense.PLSG_set_productkey(IproductKey);
        }
    }

    /// <summary>
    /// Second COM-visible class. As with SecureKeyGen, its GUID is fixed and clients see only
    /// ILicenseActivator.
    /// </summary>
    [GuidAttribute("9E7486F1-ABB0-4935-BA10-0D0EEC4916DF"), ClassInterface(ClassInterfaceType.None)]
    public class LicenseActivator : WelreNor.ILicenseActivator
    {
        /// <summary>
        /// Null until ICreateLicenseActivator runs. Every member except the constructor and
        /// IPLSA_get_hardware_code dereferences it.
        /// </summary>
        private WelreNor.PL_SecureActivatorClass myactivator;

        public LicenseActivator()
        {
        }
        public string IPLSA_ERROR_MSG
        {
            get
            {
                return myactivator.PLSA_ERROR_MSG;
            }
            set
            {
                myactivator.PLSA_ERROR_MSG = value;
            }
        }
        public int IPLSA_ERROR_CODE
        {
            get
            {
                return myactivator.PLSA_ERROR_CODE;
            }
            set
            {
                myactivator.PLSA_ERROR_CODE = value;
            }
        }
        /// <summary>
        /// Building a new activator drops any server name, thresholds or trial days set on the
        /// previous one.
        /// </summary>
        void WelreNor.ILicenseActivator.ICreateLicenseActivator(string Iprodid, string Imodulus_N, string Ipublickey)
        {
            myactivator = new PL_SecureActivatorClass(Iprodid, Imodulus_N, Ipublickey);
        }
        void WelreNor.ILicenseActivator.IPLSA_set_servername(string Iservername)
        {
            myactivator.PLSA_set_servername(Iservername);
        }
        bool WelreNor.ILicenseActivator.IPLSA_set_dialectcode(string Idialectcode)
        {
            return myactivator.PLSA_set_dialectcode(Idialectcode);
        }
        bool WelreNor.ILicenseActivator.IPLSA_set_product_key(string Iproductkey)
        {
            return myactivator.PLSA_set_product_key(Iproductkey);
        }
        string WelreNor.ILicenseActivator.IPLSA_get_product_key()
        {
            return myactivator.PLSA_get_product_key();
        }
        bool WelreNor.ILicenseActivator.IPLSA_is_activated()
        {
            return myactivator.PLSA_is_activated();
        }
        bool WelreNor.ILicenseActivator.IPLSA_activate()
        {
            return myactivator.PLSA_activate();
        }
        bool WelreNor.ILicenseActivator.IPLSA_activate(string ILicenseFileName)
        {
            return myactivator.PLSA_activate(ILicenseFileName);
        }
        /// <summary>
        /// The only member that does not use myactivator, so it works before
        /// ICreateLicenseActivator. Each call builds a fresh PL_HardwareInfo.
        /// </summary>
        string WelreNor.ILicenseActivator.IPLSA_get_hardware_code()
        {
            PL_HardwareInfo myhardwareinfo = new PL_HardwareInfo();

            return myhardwareinfo.get_hardwarecode();

        }
        bool WelreNor.ILicenseActivator.IPLSA_verify_productkey()
        {
            return myactivator.PLSA_verify_productkey();
        }
        bool WelreNor.ILicenseActivator.IPLSA_manual_activate(string I_activation_code)
        {
            return myactivator.PLSA_manual_activate(I_activation_code);
        }
        bool WelreNor.ILicenseActivator.IPLSA_manual_activate(string I_activation_code, string ILicense_FileName)
        {
            return myactivator.PLSA_manual_activate(I_activation_code, ILicense_FileName);
        }

        /// <summary>
        /// The threshold is a byte, so callers can pass only 0 to 255. The PC and LAPTOP variants
        /// set separate values.
        /// </summary>
        void WelreNor.ILicenseActivator.IPLSA_change_threshold_hardware_match_point_parm_PC(byte I_threshold_hardware_match_point)
        {
            myactivator.PLSA_change_threshold_hardware_match_point_parm_PC(I_threshold_hardware_match_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_threshold_hardware_match_point_parm_LAPTOP(byte I_threshold_hardware_match_point)
        {
            myactivator.PLSA_change_threshold_hardware_match_point_parm_LAPTOP(I_threshold_hardware_match_point);
        }

        /// <summary>
        /// Each of these component methods forwards four byte weights: matching and missing points,
        /// first for a PC and then for a laptop.
        /// </summary>
        void WelreNor.ILicenseActivator.IPLSA_change_CDROM_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_CDROM_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_CONTROLLER_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_CONTROLLER_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_CPU_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_CPU_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_HARDDISK_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_HARDDISK_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_MACADDRESS_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_MACADDRESS_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_MOTHERBOARD_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_MOTHERBOARD_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        void WelreNor.ILicenseActivator.IPLSA_change_VIDEOCARD_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
        {
            myactivator.PLSA_change_VIDEOCARD_parm(PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
        }

        /// <summary>
        /// Forwards the trial length unchanged. Any range check is left to the inner activator.
        /// </summary>
        void WelreNor.ILicenseActivator.IPLSA_change_trial_days(Int32 Trial_days)
        {
            myactivator.PLSA_change_trial_days(Trial_days);
        }

        bool WelreNor.ILicenseActivator.IPLSA_deactivate()
        {
            return myactivator.PLSA_deactivate();
        }

        bool WelreNor.ILicenseActivator.IPLSA_deactivate(string ILicenseFileName)
        {
            return myactivator.PLSA_deactivate(ILicenseFileName);
        }

        /// <summary>
        /// The remaining day count comes back through the ref parameter. The bool is the inner
        /// call's result.
        /// </summary>
        bool WelreNor.ILicenseActivator.IPLSA_get_trial_remain_days(ref int remain_trial_days)
        {
            return myactivator.PLSA_get_trial_remain_days(ref remain_trial_days);
        }

        bool WelreNor.ILicenseActivator.IPLSA_is_trial_version_activated()
        {
            return myactivator.PLSA_is_trial_version_activated();
        }

        bool WelreNor.ILicenseActivator.IPLSA_trial_version_activate()
        {
            return myactivator.PLSA_trial_version_activate();
        }
    }

    /// <summary>
    /// Holds one modulus and public exponent as hex strings and uses them for block-wise modular
    /// exponentiation and encoding helpers.
    /// </summary>
    public class PL_PKIClass
    {
        /// <summary>
        /// Hex digit strings for the modulus and exponent. They are set by the two-string
        /// constructor or read from a key file. The parameterless constructor leaves them null, and
        /// the math methods then throw.
        /// </summary>
        private string pki_n, public_e;
        /// <summary>
        /// The 32 symbols of the base-32 alphabet: A to Z without I, O and V, then 1 to 9. A
        /// symbol's index is its digit value.
        /// </summary>
        internal const string Base32Chars = "ABCDEFGHJKLMNPQRSTUWXYZ123456789";
        /// <summary>
        /// Passed to each PLSA_Error the logging helpers create, and to PL_BigInteger in some
        /// methods. It defaults to a space.
        /// </summary>
        private char PLKI_log_flag;
        public PL_PKIClass()
        {
            PLKI_log_flag = ' ';
        }
        /// <summary>
        /// Loads the exponent and the modulus from the file. The string returned by the loader is
        /// ignored here.
        /// </summary>
        public PL_PKIClass(string public_keyfile)
        {
            PLKI_log_flag = ' ';
            set_public_key_fromFile(public_keyfile);
        }

        public PL_PKIClass(string imodulus_n, string ipublic_e)
        {
            PLKI_log_flag = ' ';
            pki_n = imodulus_n;
            public_e = ipublic_e;
        }

        public void PLKI_set_logflag(char ilogflag)
        {
            PLKI_log_flag = ilogflag;

        }

        private bool PLKI_Log_print(string ifunction_name, int iposition)
        {
            return PLKI_Log_print(ifunction_name, iposition, "");
        }




        /// <summary>
        /// Builds a new PLSA_Error on each call, so changes to the log flag take effect on the next
        /// logged call.
        /// </summary>
        private bool PLKI_Log_print(string ifunction_name, int iposition, string iexplanation)
        {
            PLSA_Error myplkierr = new PLSA_Error(PLKI_log_flag);

            return myplkierr.Log_print(ifunction_name, iposition, iexplanation);
        }

        /// <summary>
        /// Works from the right end of the hex string, cutting blocks of exactly the modulus
        /// length. Each block's result is left-padded to one digit less. For a 4-digit modulus and
        /// 10 digits of input, the loop takes digits 6–9 and then 2–5 as blocks and stops with 2
        /// digits left. Those last 2 digits are processed without padding, so the output matches
        /// the block layout Encrypt produces.
        /// </summary>
        public string Decrypt(string message)
        {
            PLKI_Log_print("Decrypt", 0);

            string plainstr = "";
            string tmpstr;
            string hexstr2 = "";
            int num = pki_n.Length;

            while (num < message.Length)
            {
                hexstr2 = message.Substring(message.Length - num);
                message = message.Substring(0, message.Length - num);

                tmpstr = Decrypt_small(hexstr2);
                // Restores the leading zeros the big-integer conversion drops, so each block keeps
                // its fixed width when the pieces are joined.
                for (; (num - 1) > tmpstr.Length; )
                {
                    tmpstr = "0" + tmpstr;
                }
                plainstr = tmpstr + plainstr;

            }

            tmpstr = Decrypt_small(message);
            plainstr = tmpstr + plainstr;

            return plainstr;
        }
        /// <summary>
        /// Returns message raised to public_e modulo pki_n as a hex string. An empty input returns
        /// an empty string, so the final remainder in Decrypt and Encrypt can be empty.
        /// </summary>
        public string Decrypt_small(string message)
        {
            PLKI_Log_print("Decrypt_small", 0);

            if (message.Length == 0)
                return "";

            PL_BigInteger M1 = new PL_BigInteger();
            M1.PLBG_set_logflag(PLKI_log_flag);

            PL_BigInteger N1 = new PL_BigInteger(pki_n, 16);
            PL_BigInteger e1 = new PL_BigInteger(public_e, 16);

            PL_BigInteger M = new PL_BigInteger(message, 16);
            M.PLBG_set_logflag(PLKI_log_flag);


            M1 = M.modPow(e1, N1);

            return M1.toString(16);
        }
        /// <summary>
        /// Chooses how the input is turned into hex. X means it is already hex, D means base-32
        /// digits to decode, and any other value means ASCII text whose bytes become hex.
        /// </summary>
        public string Encrypt(string message, string format)
        {
            PLKI_Log_print("Encrypt", 0);

            if (format == "X")
                return Encrypt(message);
            else if (format == "D")
                return Encrypt(Decode(message));
            else
                return Encrypt(Decode(message, "X"));

        }

        /// <summary>
        /// Cuts blocks one hex digit shorter than the modulus, so each block is numerically below
        /// it. Each result is padded to the full modulus width. For a 4-digit modulus and 9 digits
        /// of input, the loop takes two 3-digit blocks and leaves 3 digits, each result becoming 4
        /// digits. Decrypt reads those 4-digit blocks back.
        /// </summary>
        public string Encrypt(string message)
        {
            PLKI_Log_print("Encrypt", 100);

            string cipherstr = "";
            string temphexstr;
            string hexstr2 = "";
            int num = pki_n.Length - 1;


            // Keeps cutting while the rest is longer than the modulus, or equal in length and
            // greater as a string. The string comparison matches numeric order only when both use
            // the same hex letter case.
            while (pki_n.Length < message.Length
               || (pki_n.Length == message.Length && pki_n.CompareTo(message) < 0))
            {
                hexstr2 = message.Substring(message.Length - num);
                message = message.Substring(0, message.Length - num);


                temphexstr = Encrypt_small(hexstr2);
                for (; (pki_n.Length) > temphexstr.Length; )
                    temphexstr = "0" + temphexstr;
                cipherstr = temphexstr + cipherstr;
            }

            temphexstr = Encrypt_small(message);
            cipherstr = temphexstr + cipherstr;


            return cipherstr;
        }
        /// <summary>
        /// Uses the same public exponent as Decrypt_small, so it delegates to that method.
        /// </summary>
        public string Encrypt_small(string message)
        {
            PLKI_Log_print("Encrypt_small", 0);

            return Decrypt_small(message);
        }

        /// <summary>
        /// Expects the exponent on the first line and the modulus on the second. The first four
        /// characters of each line are skipped. A file with fewer than two lines makes ReadLine
        /// return null and the Substring call throw.
        /// </summary>
        private string set_public_key_fromFile(string filename)
        {
            PLKI_Log_print("set_public_key_fromFile", 0);

            StreamReader myFile;
            // Open an existing text file for reading.
            myFile = new StreamReader(filename);
            // ReadLine() method returns the read line.
            public_e = myFile.ReadLine().Substring(4);
            // Read another line.
            pki_n = myFile.ReadLine().Substring(4);
            // Close the StreamReader object.			
            myFile.Close();

            return public_e;
        }

        /* code decoding utilities */
        public string Decode(string encodedstr)
        {
            // Reads the string as a base-32 number, most significant symbol first. For example, BC
            // is 1*32 + 2 = 34, returned as hex 22. Verify_Encoded_String can report a character
            // outside the alphabet.
            PLKI_Log_print("Decode", 0);

            if (encodedstr.Length == 0)
                return "";

            PL_BigInteger sum = new PL_BigInteger(0);
            PL_BigInteger Base32CharsLen = new PL_BigInteger(Base32Chars.Length);
            int curdigit = 0;


            for (int i = 0; i < encodedstr.Length; i++)
            {
                curdigit = Base32Chars.IndexOf(encodedstr.Substring(i, 1));
                PL_BigInteger curdigitBigInt = new PL_BigInteger(curdigit);
                sum = (sum.multiply(Base32CharsLen)).add(curdigitBigInt);
            }
            return sum.toString(16);
        }
        /// <summary>
        /// With X, each character becomes its ASCII byte as two uppercase hex digits, so AB becomes
        /// 4142. Encoding.ASCII turns non-ASCII characters into 3F. Any other format returns the
        /// message unchanged.
        /// </summary>
        public string Decode(string message, string format)
        {
            PLKI_Log_print("Decode", 100);

            if (message.Length == 0)
                return "";

            if (format == "X")
            {
                System.Text.Encoding e = System.Text.Encoding.ASCII;

                byte[] bytes = e.GetBytes(message);
                String hexstr = "";

                for (int i = 0; i < bytes.Length; i++)
                    hexstr += bytes[i].ToString("X2");
                return hexstr;
            }
            else
                return message;
        }

        /* code encoding utilities */
        public string Encode(string hexstr, string format)
        {
            // A reads hex digit pairs back into ASCII text, which reverses Decode(message, "X").
            // An odd trailing digit is dropped by the integer division. D converts to base 32, and
            // any other format returns the hex unchanged.
            PLKI_Log_print("Encode", 0);

            if (format == "A")
            {
                //ASCII
                Int32 j;
                byte[] bytes = new byte[hexstr.Length / 2];
                for (j = 0; j < bytes.Length; j++)
                {
                    bytes[j] = Byte.Parse(hexstr.Substring(2 * j, 2), System.Globalization.NumberStyles.HexNumber);
                }
                System.Text.Encoding e = System.Text.Encoding.ASCII;
                return e.GetString(bytes);
            }
            else if (format == "D")
            {
                return Encode(hexstr);
            }
            else
                return hexstr;
        }

        /// <summary>
        /// Parses the hex and prints it in base 32 by passing Base32Chars.Length as the radix.
        /// PL_BigInteger chooses the digit characters.
        /// </summary>
        public string Encode(string hexstr)
        {
            PLKI_Log_print("Encode", 100);

            PL_BigInteger HexNum = new PL_BigInteger(hexstr, 16);
            HexNum.PLBG_set_logflag(PLKI_log_flag);

            return HexNum.toString(Base32Chars.Length);

        }

        // The position, counted from 1, of the first character outside Base32Chars; 0 when all are in it.
        public Int32 Verify_Encoded_String(string encoded_str)
        {
            PLKI_Log_print("Verify_Encoded_String", 0);

            for (int i = 0; i < encoded_str.Length; i++)
            {
                Int32 j = 0;
                for (j = 0; j < Base32Chars.Length; j++)
                {
                    if (Base32Chars[j] == encoded_str[i])
                    {
                        break;
                    }
                }
                // j reaches the alphabet length only when the inner loop found no match for this
                // character.
                if (j >= Base32Chars.Length)
                {
                    return i + 1;
                }
            }

            return 0;
        }
        /* code encoding/decoding utilities */
        /* secret key crypto utilities */

        public ulong checksum(ulong num)
        {
            PLKI_Log_print("checksum", 0);

            ulong check1 = 0;
            ulong check2 = 0;


            for (; num > 0; num >>= 2)
            {
                check1 += 2 * (num % 2);
                num >>= 2;
                check2 += num % 2;
            }

            return check1 + check2;
        }
        /// <summary>
        /// Writes each byte as two uppercase hex digits, so the output is always twice the array
        /// length.
        /// </summary>
        public string Byte_To_Hex(byte[] byteArray)
        {
            PLKI_Log_print("Byte_To_Hex", 0);

            string hex_result = "";
            for (int i = 0; i < byteArray.Length; i++)
            {
                hex_result = hex_result + byteArray[i].ToString("X2");
            }

            return (hex_result);
        }
        public byte[] Hex_To_Byte(string hex)
        {
            PLKI_Log_print("Hex_To_Byte", 0);

            // An odd-length string gets a leading zero so the pairs line up from the right. For
            // example, ABC becomes 0ABC, giving bytes 0A and BC.
            if ((hex.Length % 2) == 1)
            {
                hex = '0' + hex;
            }

            byte[] bytes = new byte[hex.Length / 2];

            for (int i = 0; i < (hex.Length / 2); i++)
            {
                bytes[i] = (byte)Hex_To_Dec(hex.Substring(i * 2, 2));
            }
            return (bytes);
        }
        /// <summary>
        /// Folds hex digits most significant first. A to F are accepted in either case. Any other
        /// character goes to Int32.Parse, which throws FormatException for a non-digit.
        /// </summary>
        public ulong Hex_To_Dec(string hex)
        {
            PLKI_Log_print("Hex_To_Dec", 0);

            ulong top = 0;
            ulong result = 0;

            for (int i = 0; i < hex.Length; i++)
            {
                if ((hex[i] == 'A') || (hex[i] == 'a'))
                {
                    top = 10;
                }
                else if ((hex[i] == 'B') || (hex[i] == 'b'))
                {
                    top = 11;
                }
                else if ((hex[i] == 'C') || (hex[i] == 'c'))
                {
                    top = 12;
                }
                else if ((hex[i] == 'D') || (hex[i] == 'd'))
                {
                    top = 13;
                }
                else if ((hex[i] == 'E') || (hex[i] == 'e'))
                {
                    top = 14;
                }
                else if ((hex[i] == 'F') || (hex[i] == 'f'))
                {
                    top = 15;
                }
                else
                {
                    top = (ulong)Int32.Parse(hex.Substring(i, 1));
                }
                result = result * 16 + top;
            }

            return (result);
        }

        /// <summary>
        /// Removes trailing zero bytes but keeps zeros inside the array, so {1,0,2,0,0} becomes
        /// {1,0,2}. An empty or all-zero array gives an empty array.
        /// </summary>
        public byte[] GetRidOfRightZero(byte[] bytearray)
        {
            PLKI_Log_print("GetRidOfRightZero", 0);

            int i = bytearray.Length - 1;
            for (; i >= 0 && bytearray[i] == 0; )
                i--;
            byte[] no_bytearray = new byte[i + 1];

            for (int j = 0; j <= i; j++)
                no_bytearray[j] = bytearray[j];
            return no_bytearray;
        }
    }
    /* utilities */
}
