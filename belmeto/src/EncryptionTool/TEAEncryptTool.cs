using System;
using System.Collections.Generic;
using System.IO;

namespace EncryptionTool
{
    /// <summary>
    /// TEA (64-bit blocks, 128-bit key, 32 cycles) for the .ecfg files. Encrypt pads the data with
    /// 0xFF to whole blocks; Decrypt works in place on the whole blocks of the list.
    /// </summary>
    public static class TEAEncryptTool
    {
        private const uint Delta = 0x9E3779B9;
        private static readonly uint[] Key = { 0x4245544D, 0x45434647, 0x5445414B, 0x31323334 };

        public static void Encrypt(List<byte> datas, string fileName)
        {
            List<byte> buffer = new List<byte>(datas);
            while (buffer.Count % 8 != 0)
            {
                buffer.Add(0xff);
            }
            for (int i = 0; i < buffer.Count; i += 8)
            {
                uint v0 = ToUInt(buffer, i), v1 = ToUInt(buffer, i + 4), sum = 0;
                for (int n = 0; n < 32; n++)
                {
                    sum += Delta;
                    v0 += ((v1 << 4) + Key[0]) ^ (v1 + sum) ^ ((v1 >> 5) + Key[1]);
                    v1 += ((v0 << 4) + Key[2]) ^ (v0 + sum) ^ ((v0 >> 5) + Key[3]);
                }
                FromUInt(buffer, i, v0);
                FromUInt(buffer, i + 4, v1);
            }
            File.WriteAllBytes(fileName, buffer.ToArray());
        }

        public static void Decrypt(List<byte> datas)
        {
            for (int i = 0; i + 8 <= datas.Count; i += 8)
            {
                uint v0 = ToUInt(datas, i), v1 = ToUInt(datas, i + 4), sum = unchecked(Delta * 32);
                for (int n = 0; n < 32; n++)
                {
                    v1 -= ((v0 << 4) + Key[2]) ^ (v0 + sum) ^ ((v0 >> 5) + Key[3]);
                    v0 -= ((v1 << 4) + Key[0]) ^ (v1 + sum) ^ ((v1 >> 5) + Key[1]);
                    sum -= Delta;
                }
                FromUInt(datas, i, v0);
                FromUInt(datas, i + 4, v1);
            }
        }

        private static uint ToUInt(List<byte> datas, int index)
        {
            return (uint)(datas[index] | (datas[index + 1] << 8) | (datas[index + 2] << 16) | (datas[index + 3] << 24));
        }

        private static void FromUInt(List<byte> datas, int index, uint value)
        {
            for (int i = 0; i < 4; i++)
            {
                datas[index + i] = (byte)(value >> (8 * i));
            }
        }
    }
}
