using System;
using System.Text;

namespace Agilent.CyvaVik.Security
{
    /// <summary>
    /// Keeps a password that a configuration section must store (the account a membership manager
    /// binds with) out of plain sight. Not encryption: anyone with this class reads it back.
    /// </summary>
    public static class PasswordObfuscator
    {
        private static readonly byte[] Mask = Encoding.UTF8.GetBytes("Agilent.CyvaVik.Security.PasswordObfuscator");

        public static string Obfuscate(string password)
        {
            return password == null ? null : Convert.ToBase64String(Apply(Encoding.UTF8.GetBytes(password)));
        }

        public static string Deobfuscate(string obfuscatedPassword)
        {
            return obfuscatedPassword == null ? null : Encoding.UTF8.GetString(Apply(Convert.FromBase64String(obfuscatedPassword)));
        }

        private static byte[] Apply(byte[] data)
        {
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ Mask[i % Mask.Length]);
            }
            return result;
        }
    }
}
