/*
 * Declares the COM-visible contract, fixed by GUID, of a product key generator built from a
 * product id and key strings. It offers dialect selection, key verification, payload retrieval,
 * and reading or storing the product key, optionally in a named license file.
 */
using System.Runtime.InteropServices;

namespace WelreNor
{
    [GuidAttribute("CEC7EFE7-9D85-4a3e-90CF-A68E9CB71C94")]
    public interface ISecureKeyGen
    {
        // property of errormessage
        string IPLSG_ERROR_MSG { get; set; }
        int IPLSG_ERROR_CODE { get; set; }

        // methods
        void ICreateSecureKeyGen(string Iprodid, string Imodulus_N, string Ipublickey);

        bool IPLSG_set_dialectcode(string Idialectcode);
        bool IPLSG_verify_product_key();
        string IPLSG_get_payload();
        /// <summary>
        /// The key itself is returned through the ref parameter.
        /// </summary>
        bool IPLSG_get_productkey(ref string OproductKey);
        bool IPLSG_get_productkey(ref string OproductKey, string ILicenseFileName);
        bool IPLSG_keep_productkey(string IproductKey);
        bool IPLSG_keep_productkey(string IproductKey, string ILicenseFileName);
        bool IPLSG_set_productkey(string IproductKey);
    }
}
