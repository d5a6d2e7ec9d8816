/*
 * Prints random bytes from the cryptographic generator as uppercase hex, sized by an optional
 * first argument.
 */
using System;
using System.Security.Cryptography;
using System.Text;

class App {
    static void Main(string[] argv) {
	int bits = 128;
	if(argv.Length > 0) {
	    bits = int.Parse(argv[0]);
	}
	// Each byte becomes two hex digits, so 128 gives 64 bytes and 128 characters.
	byte[] bytes = new byte[bits/2];
        RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider();
        rnd.GetBytes(bytes);
        StringBuilder sb = new StringBuilder(bits);
        for (int i = 0; i < bytes.Length; i++) {
            sb.Append(string.Format("{0:X2}", bytes[i]));
	}
	Console.WriteLine(sb);
    }
}
