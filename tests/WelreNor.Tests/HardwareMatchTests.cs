using Xunit;

namespace WelreNor.Tests
{
    // The hardware-matching rule, on hardware codes packed here: parts from cpu to harddisk,
    // defaults 10 for a matching part, 5 for a missing one, thresholds 50 (PC) and 40 (laptop).
    public class HardwareMatchTests : WelreNorTest
    {
        private static readonly ulong[] PartBase = { 256, 16, 256, 16, 16, 16, 16 };
        private const ulong PC = 2, Laptop = 3;
        private readonly PL_SecureActivatorClass activator = new PL_SecureActivatorClass(NewProductId(), Modulus, PublicKey);

        private static string Pack(ulong lead, params ulong[] parts)
        {
            ulong value = lead;
            for (int part = parts.Length - 1; part >= 0; part--)
                value = value * PartBase[part] + parts[part];
            PL_PKIClass pki = new PL_PKIClass();
            return pki.Encode(((value << 2) + pki.checksum(value) % 2).ToString("x"));
        }

        private static readonly ulong[] Parts = { 200, 3, 100, 4, 5, 6, 7 };

        [Fact]
        public void EqualAndMissingPartsScoreTheirPoints()
        {
            Assert.True(activator.PLSA_hardware_match(Pack(PC, Parts), Pack(PC, Parts)));
            // 3 equal (30) and 4 found in one code only (20) reach 50.
            Assert.True(activator.PLSA_hardware_match(Pack(PC, 200, 3, 100, 4, 5, 6, 7), Pack(PC, 200, 3, 100, 0, 0, 0, 0)));
            // Missing in both counts as equal: 70.
            Assert.True(activator.PLSA_hardware_match(Pack(PC, 0, 0, 0, 0, 0, 0, 0), Pack(PC, 0, 0, 0, 0, 0, 0, 0)));
            // 3 equal and 4 different score 30.
            Assert.False(activator.PLSA_hardware_match(Pack(PC, Parts), Pack(PC, 200, 3, 100, 1, 1, 1, 1)));
        }

        [Fact]
        public void TheActivatedCodesLaptopFlagPicksTheThreshold()
        {
            // 4 equal parts and 3 different score 40: under the PC threshold, at the laptop one.
            Assert.False(activator.PLSA_hardware_match(Pack(PC, Parts), Pack(Laptop, 200, 3, 100, 4, 1, 1, 1)));
            Assert.True(activator.PLSA_hardware_match(Pack(Laptop, Parts), Pack(PC, 200, 3, 100, 4, 1, 1, 1)));
            activator.PLSA_change_threshold_hardware_match_point_parm_LAPTOP(41);
            Assert.False(activator.PLSA_hardware_match(Pack(Laptop, Parts), Pack(PC, 200, 3, 100, 4, 1, 1, 1)));
        }

        [Fact]
        public void AChangedPartParmTurnsAMatchIntoNone()
        {
            string current = Pack(PC, 200, 3, 100, 4, 5, 1, 1);
            Assert.True(activator.PLSA_hardware_match(Pack(PC, Parts), current));
            activator.PLSA_change_CPU_parm(5, 5, 10, 5);
            Assert.False(activator.PLSA_hardware_match(Pack(PC, Parts), current));
        }

        [Fact]
        public void ACodeWithAWrongCheckBitIsNoHardwareCode()
        {
            PL_PKIClass pki = new PL_PKIClass();
            string code = Pack(PC, Parts);
            ulong flipped = pki.Hex_To_Dec(pki.Decode(code)) ^ 1;
            Assert.False(activator.PLSA_hardware_match(pki.Encode(flipped.ToString("x")), code));
        }
    }
}
