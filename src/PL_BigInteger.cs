/*
 * Wraps System.Numerics.BigInteger with reading and writing digit strings in radixes 2 to 36, a
 * modular power, multiplication and addition. Radix 32 takes its digits from
 * PL_PKIClass.Base32Chars and is case-sensitive, while the other radixes use lower-case 0-9a-z and
 * accept upper case on input. Each arithmetic result is a new instance that carries the log flag
 * of the left operand. modPow and toString log through a PLSA_Error built from that flag.
 */
using System;
using System.Numerics;

namespace WelreNor
{
    //PL_BigInteger: the arbitrary-size integer that PL_PKIClass computes with.
    public class PL_BigInteger
    {
        // Radix 32 writes and reads PL_PKIClass.Base32Chars ('A' is 0); other radixes the usual
        // digits, written in lower case.
        private const string PLBG_DIGITS = "0123456789abcdefghijklmnopqrstuvwxyz";

        private BigInteger PLBG_value;
        private char PLBG_log_flag = ' ';

        public PL_BigInteger()
        {
            PLBG_value = BigInteger.Zero;
        }

        public PL_BigInteger(int ivalue)
        {
            PLBG_value = ivalue;
        }

        public PL_BigInteger(string ivalue, int iradix)
        {
            // Any letter case is accepted outside radix 32, so "1F" in radix 16 becomes "1f" and
            // then 1*16+15 = 31. A leading '-' is not a digit, so the FormatException below also
            // rejects negative numbers.
            string digits = PLBG_get_digits(iradix);
            if (iradix != 32)
                ivalue = ivalue.ToLowerInvariant();
            if (ivalue.Length == 0)
                throw new FormatException("PL_BigInteger: empty number");
            foreach (char c in ivalue)
            {
                int digit = digits.IndexOf(c);
                if (digit < 0)
                    throw new FormatException("PL_BigInteger: '" + c + "' is no digit of radix " + iradix);
                // Reads digits most significant first: each step shifts the value one place up and
                // adds the new digit.
                PLBG_value = PLBG_value * iradix + digit;
            }
        }

        private PL_BigInteger(BigInteger ivalue, char ilog_flag)
        {
            PLBG_value = ivalue;
            PLBG_log_flag = ilog_flag;
        }

        public void PLBG_set_logflag(char ilogflag)
        {
            PLBG_log_flag = ilogflag;
        }

        private bool PLBG_Log_print(string ifunction_name, int iposition)
        {
            PLSA_Error myplbgerr = new PLSA_Error(PLBG_log_flag);
            return myplbgerr.Log_print(ifunction_name, iposition);
        }

        private static string PLBG_get_digits(int iradix)
        {
            if (iradix == 32)
                return PL_PKIClass.Base32Chars;
            // Radix 32 has already returned above, so it never uses this digit set; any other
            // radix outside 2..36 throws.
            if (iradix < 2 || iradix > PLBG_DIGITS.Length)
                throw new ArgumentOutOfRangeException("iradix");
            return PLBG_DIGITS.Substring(0, iradix);
        }

        // The modular power, always in 0 .. modulus-1.
        public PL_BigInteger modPow(PL_BigInteger iexponent, PL_BigInteger imodulus)
        {
            PLBG_Log_print("modPow", 0);
            // BigInteger.ModPow throws for a negative exponent or a zero modulus, and its result
            // takes the sign of the base. For example, (-2)^3 mod 5 gives -3, and the next step
            // lifts it to 2.
            BigInteger result = BigInteger.ModPow(PLBG_value, iexponent.PLBG_value, imodulus.PLBG_value);
            if (result.Sign < 0)
                result += BigInteger.Abs(imodulus.PLBG_value);
            return new PL_BigInteger(result, PLBG_log_flag);
        }

        public PL_BigInteger multiply(PL_BigInteger ivalue)
        {
            return new PL_BigInteger(PLBG_value * ivalue.PLBG_value, PLBG_log_flag);
        }

        public PL_BigInteger add(PL_BigInteger ivalue)
        {
            return new PL_BigInteger(PLBG_value + ivalue.PLBG_value, PLBG_log_flag);
        }

        // Digits without leading zeros ("0" for zero; in radix 32 the zero digit 'A').
        public string toString(int iradix)
        {
            PLBG_Log_print("toString", 0);
            string digits = PLBG_get_digits(iradix);
            // The sign is written separately, so the digit loop only works on the absolute value.
            BigInteger rest = BigInteger.Abs(PLBG_value);
            string result = "";
            // The do-while writes one digit even for zero. For example, 31 in radix 16 gives 15
            // ('f') and then 1, which yields "1f".
            do
            {
                result = digits[(int)(rest % iradix)] + result;
                rest /= iradix;
            } while (rest > 0);
            return (PLBG_value.Sign < 0 ? "-" : "") + result;
        }
    }
}
