/*
 * Fixed 276-byte trailer placed at the end of a byte array, carrying a content checksum, a
 * timestamp and the writing device's name. HasTail recognizes it only by the 8-byte marker at the
 * exact offset length minus tailSize. Serialize and Deserialize share one layout: marker, 4-byte
 * checksum, 8-byte binary timestamp, then a 256-byte UTF-32 name.
 */
using System;
using System.Text;
using UnityEngine;

namespace RentaTix
{
    public class Tail
    {
        private const int headerSize = 8;
        private const int checksumSize = 4;
        private const int timestampSize = 8;
        private const int maximumDeviceNameLength = 64;

        /// <summary>
        /// 256 bytes hold exactly 64 UTF-32 characters of 4 bytes each, matching
        /// maximumDeviceNameLength; shorter names leave zero padding.
        /// </summary>
        private const int deviceNameSize = 256;

        /// <summary>
        /// 8 + 4 + 8 + 256 = 276 bytes.
        /// </summary>
        public const int tailSize
            = headerSize + checksumSize + timestampSize
              + deviceNameSize;

        private static readonly byte[] header = { 0xde, 0xad, 0xbe, 0xef, 0xde, 0xad, 0xc0, 0xde };

        /// <summary>
        /// Little-endian, no byte-order mark, and invalid input replaced rather than thrown.
        /// </summary>
        private static readonly UTF32Encoding littleEndianUtf32Encoding = new UTF32Encoding(false, false, false);

        private string _deviceName;

        public uint contentChecksum;

        public DateTime timestamp;

        public string deviceName
        {
            get { return _deviceName; }
            set
            {
                if (value == _deviceName) return;
                // Truncates to 64 characters so the encoded name fits in deviceNameSize.
                _deviceName = value.Substring(0, Mathf.Min(value.Length, maximumDeviceNameLength));
            }
        }

        public static bool HasTail(byte[] bytes)
        {
            if (bytes == null || bytes.Length < tailSize)
                return false;

            // For a 300-byte array the marker must sit at indices 24 to 31.
            var startIndex = bytes.Length - tailSize;
            for (var i = 0; i < header.Length; i++)
                if (bytes[startIndex + i] != header[i])
                    return false;
            return true;
        }

        public static Tail Deserialize(byte[] bytes, int startIndex)
        {
            var result = new Tail();
            var checksumIndex = startIndex + headerSize;
            var timestampIndex = checksumIndex + checksumSize;
            var deviceNameIndex = timestampIndex + timestampSize;
            // BitConverter uses the machine's byte order, as Serialize does, so values round-trip
            // on the same kind of machine.
            result.contentChecksum = BitConverter.ToUInt32(bytes, checksumIndex);
            result.timestamp = DateTime.FromBinary(BitConverter.ToInt64(bytes, timestampIndex));
            // TrimEnd drops the zero padding that Serialize leaves after shorter names.
            result.deviceName = littleEndianUtf32Encoding.GetString(bytes, deviceNameIndex, deviceNameSize).TrimEnd('\0');
            return result;
        }

        public static void Serialize(Tail tail, byte[] buffer, int startIndex)
        {
            var index = startIndex;
            Array.Copy(header, 0, buffer, index, headerSize);
            index += headerSize;
            Array.Copy(BitConverter.GetBytes(tail.contentChecksum), 0, buffer, index, checksumSize);
            index += checksumSize;
            Array.Copy(BitConverter.GetBytes(tail.timestamp.ToBinary()), 0, buffer, index, timestampSize);
            index += timestampSize;
            // A fresh zeroed buffer provides that padding.
            var encodedDeviceName = new byte[deviceNameSize];
            littleEndianUtf32Encoding.GetBytes(tail.deviceName, 0, tail.deviceName.Length, encodedDeviceName, 0);
            Array.Copy(encodedDeviceName, 0, buffer, index, deviceNameSize);
        }

        public static string GetDeviceName()
        {
            return SystemInfo.deviceName;
        }
    }
}
