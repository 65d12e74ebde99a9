/*
 * Tests the license activator against a freshly created product id, so each test starts with an
 * empty registry subkey and no kept code. Every test builds its activator through Create, drives
 * one area (hardware code, online and manual activation, activation check, deactivation or trial),
 * then reads the numeric IPLSA_ERROR_CODE left by the last failing call. Registry helpers let a
 * test plant or inspect values under the same subkey the activator uses, with no activator call in
 * between.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace WelreNor.Tests
{
    public class LicenseActivatorTests : WelreNorTest
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this id, and the subkey and temp file names
        /// built from it, are unique to one test.
        /// </summary>
        private readonly string productId = NewProductId();

        private ILicenseActivator Create()
        {
            ILicenseActivator activator = new LicenseActivator();
            activator.ICreateLicenseActivator(productId, Modulus, PublicKey);
            return activator;
        }

        private void KeepInRegistry(string name, string value)
        {
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\WelreNor\\productid" + productId).SetValue(name, value);
        }

        private object ReadRegistry(string name)
        {
            // CreateSubKey rather than OpenSubKey, so a subkey the activator never wrote still
            // yields a key, and GetValue gives null for the missing name.
            return Registry.LocalMachine.CreateSubKey("SOFTWARE\\WelreNor\\productid" + productId).GetValue(name);
        }

        [Fact]
        public void HardwareCodeReadsBackAndStaysTheSame()
        {
            ILicenseActivator activator = Create();
            string code = activator.IPLSA_get_hardware_code();
            PL_PKIClass pki = new PL_PKIClass();
            // Turns the code back into a number through the two PKI conversions so its bits can be
            // checked.
            ulong value = pki.Hex_To_Dec(pki.Decode(code));
            // Passes only for a value whose bit 39 is set and no higher bit is; for example
            // 0x8000000001 shifted right by 38 gives 2.
            Assert.InRange(value >> 38, 2UL, 3UL);
            // The lowest bit must equal the parity of the checksum of the value without its two
            // low bits.
            Assert.Equal(pki.checksum(value >> 2) % 2, value & 1);
            Assert.Equal(code, activator.IPLSA_get_hardware_code());
        }

        [Fact]
        public void OnlineActivationIsRefused()
        {
            ILicenseActivator activator = Create();
            // The first attempt comes before any product key or server is set.
            Assert.False(activator.IPLSA_activate());
            Assert.Equal(270, activator.IPLSA_ERROR_CODE);

            Assert.True(activator.IPLSA_set_product_key("ABCDEFGHJKLMNPQRSTUWXYZ1234567"));
            // FreePort releases the port before returning, so nothing listens there and the
            // request cannot connect.
            activator.IPLSA_set_servername("127.0.0.1:" + FreePort());
            Assert.False(activator.IPLSA_activate());
            Assert.Equal(240, activator.IPLSA_ERROR_CODE);

            int port = FreePort();
            // The listener is closed in finally so a failed assert does not leave the port bound
            // for later tests.
            System.Net.HttpListener server = ActivationServer.Program.Start(port.ToString());
            try
            {
                activator.IPLSA_set_servername("127.0.0.1:" + port);
                Assert.False(activator.IPLSA_activate());
                Assert.Equal(260, activator.IPLSA_ERROR_CODE);
                // A refused activation must leave no activation code behind.
                Assert.Null(ReadRegistry("ActivationCode"));
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void ManualActivationRefusesAMadeUpCodeAndKeepsNothing()
        {
            ILicenseActivator activator = Create();
            string file = Path.Combine(Path.GetTempPath(), productId + ".lic");
            Assert.False(activator.IPLSA_manual_activate("ABCDEFGHJK"));
            Assert.Equal(220, activator.IPLSA_ERROR_CODE);
            Assert.Null(ReadRegistry("ActivationCode"));
            Assert.False(activator.IPLSA_manual_activate("ABCDEFGHJK", file));
            Assert.Equal(220, activator.IPLSA_ERROR_CODE);
            // The file name comes from the test's own product id, so its absence shows the refused
            // call wrote nothing.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void IsActivatedRefusesNothingKeptAndAKeptValueThatIsNoCode()
        {
            ILicenseActivator activator = Create();
            Assert.False(activator.IPLSA_is_activated());
            Assert.Equal(200, activator.IPLSA_ERROR_CODE);

            // Planting a value that is not a valid code moves the failure from 200 to 220.
            KeepInRegistry("ActivationCode", "ABCDEFGHJK");
            Assert.False(activator.IPLSA_is_activated());
            Assert.Equal(220, activator.IPLSA_ERROR_CODE);
        }

        [Fact]
        public void DeactivationRemovesTheKeptCode()
        {
            ILicenseActivator activator = Create();
            KeepInRegistry("ActivationCode", "ABCDEFGHJK");
            Assert.True(activator.IPLSA_deactivate());
            Assert.Null(ReadRegistry("ActivationCode"));
            // With nothing kept, a second call fails with 200.
            Assert.False(activator.IPLSA_deactivate());
            Assert.Equal(200, activator.IPLSA_ERROR_CODE);

            // GetTempFileName creates an empty file, so the deactivation has something to delete.
            string file = Path.GetTempFileName();
            Assert.True(activator.IPLSA_deactivate(file));
            Assert.False(File.Exists(file));
            Assert.False(activator.IPLSA_deactivate(file));
            Assert.Equal(200, activator.IPLSA_ERROR_CODE);
        }

        [Fact]
        public void TrialRunsForItsDaysAndThenEnds()
        {
            ILicenseActivator activator = Create();
            int days = -1;
            Assert.False(activator.IPLSA_is_trial_version_activated());
            Assert.Equal(201, activator.IPLSA_ERROR_CODE);

            // Trial length is set before activating.
            activator.IPLSA_change_trial_days(10);
            Assert.True(activator.IPLSA_trial_version_activate());
            Assert.True(activator.IPLSA_is_trial_version_activated());
            Assert.True(activator.IPLSA_get_trial_remain_days(ref days));
            Assert.Equal(10, days);
            // A second activation of the same trial is refused with 410.
            Assert.False(activator.IPLSA_trial_version_activate());
            Assert.Equal(410, activator.IPLSA_ERROR_CODE);

            // With a 10-day trial starting 10 days ago, 10 - 10 leaves 0 days, so the call fails
            // with 211 and still sets days to 0.
            KeepInRegistry("TrialDate", DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"));
            Assert.False(activator.IPLSA_get_trial_remain_days(ref days));
            Assert.Equal(211, activator.IPLSA_ERROR_CODE);
            Assert.Equal(0, days);
        }
    }
}
