/*
 * Defines numbered error codes with default messages for product key, activation, trial and
 * connection failures, and writes trace lines to a log file. The codes and messages are public
 * statics, so Set_error_message swaps in messages for one dialect from Config.xml, and that change
 * applies to every caller in the process. The log flag belongs to each instance instead. A caller
 * can read the flag with get_log_flag and pass it to the one-argument constructor, and only the
 * value 'e' turns Log_print output on.
 */
using System;
using System.IO;
using System.Xml;

namespace WelreNor
{
    public class PLSA_Error
    {
        // Error No
        // Success
        public static int Code_000_No_Error = 000;
        /// <summary>
        /// The message fields are neither const nor readonly because Set_error_message overwrites
        /// them, while the code fields keep their numbers.
        /// </summary>
        public static String Msg_000_No_Error = "No Error.";

        // Product Key is not valid
        public static int Code_110_INVALID_PRODUCT_KEY = 110;
        public static String Msg_110_INVALID_PRODUCT_KEY = "Invalid Productkey.";

        // Product hasn't been activated yet
        public static int Code_200_PRODUCT_NOT_ACTIVATED = 200;
        public static String Msg_200_PRODUCT_NOT_ACTIVATED = "Computer has not been activated yet.";

        // Trial version hasn't been activated yet
        public static int Code_201_TRIAL_VERSION_NOT_ACTIVATED = 201;
        public static String Msg_201_TRIAL_VERSION_NOT_ACTIVATED = "Trial Version has not been activated yet.";

        //Product has been activated but hardware changed
        public static int Code_210_ACTIVATED_BUT_HARDWARE_CHANGED = 210;
        public static String Msg_210_ACTIVATED_BUT_HARDWARE_CHANGED = "Product was activated, but computer hardware has been changed please reactivate.";

        // Trial version rights finished
        public static int Code_211_TRIAL_VERSION_RIGHTS_FINISHED = 211;
        public static String Msg_211_TRIAL_VERSION_RIGHTS_FINISHED = "Trial version rights has been finished, you should buy product and register.";

        // Activation Code is wrong
        public static int Code_220_INVALID_ACTIVATION_CODE = 220;
        public static String Msg_220_INVALID_ACTIVATION_CODE = "Your activation code invalid, check your activation code.";

        // Activation Code and Hw Code is not matched
        public static int Code_230_INVALID_ACTIVATION_CODE_HW_CODE = 230;
        public static String Msg_230_INVALID_ACTIVATION_CODE_HW_CODE = "Activation code and hardware code does not match, check activation code and hardware code.";


        // Connection Error
        public static int Code_240_CONNECTION_ERROR = 240;
        public static String Msg_240_CONNECTION_ERROR = "There is no internet Connection or Timeout.";

        // Hw Code is not valid
        public static int Code_250_INVALID_HARDWARE_CODE = 250;
        public static String Msg_250_INVALID_HARDWARE_CODE = "Invalid Hardware Identification Code.";

        // Product Id can not be found
        public static int Code_260_PRODUCT_NOT_FOUND = 260;
        public static String Msg_260_PRODUCT_NOT_FOUND = "Product info could not be found.";

        // Product Key can not be found
        public static int Code_270_PRODUCT_KEY_NOT_FOUND = 270;
        public static String Msg_270_PRODUCT_KEY_NOT_FOUND = "Product key could not be found.";

        // the number of product key activation  exceeded
        public static int Code_280_EXCEED_ALLOWED_ACTIVATION_NUMBER = 280;
        public static String Msg_280_EXCEED_ALLOWED_ACTIVATION_NUMBER = "Allowed number of activation is exceeded.";

        // Trial Version has been already activated
        public static int Code_410_TRIAL_VERSION_ALREADY_ACTIVATED = 410;
        public static String Msg_410_TRIAL_VERSION_ALREADY_ACTIVATED = "Trial version has been already activated in this computer.";

        // Others
        public static int Code_999_OTHER = 999;
        public static String Msg_999_OTHER = "Unexpected Error:";

        // Log File
        private char PL_Log_Flag = ' ';
        /// <summary>
        /// The relative name resolves against the current working directory, which may differ from
        /// the executable's folder.
        /// </summary>
        private String PL_Log_File_Name = "PL_Log.txt";

        
        // Constructor
        public PLSA_Error()
        {
        }

        public PLSA_Error(char ilog_flag)
        {
            // Any character other than 'e' keeps logging off for this instance.
            PL_Log_Flag = ilog_flag;
        }

        // dialect code를 입력받아서 dialect code에 해당하는 에러메세지를 config.xml 에서 읽어와서 등록한다.
        public bool Set_error_message(String IdialectCode, ref String O_Error_Msg)
        {
            String OuterXmlstr;

            try
            {
                XmlDocument doc = new XmlDocument();
                // Read dialect file
                doc.Load("Config.xml");

                XmlNode rootNode = doc.DocumentElement;
                XmlNode errRootNode;
                int i = 0;
                // Starts at the first child of the root element and scans only direct children, so
                // an Errors element nested deeper is not found.
                errRootNode = rootNode.ChildNodes.Item(i);
                // Advances until a child named Errors appears or the children run out, and the
                // first match wins. With children Settings and Errors, i stops at 1. When i
                // reaches Count, the condition fails before Name is read, and Item returns null
                // past the end.
                for (; i < rootNode.ChildNodes.Count && errRootNode.Name != "Errors"; i++, errRootNode = rootNode.ChildNodes.Item(i));
                // The null test covers a root with no children, where Item(0) is already null and
                // the loop never runs.
                if (errRootNode == null || errRootNode.Name != "Errors")
                {
                    O_Error_Msg = "XML node Errors could not be found in config.xml";
                    return false;
                }

                int j = 0;
                XmlNode errDialectNode;
                errDialectNode = errRootNode.ChildNodes.Item(0);
                // Scans the direct children of Errors the same way, looking for an element whose
                // name equals the dialect code exactly, case included.
                for (; j < errRootNode.ChildNodes.Count && errDialectNode.Name != IdialectCode; j++, errDialectNode = errRootNode.ChildNodes.Item(j)) ;
                if (errDialectNode == null || errDialectNode.Name != IdialectCode)
                {
                    O_Error_Msg = "XML node with dialect code could not be found in config.xml";
                    return false;
                }

                OuterXmlstr = errDialectNode.OuterXml;
                // Reloading the dialect element's own XML replaces the whole document, so the tag
                // lookups below see only this dialect's E-elements and not those of other
                // dialects.
                doc.LoadXml(OuterXmlstr);

                // Each lookup takes the first element with that tag. If a tag is missing, the
                // indexer yields null and reading InnerText throws, which the catch turns into
                // false. Messages assigned before the missing tag stay replaced, while those after
                // it keep their old text.
                XmlNode node = doc.GetElementsByTagName("E000", doc.NamespaceURI)[0];
                Msg_000_No_Error = node.InnerText;

                node = doc.GetElementsByTagName("E110", doc.NamespaceURI)[0];
                Msg_110_INVALID_PRODUCT_KEY = node.InnerText;

                node = doc.GetElementsByTagName("E200", doc.NamespaceURI)[0];
                Msg_200_PRODUCT_NOT_ACTIVATED = node.InnerText;

                node = doc.GetElementsByTagName("E201", doc.NamespaceURI)[0];
                Msg_201_TRIAL_VERSION_NOT_ACTIVATED = node.InnerText;


                node = doc.GetElementsByTagName("E210", doc.NamespaceURI)[0];
                Msg_210_ACTIVATED_BUT_HARDWARE_CHANGED = node.InnerText;

                node = doc.GetElementsByTagName("E211", doc.NamespaceURI)[0];
                Msg_211_TRIAL_VERSION_RIGHTS_FINISHED = node.InnerText;

                node = doc.GetElementsByTagName("E220", doc.NamespaceURI)[0];
                Msg_220_INVALID_ACTIVATION_CODE = node.InnerText;

                node = doc.GetElementsByTagName("E230", doc.NamespaceURI)[0];
                Msg_230_INVALID_ACTIVATION_CODE_HW_CODE = node.InnerText;

                node = doc.GetElementsByTagName("E240", doc.NamespaceURI)[0];
                Msg_240_CONNECTION_ERROR = node.InnerText;

                node = doc.GetElementsByTagName("E250", doc.NamespaceURI)[0];
                Msg_250_INVALID_HARDWARE_CODE = node.InnerText;

                node = doc.GetElementsByTagName("E260", doc.NamespaceURI)[0];
                Msg_260_PRODUCT_NOT_FOUND = node.InnerText;

                node = doc.GetElementsByTagName("E270", doc.NamespaceURI)[0];
                Msg_270_PRODUCT_KEY_NOT_FOUND = node.InnerText;

                node = doc.GetElementsByTagName("E280", doc.NamespaceURI)[0];
                Msg_280_EXCEED_ALLOWED_ACTIVATION_NUMBER = node.InnerText;

                node = doc.GetElementsByTagName("E410", doc.NamespaceURI)[0];
                Msg_410_TRIAL_VERSION_ALREADY_ACTIVATED = node.InnerText;

                node = doc.GetElementsByTagName("E999", doc.NamespaceURI)[0];
                Msg_999_OTHER = node.InnerText;
            }
            catch (Exception e)
            {
                // Covers a missing or malformed Config.xml as well as missing tags. O_Error_Msg is
                // written only on failure and is left untouched when the method returns true.
                O_Error_Msg = e.Message;
                return false;
            }

            return true;
        }


        // position을 log file에 쓴다.
        public bool Log_print(String ifunction_name, int iposition)
        {
            // This overload checks the flag before delegating, and the three-argument overload
            // checks it again, so either one can be called directly.
            if (PL_Log_Flag != 'e')
                return true;

            return Log_print(ifunction_name, iposition, "");
        }

        // position,explanation을 log file에 쓴다.
        public bool Log_print(String ifunction_name, int iposition, String iexplanation)
        {
            StreamWriter log_file = null;

            try
            {
                // The flag check sits inside the try, so a disabled logger returns true without
                // touching the file system.
                if (PL_Log_Flag != 'e')
                    return true;

                // The first write creates the file with a new StreamWriter, and later writes
                // append with AppendText. Both branches write the same one-line format.
                if (!File.Exists(PL_Log_File_Name))
                {
                    log_file = new StreamWriter(PL_Log_File_Name);
                    // Fields are joined with "---". For example, Log_print("Activate", 3) writes
                    // the current time in the current culture's format, then "---Activate---3---"
                    // with an empty explanation.
                    log_file.WriteLine(DateTime.Now.ToString() + "---" + ifunction_name + "---" + iposition.ToString() + "---" + iexplanation);
                    log_file.Close();
                    log_file = null;
                }
                else
                {
                    log_file = File.AppendText(PL_Log_File_Name);
                    log_file.WriteLine(DateTime.Now.ToString() + "---" + ifunction_name + "---" + iposition.ToString() + "---" + iexplanation);
                    log_file.Close();
                    log_file = null;
                }
            }
            catch
            {
                // Any I/O failure, such as a locked file or no write permission, is reported as
                // false instead of an exception.
                return false;
            }

            return true;
        }

        // Config.xml 에서 LogFlag 를 얻어온다.
        public char get_log_flag()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Read config file
                doc.Load("Config.xml");

                // Takes the first LogStatus element anywhere in the document, not only under the
                // root.
                XmlNode node = doc.GetElementsByTagName("LogStatus", doc.NamespaceURI)[0];

                // Returns the first character after trimming, so text " e " yields 'e'. Empty or
                // whitespace-only text throws on the index and falls through to the catch.
                return node.InnerText.Trim()[0];
            }
            catch
            {
                // A missing file, a missing LogStatus element or empty text all return a space,
                // which leaves logging off if passed to the constructor.
                return ' ';
            }
        }
    }
}
