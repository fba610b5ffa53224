/*
 * Returns the SHA-1 hash of a string's UTF-8 bytes as 40 uppercase hexadecimal characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TcIoTCommunicator;

public static class HashCalculator
{
    public static string CalculateSha1Hash(string input)
    {
        return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(input)));
    }
}
