/*
 * Tests the key generator's input checks and its keeping of product keys, each on its own new
 * product id. Keys are set, then verified or kept and read back; kept keys go to the registry or
 * to a file, and the numeric IPLSG_ERROR_CODE records why a call failed. The last test edits the
 * shared Config.xml to switch logging on and restores it afterwards.
 */
using System.IO;
using Xunit;

namespace WelreNor.Tests
{
    public class SecureKeyGenTests : WelreNorTest
    {
        /// <summary>
        /// Thirty characters accepted by set and keep. Verification still refuses it, because its
        /// id cannot match a fresh product id.
        /// </summary>
        private const string ValidCharacterKey = "ABCDEFGHJKLMNPQRSTUWXYZ1234567";

        private static ISecureKeyGen Create(string productId)
        {
            ISecureKeyGen keygen = new SecureKeyGen();
            // Modulus and PublicKey are the base class's made-up values, so no key can verify.
            keygen.ICreateSecureKeyGen(productId, Modulus, PublicKey);
            return keygen;
        }

        [Fact]
        public void DialectCodeFindsEnglishAndRefusesAnUnknownOne()
        {
            ISecureKeyGen keygen = Create(NewProductId());
            Assert.True(keygen.IPLSG_set_dialectcode("en"));
            Assert.False(keygen.IPLSG_set_dialectcode("xx"));
            Assert.Equal(999, keygen.IPLSG_ERROR_CODE);
            Assert.Contains("dialect code could not be found", keygen.IPLSG_ERROR_MSG);
        }

        [Fact]
        public void SetProductKeyRefusesABadFirstCharacter()
        {
            ISecureKeyGen keygen = Create(NewProductId());
            // Only the first character differs from ValidCharacterKey, and the setter already
            // refuses it.
            Assert.False(keygen.IPLSG_set_productkey("0BCDEFGHJKLMNPQRSTUWXYZ1234567"));
            Assert.Equal(110, keygen.IPLSG_ERROR_CODE);
        }

        [Fact]
        public void VerifyRefusesAShortKey()
        {
            ISecureKeyGen keygen = Create(NewProductId());
            // The setter accepts a ten-character key; the refusal for length comes only from
            // verification.
            Assert.True(keygen.IPLSG_set_productkey("ABCDEFGHJK"));
            Assert.False(keygen.IPLSG_verify_product_key());
            Assert.Equal(110, keygen.IPLSG_ERROR_CODE);
        }

        [Fact]
        public void VerifyRefusesAKeyWhoseIdDoesNotMatch()
        {
            ISecureKeyGen keygen = Create(NewProductId());
            Assert.True(keygen.IPLSG_set_productkey(ValidCharacterKey));
            Assert.False(keygen.IPLSG_verify_product_key());
            Assert.Equal(110, keygen.IPLSG_ERROR_CODE);
        }

        [Fact]
        public void ProductKeyKeptInTheRegistryIsReadBack()
        {
            ISecureKeyGen keygen = Create(NewProductId());
            string key = "";
            Assert.True(keygen.IPLSG_keep_productkey(ValidCharacterKey));
            Assert.True(keygen.IPLSG_get_productkey(ref key));
            Assert.Equal(ValidCharacterKey, key);

            // A second product id reads its own empty place, so the read fails with 270.
            ISecureKeyGen other = Create(NewProductId());
            Assert.False(other.IPLSG_get_productkey(ref key));
            Assert.Equal(270, other.IPLSG_ERROR_CODE);
        }

        [Fact]
        public void ProductKeyKeptInAFileIsReadBack()
        {
            ISecureKeyGen keygen = Create(NewProductId());
            string file = Path.GetTempFileName();
            string key = "";
            Assert.True(keygen.IPLSG_keep_productkey(ValidCharacterKey, file));
            Assert.True(keygen.IPLSG_get_productkey(ref key, file));
            Assert.Equal(ValidCharacterKey, key);

            File.Delete(file);
            // After the file is deleted, the same read fails with 270.
            Assert.False(keygen.IPLSG_get_productkey(ref key, file));
            Assert.Equal(270, keygen.IPLSG_ERROR_CODE);
        }

        [Fact]
        public void LoggingWritesPLLogOnlyWhenLogStatusIsOn()
        {
            // The static setup made the output folder the working directory, so this is the
            // shipped config, whose logging is off.
            string config = File.ReadAllText("Config.xml");
            File.Delete("PL_Log.txt");
            Create(NewProductId()).IPLSG_get_payload();
            Assert.False(File.Exists("PL_Log.txt"));

            try
            {
                // Replace changes nothing unless this exact text is present, in which case the log
                // assert below fails.
                File.WriteAllText("Config.xml", config.Replace("<LogStatus>off</LogStatus>", "<LogStatus>e</LogStatus>"));
                Create(NewProductId()).IPLSG_get_payload();
                Assert.Contains("---PLSG_get_payload---0---", File.ReadAllText("PL_Log.txt"));
            }
            finally
            {
                // Restoring in finally matters because the tests share Config.xml and run one at a
                // time.
                File.WriteAllText("Config.xml", config);
                File.Delete("PL_Log.txt");
            }
        }
    }
}
