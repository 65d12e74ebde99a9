/*
 * Activates one product on this computer and checks that activation. Product-key calls go to a
 * PL_SecureKeyGenClass built from the same product id, modulus and public key, and its failures
 * are copied into PLSA_ERROR_CODE and PLSA_ERROR_MSG. Failing methods set those before returning
 * false (PLSA_hardware_match excepted), and nothing here resets them on success. An activation
 * code, fetched by PLSA_activate or passed to PLSA_manual_activate, is decrypted into the hardware
 * code it was issued for and scored against this computer's code. It is then kept in the product's
 * registry key or a file, and the registry key also holds the trial start date. PLSA_activate
 * needs PLSA_set_servername and PLSA_set_product_key called first.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace WelreNor
{
	//PL_SecureActivatorClass
	public class PL_SecureActivatorClass
	{
		// Hardware code parts, from the low end of the packed value, and the base each is packed in.
		private const int PLSA_CPU = 0, PLSA_VIDEOCARD = 1, PLSA_MACADDRESS = 2, PLSA_MOTHERBOARD = 3,
			PLSA_CONTROLLER = 4, PLSA_CDROM = 5, PLSA_HARDDISK = 6, PLSA_PART_COUNT = 7;
		/// <summary>
		/// The parts are packed in mixed radix with the CPU lowest. The bases multiply to
		/// 256*16*256*16^4 = 2^36, which is why the PC/laptop lead is read as value &gt;&gt; 36.
		/// </summary>
		private static readonly ulong[] PLSA_PART_BASE = { 256, 16, 256, 16, 16, 16, 16 };
		/// <summary>
		/// These index the first dimension of the point tables and PLSA_threshold.
		/// </summary>
		private const int PLSA_PC = 0, PLSA_LAPTOP = 1;

		private PL_SecureKeyGenClass PLSA_KeyGen;
		private string PLSA_PRODUCT_ID = "";
		private string PLSA_SERVER_NAME = "";
		private int PLSA_TRIAL_DAYS = 30;
		// [PC or laptop, part]
		private byte[,] PLSA_matching_point = new byte[2, PLSA_PART_COUNT];
		private byte[,] PLSA_missing_point = new byte[2, PLSA_PART_COUNT];
		/// <summary>
		/// Indexed by PLSA_PC and PLSA_LAPTOP. With the default 10 points per matching part, a PC
		/// needs 5 of its 7 parts equal and a laptop needs 4.
		/// </summary>
		private byte[] PLSA_threshold = { 50, 40 };

		/// <summary>
		/// Error code and message keep the last failure, as PLSG_ERROR_* do.
		/// </summary>
		public string PLSA_ERROR_MSG = "";
		public int PLSA_ERROR_CODE = 0;
		private char PLSA_log_flag = ' ';

		public PL_SecureActivatorClass(string Iproduct_id, string Imodulus_N, string Ipublic_key)
		{
			PLSA_log_flag = new PLSA_Error(PLSA_log_flag).get_log_flag();
			// The key generator turns the encoded and encrypted key values into plain ones.
			PLSA_KeyGen = new PL_SecureKeyGenClass(Iproduct_id, Imodulus_N, Ipublic_key);
			PLSA_PRODUCT_ID = Iproduct_id;
			// Every part of both kinds starts at 10 matching and 5 missing points, so seven equal
			// parts score 70.
			for (int part = 0; part < PLSA_PART_COUNT; part++)
			{
				PLSA_change_parm(part, 10, 5, 10, 5);
			}
		}

		private bool PLSA_Log_print(string ifunction_name, int iposition)
		{
			return PLSA_Log_print(ifunction_name, iposition, "");
		}
		private bool PLSA_Log_print(string ifunction_name, int iposition, string iexplanation)
		{
			PLSA_Error PLSA_Error = new PLSA_Error(PLSA_log_flag);
			return PLSA_Error.Log_print(ifunction_name, iposition, iexplanation);
		}

		private bool PLSA_set_error(int Icode, string Imsg)
		{
			PLSA_ERROR_CODE = Icode;
			PLSA_ERROR_MSG = Imsg;
			return false;
		}

		// Takes over the key generator's error when its call failed.
		private bool PLSA_keygen_result(bool Iresult)
		{
			if (Iresult == false)
				PLSA_set_error(PLSA_KeyGen.PLSG_ERROR_CODE, PLSA_KeyGen.PLSG_ERROR_MSG);
			return Iresult;
		}

		public void PLSA_set_servername(string Iservername)
		{
			PLSA_Log_print("PLSA_set_servername", 0);
			PLSA_SERVER_NAME = Iservername;
		}

		public bool PLSA_set_dialectcode(string Idialectcode)
		{
			PLSA_Log_print("PLSA_set_dialectcode", 0);
			return PLSA_keygen_result(PLSA_KeyGen.PLSG_set_dialectcode(Idialectcode));
		}

		public bool PLSA_set_product_key(string Iproduct_key)
		{
			PLSA_Log_print("PLSA_set_product_key", 0);
			return PLSA_keygen_result(PLSA_KeyGen.PLSG_set_productkey(Iproduct_key));
		}

		public string PLSA_get_product_key()
		{
			PLSA_Log_print("PLSA_get_product_key", 0);
			return PLSA_KeyGen.PLSG_PRODUCT_KEY;
		}

		public bool PLSA_verify_productkey()
		{
			PLSA_Log_print("PLSA_verify_productkey", 0);
			return PLSA_keygen_result(PLSA_KeyGen.PLSG_verify_productkey());
		}

		//ハードウェアコードを読み出します。チェックビット、ビット1、先頭（2か3）のどれかが違えばハードウェアコードではありません。
		private bool PLSA_read_hardware_code(string Ihardware_code, out ulong Ovalue)
		{
			// The logging flag is passed on so the decoder logs like this class.
			PL_PKIClass PLSA_PKIClass = new PL_PKIClass();
			PLSA_PKIClass.PLKI_set_logflag(PLSA_log_flag);
			string hexstr = PLSA_PKIClass.Decode(Ihardware_code);
			Ovalue = 0;
			// More than 16 hex digits cannot fit a 64-bit ulong, so such a code is rejected.
			// Ovalue has already been set to 0 because an out parameter must be assigned before
			// any return.
			if (hexstr.Length > 16)
				return false;
			ulong value = PLSA_PKIClass.Hex_To_Dec(hexstr);
			// The low two bits are flags, and Ovalue keeps only the packed parts and lead. Bit 0
			// must equal the checksum parity of Ovalue, bit 1 must be 0, and the lead must be 2
			// (PC) or 3 (laptop).
			Ovalue = value >> 2;
			ulong lead = Ovalue >> 36;
			return (value & 1) == PLSA_PKIClass.checksum(Ovalue) % 2 && (value & 2) == 0 && (lead == 2 || lead == 3);
		}

		/// <summary>
		/// Whether two hardware codes match: each part scores its matching point when both hold the
		/// same value (0 is missing), its missing point when one of them misses it, and nothing for two
		/// different values. The laptop flag of the activated code picks the points and the threshold.
		/// </summary>
		public bool PLSA_hardware_match(string Iactivated_code, string Icurrent_code)
		{
			PLSA_Log_print("PLSA_hardware_match", 0);
			ulong activated, current;
			if (!PLSA_read_hardware_code(Iactivated_code, out activated) || !PLSA_read_hardware_code(Icurrent_code, out current))
				return false;

			// Only the activated code's lead chooses the point tables and threshold. The current
			// code's lead is read but does not matter here.
			int kind = (activated >> 36) == 3 ? PLSA_LAPTOP : PLSA_PC;
			int points = 0;
			for (int part = 0; part < PLSA_PART_COUNT; part++)
			{
				// Takes the lowest remaining part as value mod its base, then divides it away.
				// Equality is tested first, so a part that is 0 in both codes scores its matching
				// point, not its missing point. With the defaults, 3 equal parts and 4 missing in
				// one code score 30+20 = 50, which reaches the PC threshold. Two different
				// non-zero values score nothing.
				ulong activated_part = activated % PLSA_PART_BASE[part];
				ulong current_part = current % PLSA_PART_BASE[part];
				if (activated_part == current_part)
					points += PLSA_matching_point[kind, part];
				else if (activated_part == 0 || current_part == 0)
					points += PLSA_missing_point[kind, part];
				activated /= PLSA_PART_BASE[part];
				current /= PLSA_PART_BASE[part];
			}
			PLSA_Log_print("PLSA_hardware_match", 1, points.ToString());
			return points >= PLSA_threshold[kind];
		}

		// An activation code decrypts to the hardware code it was issued for, which must match this
		// computer's; a mismatch sets the code given.
		private bool PLSA_check_activation_code(string I_activation_code, int Imismatch_code, string Imismatch_msg)
		{
			PLSA_Log_print("PLSA_check_activation_code", 0);
			try
			{
				// Uses the key generator's modulus and public key. Decode, Decrypt and Encode turn
				// the encoded activation code into the encoded hardware code it carries, and any
				// exception along the way reports 220.
				PL_PKIClass PLSA_PKIClass = new PL_PKIClass(PLSA_KeyGen.PLSG_MODULUS_N, PLSA_KeyGen.PLSG_PUBLIC_KEY);
				PLSA_PKIClass.PLKI_set_logflag(PLSA_log_flag);
				string activated_code = PLSA_PKIClass.Encode(PLSA_PKIClass.Decrypt(PLSA_PKIClass.Decode(I_activation_code)));
				ulong value;
				// Checked on its own so that an unreadable hardware code reports 220.
				// PLSA_hardware_match would also return false, but the caller's mismatch code
				// would then be reported instead.
				if (!PLSA_read_hardware_code(activated_code, out value))
					return PLSA_set_error(PLSA_Error.Code_220_INVALID_ACTIVATION_CODE, PLSA_Error.Msg_220_INVALID_ACTIVATION_CODE);
				if (!PLSA_hardware_match(activated_code, new PL_HardwareInfo().get_hardwarecode()))
					return PLSA_set_error(Imismatch_code, Imismatch_msg);
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_check_activation_code", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_220_INVALID_ACTIVATION_CODE, PLSA_Error.Msg_220_INVALID_ACTIVATION_CODE);
			}
			return true;
		}

		//プロダクトキーと同じレジストリキー（HKLM\SOFTWARE\WelreNor\productid<id>）を開きます。
		private RegistryKey PLSA_open_registry()
		{
			// CreateSubKey opens the key for writing and creates it when missing, so reads also go
			// through it. When it fails, for example without write access to HKLM, it throws, and
			// each caller turns that into error 999.
			return Registry.LocalMachine.CreateSubKey("SOFTWARE\\WelreNor\\productid" + PLSA_PRODUCT_ID);
		}

		private string PLSA_read_registry(string Iname)
		{
			using (RegistryKey key = PLSA_open_registry())
			{
				object value = key.GetValue(Iname);
				// A value that does not exist gives null, which callers treat as not activated or
				// trial not started.
				return value == null ? null : value.ToString();
			}
		}

		private void PLSA_write_registry(string Iname, string Ivalue)
		{
			using (RegistryKey key = PLSA_open_registry())
			{
				key.SetValue(Iname, Ivalue);
			}
		}

		public bool PLSA_manual_activate(string I_activation_code)
		{
			return PLSA_manual_activate(I_activation_code, null);
		}

		// Without a file name the code is kept in the registry.
		public bool PLSA_manual_activate(string I_activation_code, string ILicense_FileName)
		{
			PLSA_Log_print("PLSA_manual_activate", 0);
			// The code is verified before it is stored, so a code issued for other hardware is
			// never kept and reports 230.
			if (!PLSA_check_activation_code(I_activation_code, PLSA_Error.Code_230_INVALID_ACTIVATION_CODE_HW_CODE, PLSA_Error.Msg_230_INVALID_ACTIVATION_CODE_HW_CODE))
				return false;
			try
			{
				if (ILicense_FileName == null)
				{
					PLSA_write_registry("ActivationCode", I_activation_code);
				}
				else
				{
					// Overwrites the file. PLSA_is_activated reads only the registry, so a code
					// stored in a file is not seen there.
					File.WriteAllText(ILicense_FileName, I_activation_code + Environment.NewLine);
				}
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_manual_activate", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_999_OTHER, PLSA_Error.Msg_999_OTHER + e.Message);
			}
			return true;
		}

		public bool PLSA_activate()
		{
			return PLSA_activate(null);
		}

		//サーバーにプロダクトID、プロダクトキー、ハードウェアコードを送り、アクティベーションコードを受け取ります。
		public bool PLSA_activate(string ILicenseFileName)
		{
			PLSA_Log_print("PLSA_activate", 0);
			// An empty key fails with 270 before any request is sent.
			if (PLSA_KeyGen.PLSG_PRODUCT_KEY == "")
				return PLSA_set_error(PLSA_Error.Code_270_PRODUCT_KEY_NOT_FOUND, PLSA_Error.Msg_270_PRODUCT_KEY_NOT_FOUND);

			string[] answer;
			try
			{
				// The server name (host:port) is inserted as given, while the three values are
				// escaped with Uri.EscapeDataString.
				string url = "http://" + PLSA_SERVER_NAME + "/activate?productid=" + Uri.EscapeDataString(PLSA_PRODUCT_ID)
					+ "&productkey=" + Uri.EscapeDataString(PLSA_KeyGen.PLSG_PRODUCT_KEY)
					+ "&hardwarecode=" + Uri.EscapeDataString(new PL_HardwareInfo().get_hardwarecode());
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				// Milliseconds, so the request times out after 30 seconds.
				request.Timeout = 30000;
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					// An answer of "000\r\nCODE\r\n" splits into ["000", "CODE"], because empty
					// entries from CRLF pairs are removed.
					answer = reader.ReadToEnd().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_activate", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_240_CONNECTION_ERROR, PLSA_Error.Msg_240_CONNECTION_ERROR);
			}

			// An empty answer gives an empty code, which falls through to 999.
			string code = answer.Length > 0 ? answer[0].Trim() : "";
			PLSA_Log_print("PLSA_activate", 2, code);
			// On "000" the second line is the activation code, and storing and verifying it decide
			// the result. A "000" with no second line falls through to 999 with "000" appended.
			if (code == "000" && answer.Length > 1)
				return PLSA_manual_activate(answer[1].Trim(), ILicenseFileName);
			if (code == "250")
				return PLSA_set_error(PLSA_Error.Code_250_INVALID_HARDWARE_CODE, PLSA_Error.Msg_250_INVALID_HARDWARE_CODE);
			if (code == "260")
				return PLSA_set_error(PLSA_Error.Code_260_PRODUCT_NOT_FOUND, PLSA_Error.Msg_260_PRODUCT_NOT_FOUND);
			if (code == "270")
				return PLSA_set_error(PLSA_Error.Code_270_PRODUCT_KEY_NOT_FOUND, PLSA_Error.Msg_270_PRODUCT_KEY_NOT_FOUND);
			if (code == "280")
				return PLSA_set_error(PLSA_Error.Code_280_EXCEED_ALLOWED_ACTIVATION_NUMBER, PLSA_Error.Msg_280_EXCEED_ALLOWED_ACTIVATION_NUMBER);
			return PLSA_set_error(PLSA_Error.Code_999_OTHER, PLSA_Error.Msg_999_OTHER + code);
		}

		public bool PLSA_is_activated()
		{
			PLSA_Log_print("PLSA_is_activated", 0);
			string activation_code;
			try
			{
				activation_code = PLSA_read_registry("ActivationCode");
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_is_activated", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_999_OTHER, PLSA_Error.Msg_999_OTHER + e.Message);
			}
			// No stored value means never activated (200). A stored code that no longer matches
			// this computer reports 210.
			if (activation_code == null)
				return PLSA_set_error(PLSA_Error.Code_200_PRODUCT_NOT_ACTIVATED, PLSA_Error.Msg_200_PRODUCT_NOT_ACTIVATED);
			return PLSA_check_activation_code(activation_code, PLSA_Error.Code_210_ACTIVATED_BUT_HARDWARE_CHANGED, PLSA_Error.Msg_210_ACTIVATED_BUT_HARDWARE_CHANGED);
		}

		public bool PLSA_deactivate()
		{
			return PLSA_deactivate(null);
		}

		// Without a file name the code kept in the registry is removed.
		public bool PLSA_deactivate(string ILicenseFileName)
		{
			PLSA_Log_print("PLSA_deactivate", 0);
			try
			{
				if (ILicenseFileName == null)
				{
					using (RegistryKey key = PLSA_open_registry())
					{
						// DeleteValue would throw for a missing value, so that case is reported as
						// 200 first.
						if (key.GetValue("ActivationCode") == null)
							return PLSA_set_error(PLSA_Error.Code_200_PRODUCT_NOT_ACTIVATED, PLSA_Error.Msg_200_PRODUCT_NOT_ACTIVATED);
						key.DeleteValue("ActivationCode");
					}
				}
				else
				{
					if (!File.Exists(ILicenseFileName))
						return PLSA_set_error(PLSA_Error.Code_200_PRODUCT_NOT_ACTIVATED, PLSA_Error.Msg_200_PRODUCT_NOT_ACTIVATED);
					File.Delete(ILicenseFileName);
				}
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_deactivate", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_999_OTHER, PLSA_Error.Msg_999_OTHER + e.Message);
			}
			return true;
		}

		public void PLSA_change_trial_days(int Itrial_days)
		{
			PLSA_Log_print("PLSA_change_trial_days", 0);
			// Used only when remaining days are computed. The stored start date stays unchanged.
			PLSA_TRIAL_DAYS = Itrial_days;
		}

		public bool PLSA_trial_version_activate()
		{
			PLSA_Log_print("PLSA_trial_version_activate", 0);
			try
			{
				// The trial can start only once per registry key. TrialDate stays after expiry, so
				// later calls report 410.
				if (PLSA_read_registry("TrialDate") != null)
					return PLSA_set_error(PLSA_Error.Code_410_TRIAL_VERSION_ALREADY_ACTIVATED, PLSA_Error.Msg_410_TRIAL_VERSION_ALREADY_ACTIVATED);
				// Written in invariant yyyy-MM-dd so that ParseExact below reads it back in any
				// culture.
				PLSA_write_registry("TrialDate", DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_trial_version_activate", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_999_OTHER, PLSA_Error.Msg_999_OTHER + e.Message);
			}
			return true;
		}

		public bool PLSA_is_trial_version_activated()
		{
			PLSA_Log_print("PLSA_is_trial_version_activated", 0);
			int remain_trial_days = 0;
			// True only while trial days remain. If the trial never started the error is 201, and
			// if it has run out the error is 211.
			return PLSA_get_trial_remain_days(ref remain_trial_days);
		}

		public bool PLSA_get_trial_remain_days(ref int remain_trial_days)
		{
			PLSA_Log_print("PLSA_get_trial_remain_days", 0);
			try
			{
				string trial_date = PLSA_read_registry("TrialDate");
				if (trial_date == null)
					return PLSA_set_error(PLSA_Error.Code_201_TRIAL_VERSION_NOT_ACTIVATED, PLSA_Error.Msg_201_TRIAL_VERSION_NOT_ACTIVATED);
				DateTime start = DateTime.ParseExact(trial_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
				// Counts whole days since the start. For example, a start 10 days ago with 30
				// trial days leaves 20.
				remain_trial_days = PLSA_TRIAL_DAYS - (DateTime.Today - start).Days;
			}
			catch (System.Exception e)
			{
				PLSA_Log_print("PLSA_get_trial_remain_days", 1, e.Message);
				return PLSA_set_error(PLSA_Error.Code_999_OTHER, PLSA_Error.Msg_999_OTHER + e.Message);
			}
			// With 30 trial days, a start 30 days ago gives 0, which is reported as finished (211)
			// with remain_trial_days set to 0.
			if (remain_trial_days <= 0)
			{
				remain_trial_days = 0;
				return PLSA_set_error(PLSA_Error.Code_211_TRIAL_VERSION_RIGHTS_FINISHED, PLSA_Error.Msg_211_TRIAL_VERSION_RIGHTS_FINISHED);
			}
			return true;
		}

		public void PLSA_change_threshold_hardware_match_point_parm_PC(byte I_threshold_hardware_match_point)
		{
			// A threshold of 0 makes any two readable hardware codes match, because scores are
			// never negative.
			PLSA_threshold[PLSA_PC] = I_threshold_hardware_match_point;
		}

		public void PLSA_change_threshold_hardware_match_point_parm_LAPTOP(byte I_threshold_hardware_match_point)
		{
			PLSA_threshold[PLSA_LAPTOP] = I_threshold_hardware_match_point;
		}

		/// <summary>
		/// Sets both the PC and laptop points of one part. Seven byte-sized points sum to at most
		/// 1785, so the int score cannot overflow.
		/// </summary>
		private void PLSA_change_parm(int Ipart, byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_matching_point[PLSA_PC, Ipart] = PC_matching_point;
			PLSA_missing_point[PLSA_PC, Ipart] = PC_missing_point;
			PLSA_matching_point[PLSA_LAPTOP, Ipart] = LAPTOP_matching_point;
			PLSA_missing_point[PLSA_LAPTOP, Ipart] = LAPTOP_missing_point;
		}

		public void PLSA_change_CDROM_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_change_parm(PLSA_CDROM, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}

		public void PLSA_change_CONTROLLER_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_change_parm(PLSA_CONTROLLER, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}

		public void PLSA_change_CPU_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			// Argument order is PC matching, PC missing, laptop matching, laptop missing. For
			// example, (5, 5, 10, 5) halves only the PC matching point of the CPU.
			PLSA_change_parm(PLSA_CPU, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}

		public void PLSA_change_HARDDISK_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_change_parm(PLSA_HARDDISK, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}

		public void PLSA_change_MACADDRESS_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_change_parm(PLSA_MACADDRESS, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}

		public void PLSA_change_MOTHERBOARD_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_change_parm(PLSA_MOTHERBOARD, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}

		public void PLSA_change_VIDEOCARD_parm(byte PC_matching_point, byte PC_missing_point, byte LAPTOP_matching_point, byte LAPTOP_missing_point)
		{
			PLSA_change_parm(PLSA_VIDEOCARD, PC_matching_point, PC_missing_point, LAPTOP_matching_point, LAPTOP_missing_point);
		}
	}
}
