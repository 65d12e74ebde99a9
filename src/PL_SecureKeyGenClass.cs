/*
 * Checks and stores a product key. The constructor decrypts the given modulus and public key with
 * a PL_PKIClass built from fixed values. PLSG_set_productkey checks the key's check digits, then
 * PLSG_verify_productkey strips out the key ID characters, decrypts the rest with the stored
 * modulus and public key, and keeps the payload for PLSG_get_payload when the trailing key ID
 * matches. Keys can also be saved to and read back from a per-product registry key or a one-line
 * file. Failures return false and leave a code and message in PLSG_ERROR_CODE and PLSG_ERROR_MSG,
 * which success paths do not clear.
 */
using System;
using Microsoft.Win32;
using System.IO;


namespace WelreNor
{
	//PL_SecureKeyGenClass
	public class PL_SecureKeyGenClass
	{

		/// <summary>
		/// Decrypted copies of the constructor arguments; PLSG_verify_productkey builds its
		/// PL_PKIClass from these two.
		/// </summary>
		internal string PLSG_MODULUS_N="";
		internal string PLSG_PUBLIC_KEY="";
		/// <summary>
		/// Set only when the check digits pass; if it stays empty, PLSG_verify_productkey fails its
		/// length test.
		/// </summary>
		internal string PLSG_PRODUCT_KEY="";
		private string PLSG_PRODUCT_ID="";
		private string PLSG_KEY_ID ="";
		private string PLSG_PAYLOAD ="";

		public string PLSG_Dialect_Code =" ";
		public string PLSG_ERROR_MSG ="";
		public int PLSG_ERROR_CODE =0;
		private char PLSG_log_flag =' ';

		public PL_SecureKeyGenClass(string Iproduct_id, string Imodulus_N, string Ipublic_key )
		{
			// Must run before the PL_PKIClass is made, because the flag it reads is handed to that
			// object on the next lines.
			PLSG_set_logflag();
			// These fixed values only decrypt the two constructor arguments; the key check itself
			// uses the decrypted results.
			PL_PKIClass  PLSG_PKIClass = new PL_PKIClass("7ce2bc5429a4f952f98e1c659863a4de5b02abf399de2c738a5f60e7c666d14962af3fcabcf327d1ab64c1023557d89d4dfa3c58dc95d8a7e3869ea0a974dcf0755e30f649d2b5d5bf8ad74f3717f2c61c649005a989c7fa3f98cc11811e7bed2a363977effd8abda49afcc88c1a04582102ec83cfca73b650cff9688a5a8a1d","99b545270f72da8d6cb2b9cbce2d1ea677ace56f04156671bd482467c5e55afa6ff918ff19f2e83f5b58f968ede20222eb697f4df544ed75988145beec3f8729" );
			PLSG_PKIClass.PLKI_set_logflag( PLSG_log_flag );
			PLSG_MODULUS_N = PLSG_PKIClass.Decrypt ( PLSG_PKIClass.Decode(Imodulus_N)); //ModulusN
			PLSG_PUBLIC_KEY = PLSG_PKIClass.Decrypt ( PLSG_PKIClass.Decode(Ipublic_key));//PublicKey
			PLSG_PRODUCT_ID = Iproduct_id; // ProductID

		}

private void PLSG_set_logflag()
		{
			PLSA_Error PLSG_Error = new PLSA_Error( PLSG_log_flag );
			PLSG_log_flag = PLSG_Error.get_log_flag();
		}

		private bool PLSG_Log_print(string ifunction_name, int iposition)
		{
			//ログ
			return PLSG_Log_print(ifunction_name,iposition,"");
		}
		private bool PLSG_Log_print(string ifunction_name, int iposition, string iexplanation)
		{
			//ログ
			PLSA_Error PLSG_Error = new PLSA_Error( PLSG_log_flag );
			return PLSG_Error.Log_print(ifunction_name,iposition,iexplanation);
		}


		public bool PLSG_set_dialectcode(string Idialectcode)
		{
			PLSG_Log_print("set_dialectcode",0);
			string Error_Msg="";
			// The dialect code is stored before it is checked, so it stays set even when false is
			// returned.
			PLSG_Dialect_Code = Idialectcode;

			PLSA_Error PLSA_Error = new PLSA_Error();
			if( PLSA_Error.Set_error_message(Idialectcode,ref Error_Msg) == false ){
				PLSG_ERROR_CODE = PLSA_Error.Code_999_OTHER;
				PLSG_ERROR_MSG = Error_Msg;
				PLSG_Log_print("set_dialectcode",1,Error_Msg);
				return false;
			}
			return true;
		}

		
		public bool PLSG_set_productkey(string Iproduct_key)
		{
			PLSG_Log_print("set_dialectcode",0);

			PL_PKIClass  PLSG_PKIClass = new PL_PKIClass();
			PLSG_PKIClass.PLKI_set_logflag( PLSG_log_flag );


			//プロダクトキーのチェックディジットを確認する。
			int id_code = PLSG_PKIClass.Verify_Encoded_String( Iproduct_key);
			// A positive result from Verify_Encoded_String means the check failed; zero or below
			// is accepted.
			if( id_code > 0) {
				PLSG_ERROR_CODE = PLSA_Error.Code_110_INVALID_PRODUCT_KEY;
				PLSG_ERROR_MSG = PLSA_Error.Msg_110_INVALID_PRODUCT_KEY;
				return false;
			}
			PLSG_PRODUCT_KEY = Iproduct_key;
			return true;
		}

		public bool PLSG_verify_productkey()
		{
			PLSG_Log_print("PLSG_verify_productkey",0);

			//プロダクトキーからキーIDの文字を除いておきます。
			try {
				// The slicing below reads up to index 15, so shorter keys would throw; 30
				// characters is the accepted minimum.
				if( PLSG_PRODUCT_KEY.Length < 30 ){
					PLSG_ERROR_CODE = PLSA_Error.Code_110_INVALID_PRODUCT_KEY;
					PLSG_ERROR_MSG = PLSA_Error.Msg_110_INVALID_PRODUCT_KEY;
					return false;
				}
				// Drops the characters at indexes 2, 6, 11 and 14, so a 30-character key leaves
				// 2+3+4+2+15 = 26 characters. The dropped characters, read in the order 11, 14, 6,
				// 2, form PLSG_KEY_ID.
				string full_key_with_id = 
					 PLSG_PRODUCT_KEY.Substring(0,2)
					+PLSG_PRODUCT_KEY.Substring(3,3)
					+PLSG_PRODUCT_KEY.Substring(7,4)
					+PLSG_PRODUCT_KEY.Substring(12,2)
					+PLSG_PRODUCT_KEY.Substring(15)  ;

				//キーIDをプロダクトキー内から取得しておく
				PLSG_KEY_ID = 
					 PLSG_PRODUCT_KEY.Substring(11,1)
					+PLSG_PRODUCT_KEY.Substring(14,1)
					+PLSG_PRODUCT_KEY.Substring(6,1)
					+PLSG_PRODUCT_KEY.Substring(2,1)  ;
			
				//プロダクトキーのペイロードとIDを取得する。
				PL_PKIClass  PLSG_PKIClass = new PL_PKIClass( PLSG_MODULUS_N,PLSG_PUBLIC_KEY );
				PLSG_PKIClass.PLKI_set_logflag( PLSG_log_flag );
				//復号した結果を符号化する。
				string keys = PLSG_PKIClass.Encode(PLSG_PKIClass.Decrypt(PLSG_PKIClass.Decode(full_key_with_id)));
				// The decrypted, re-encoded text must end with the key ID. With a 4-character ID,
				// a 20-character result splits into a 16-character payload and a 4-character tail.
				PLSG_PAYLOAD = keys.Substring(0,keys.Length - PLSG_KEY_ID.Length  );
				string strKEY_ID = keys.Substring(PLSG_PAYLOAD.Length);
				//キーIDが合致しなければエラー
				if(  strKEY_ID != PLSG_KEY_ID ) {
					PLSG_ERROR_CODE = PLSA_Error.Code_110_INVALID_PRODUCT_KEY;
					PLSG_ERROR_MSG = PLSA_Error.Msg_110_INVALID_PRODUCT_KEY;
					return false;
				}
				// Only here is the payload turned back from its encoded form. After a key-ID
				// mismatch, the field keeps the still-encoded text.
				PLSG_PAYLOAD = PLSG_PKIClass.Decode( PLSG_PAYLOAD);

				//プロダクトキーとIDはログ印刷なし。
			}
			catch(System.Exception e) {
				// Any exception from slicing, decoding or decrypting lands here and is reported as
				// code 999 with its message.
				PLSG_ERROR_CODE = PLSA_Error.Code_999_OTHER;
				PLSG_ERROR_MSG = PLSA_Error.Msg_999_OTHER +  e.Message ;
				PLSG_Log_print("PLSG_verify_productkey",1,e.Message);
				return false;
			}
			return true;
		}
		public string PLSG_get_payload()
		{
			PLSG_Log_print("PLSG_get_payload",0);
			// Holds nothing useful until PLSG_verify_productkey has succeeded.
			return PLSG_PAYLOAD;
		}


		public bool PLSG_keep_productkey(string IproductKey )
		{
			PLSG_Log_print("PLSG_keep_productkey",0);
			return  PLSG_write_productkey_to_registry( IproductKey );
		}

		public bool PLSG_keep_productkey(string IproductKey  ,  string LicenseFileName)
		{
			// Log position 100 tells the file variant apart from the registry one.
			PLSG_Log_print("PLSG_keep_productkey",100);
			return  PLSG_write_productkey_to_file( IproductKey , LicenseFileName);
		}



		public bool PLSG_get_productkey(ref string OproductKey)
		{
			PLSG_Log_print("PLSG_get_productkey",0);
			return  PLSG_read_productkey_from_registry(  ref  OproductKey );
		}

		public bool PLSG_get_productkey(ref string OproductKey , string LicenseFileName )
		{
			PLSG_Log_print("PLSG_get_productkey",100);
			return  PLSG_read_productkey_from_file(  ref  OproductKey ,LicenseFileName );
		}


		//プロダクトキーをレジストリキーに保存します。
		private bool PLSG_write_productkey_to_registry(string IproductKey )
		{
			PLSG_Log_print("write_productkey_to_registry",0);
			try{
				//プロダクトキーをキーに対して保存します。
				RegistryKey SoftwareKey = Registry.LocalMachine;
				// Needs write access to HKEY_LOCAL_MACHINE\SOFTWARE; any failure here ends in the
				// catch with code 999.
				SoftwareKey = SoftwareKey.OpenSubKey("SOFTWARE",true);
				SoftwareKey.CreateSubKey("WelreNor");
				SoftwareKey = SoftwareKey.OpenSubKey("WelreNor",true);

				// Each product ID gets its own subkey, so keys for several products sit side by
				// side under WelreNor.
				SoftwareKey.CreateSubKey("productid" + PLSG_PRODUCT_ID.ToString());
				SoftwareKey=SoftwareKey.OpenSubKey("productid" + PLSG_PRODUCT_ID.ToString(), true);
				SoftwareKey.SetValue("ProductKey",IproductKey);

			}catch(System.Exception e) {
				PLSG_ERROR_CODE = PLSA_Error.Code_999_OTHER;
				PLSG_ERROR_MSG = e.Message + PLSA_Error.Msg_999_OTHER;
				PLSG_Log_print("write_productkey_to_registry",1,e.Message);
				return false;
			}
			return true;
		}

		//プロダクトキーをレジストリキーから読み出します。
		private bool PLSG_read_productkey_from_registry(ref string OproductKey)
		{
			PLSG_Log_print("PLSG_read_productkey_from_registry",0);
			try{
				RegistryKey SoftwareKey = Registry.LocalMachine;
				SoftwareKey = SoftwareKey.OpenSubKey("SOFTWARE",true);
				// Reading also creates the subkeys, so a first read leaves an empty productid key
				// behind.
				SoftwareKey.CreateSubKey("WelreNor");
				SoftwareKey = SoftwareKey.OpenSubKey("WelreNor",true);

				SoftwareKey.CreateSubKey("productid" + PLSG_PRODUCT_ID.ToString());
				SoftwareKey=SoftwareKey.OpenSubKey("productid" + PLSG_PRODUCT_ID.ToString(), true);

				// GetValue returns null when ProductKey is absent, so ToString throws
				// NullReferenceException, which the catch maps to code 270.
				OproductKey=SoftwareKey.GetValue("ProductKey").ToString();

			}catch(System.Exception e) {
				string class_name = e.GetType().Name ;
				// Matched by type name; every other exception, such as a denied registry open,
				// becomes code 999.
				if( class_name == "NullReferenceException") {
					PLSG_ERROR_CODE = PLSA_Error.Code_270_PRODUCT_KEY_NOT_FOUND;
					PLSG_ERROR_MSG = PLSA_Error.Msg_270_PRODUCT_KEY_NOT_FOUND;
				}
				else {
					PLSG_ERROR_CODE = PLSA_Error.Code_999_OTHER;
					PLSG_ERROR_MSG = e.Message + PLSA_Error.Msg_999_OTHER;
				}
				PLSG_Log_print("PLSG_read_productkey_from_registry",1,e.Message);
				return false;
			}
			return true;
		}


		//プロダクトキーをファイルから読み出します。
		private bool PLSG_read_productkey_from_file(ref string OproductKey , string LicenseFileName)
		{
			PLSG_Log_print("read_productkey_from_file",0);
			try{
				StreamReader sr = new StreamReader(LicenseFileName);
				// Only the first line is kept; an empty file yields null here and the method still
				// returns true.
				OproductKey = sr.ReadLine() ;
				sr.Close();
			}catch(System.Exception e) {
				// Every failure, including a missing file or denied access, is reported as
				// key-not-found.
				PLSG_ERROR_CODE = PLSA_Error.Code_270_PRODUCT_KEY_NOT_FOUND;
				PLSG_ERROR_MSG = PLSA_Error.Msg_270_PRODUCT_KEY_NOT_FOUND;
				PLSG_Log_print("read_productkey_from_file",1,e.Message);
				return false;
			}
			return true;
		}


		//プロダクトキーを指定されたファイル名に保存します。
		private bool PLSG_write_productkey_to_file(string IproductKey  ,  string LicenseFileName)
		{
			PLSG_Log_print("write_productkey_to_file",0);
			try{
				// Creates or overwrites the file, so any earlier key in it is replaced.
				StreamWriter sw = new StreamWriter( LicenseFileName );
				sw.WriteLine(IproductKey) ;
				sw.Close();
			}catch(System.Exception e) {
				PLSG_ERROR_CODE = PLSA_Error.Code_999_OTHER;
				PLSG_ERROR_MSG = PLSA_Error.Msg_999_OTHER + e.Message;
				PLSG_Log_print("write_productkey_to_file",1,e.Message);
				return false;
			}
			return true;
		}






}

}
