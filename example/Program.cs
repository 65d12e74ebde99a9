// What a COM client does: creates SecureKeyGen and LicenseActivator and calls them through their
// interfaces. Arguments: product id, modulus, public key, product key, server name (host:port).
using System;
using WelreNor;

public static class Program
{
    public static void Main(string[] args)
    {
        ISecureKeyGen keygen = new SecureKeyGen();
        keygen.ICreateSecureKeyGen(args[0], args[1], args[2]);
        // C# evaluates arguments left to right, so the error code and message printed here are the
        // ones left by the call made in the same line.
        Print("IPLSG_set_dialectcode", keygen.IPLSG_set_dialectcode("en"), keygen.IPLSG_ERROR_CODE, keygen.IPLSG_ERROR_MSG);
        Print("IPLSG_set_productkey", keygen.IPLSG_set_productkey(args[3]), keygen.IPLSG_ERROR_CODE, keygen.IPLSG_ERROR_MSG);
        Print("IPLSG_verify_product_key", keygen.IPLSG_verify_product_key(), keygen.IPLSG_ERROR_CODE, keygen.IPLSG_ERROR_MSG);

        ILicenseActivator activator = new LicenseActivator();
        activator.ICreateLicenseActivator(args[0], args[1], args[2]);
        // The args array needs five values; with only four, the key checks above still run and
        // print, and args[4] throws IndexOutOfRangeException here.
        activator.IPLSA_set_servername(args[4]);
        // The hardware code is printed before the product key is set, so it appears even when the
        // activation below fails.
        Console.WriteLine("IPLSA_get_hardware_code: " + activator.IPLSA_get_hardware_code());
        Print("IPLSA_set_product_key", activator.IPLSA_set_product_key(args[3]), activator.IPLSA_ERROR_CODE, activator.IPLSA_ERROR_MSG);
        Print("IPLSA_activate", activator.IPLSA_activate(), activator.IPLSA_ERROR_CODE, activator.IPLSA_ERROR_MSG);
        Print("IPLSA_is_activated", activator.IPLSA_is_activated(), activator.IPLSA_ERROR_CODE, activator.IPLSA_ERROR_MSG);
    }

    private static void Print(string call, bool result, int code, string message)
    {
        // For a call named X that returned true with code 0 and message "ok", this prints "X: True
        // (0 ok)".
        Console.WriteLine(call + ": " + result + " (" + code + " " + message + ")");
    }
}
