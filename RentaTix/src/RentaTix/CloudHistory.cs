/*
 * Keeps a history of saves for each file name as one PlayerPrefs string of decimal checksums, each
 * followed by '|'. ContainsChecksum and UpdateChecksum build an entry the same way: Adler32 over
 * the 8 bytes of the tail's binary timestamp, combined with the tail's content checksum. A change
 * in either value gives a different entry. UpdateChecksum appends an entry and then keeps only the
 * newest entries. ContainsChecksum finds a tail only after UpdateChecksum has stored that same
 * tail under the same file name.
 */
using System;
using System.Globalization;
using System.Text;
using TordeRel;
using TordeRel.Math;
using UnityEngine;

namespace RentaTix
{
    /// <summary>
    /// Class that keeps track of all cloud saves timestamps.
    /// These timestamps are used to check if a cloud save is already in history, therefore used to skip save if it's the same.
    /// </summary>
    public static class CloudHistory
    {
        /// <summary>
        /// Ends every entry, the last one included, so a stored list always ends in '|'.
        /// </summary>
        private const char terminator = '|';
        private const int maximumCount = 20;

        private static string GetPlayerPrefsKey(string fileName)
        {
            return "CHK_" + fileName;
        }

        public static bool ContainsChecksum(string fileName, Tail tail)
        {
            byte[] bytes = BitConverter.GetBytes(tail.timestamp.ToBinary());
            uint checksum = Adler32.ComputeChecksum(bytes, tail.contentChecksum);
            string playerPrefsKey = GetPlayerPrefsKey(fileName);
            string list = PlayerPrefs.GetString(playerPrefsKey, "");
            // The terminator is part of the searched text, so entry "12|" cannot match the start
            // of "123|".
            string entry = checksum.ToString("d", CultureInfo.InvariantCulture) + terminator;
            return Contains(list, entry);
        }

        /// <summary>
        /// Stores the entry that ContainsChecksum looks for, keeping the newest maximumCount.
        /// </summary>
        public static void UpdateChecksum(string fileName, Tail tail)
        {
            byte[] bytes = BitConverter.GetBytes(tail.timestamp.ToBinary());
            uint checksum = Adler32.ComputeChecksum(bytes, tail.contentChecksum);
            string playerPrefsKey = GetPlayerPrefsKey(fileName);
            string list = PlayerPrefs.GetString(playerPrefsKey, "") + checksum.ToString("d", CultureInfo.InvariantCulture) + terminator;
            // RemoveEmptyEntries drops the empty piece after the final '|', so only real entries
            // are counted.
            string[] entries = list.Split(new[] { terminator }, StringSplitOptions.RemoveEmptyEntries);
            if (entries.Length > maximumCount)
            {
                // With 21 entries this joins indexes 1 to 20 and drops the oldest. Join only puts
                // separators between entries, so the trailing '|' is added back.
                list = string.Join(terminator.ToString(), entries, entries.Length - maximumCount, maximumCount) + terminator;
            }
            PlayerPrefs.SetString(playerPrefsKey, list);
        }

        private static bool Contains(string contentTimeStampChecksumsString, string entryWithTerminator)
        {
            int i = 0;
            while (i >= 0 && i < contentTimeStampChecksumsString.Length)
            {
                var foundIndex = contentTimeStampChecksumsString.IndexOf(entryWithTerminator, startIndex: i, comparisonType: StringComparison.Ordinal);
                if (foundIndex == -1)
                {
                    return false;
                }
                // A hit counts only at the start of an entry. In "112|12|", searching "12|" first
                // hits index 1, which follows '1', and is skipped. The next hit, at index 4,
                // follows '|' and matches.
                if (foundIndex == 0 || IsTerminator(contentTimeStampChecksumsString[foundIndex - 1]))
                {
                    return true;
                }
                i = foundIndex + entryWithTerminator.Length;
            }
            return false;
        }

        private static bool IsTerminator(char c)
        {
            return c == terminator;
        }
    }
}
