/*
 * Pairs file content with an optional Tail holding a content checksum, a UTC timestamp and a
 * device name. The contentWithTail property turns this into one byte array with the tail in its
 * last Tail.tailSize bytes, and splits such an array back into its parts.
 * GetContentWithTailOrWithout parses raw file bytes. If no tail is found or the tail fails to
 * parse, it keeps the whole file as content with a null tail. SetLocalTail builds a new tail from
 * the current content. UpdateTailToLocal refreshes only the timestamp and device, so the checksum
 * stays as it was.
 */
using TordeRel;
using TordeRel.Math;
using System;
using UnityEngine;

namespace RentaTix
{
    public class ContentWithTail
    {
        public Byte[] content;
        public Tail tail;

        public byte[] contentWithTail
        {
            get
            {
                if (tail == null)
                {
                    throw new InvalidOperationException();
                }
                // For 100 content bytes, the array is 100 + Tail.tailSize long and the tail is
                // written from index 100.
                byte[] array = new byte[content.Length + Tail.tailSize];
                Array.Copy(content, array, content.Length);
                Tail.Serialize(tail, array, content.Length);
                return array;
            }
            set
            {
                // If value is shorter than Tail.tailSize, this is negative and the array
                // allocation below throws.
                int contentLength = value.Length - Tail.tailSize;

                content = new byte[contentLength];
                Array.Copy(value, content, contentLength);

                tail = Tail.Deserialize(value, contentLength);
            }
        }

        public static ContentWithTail GetContentWithTailOrWithout(byte[] file)
        {
            if (file == null)
            {
                // A null file is treated as empty input.
                file = new byte[0];
            }

            if (!Tail.HasTail(file))
            {
                iCloudFileSystemHandler.Log("Could not find tail");
                return new ContentWithTail { content = file, tail = null };
            }
            try
            {
                return new ContentWithTail { contentWithTail = file };
            }
            catch
            {
                iCloudFileSystemHandler.Log("Could not parse tail");
                return new ContentWithTail { content = file, tail = null };
            }
        }

        public override string ToString()
        {
            if (tail == null)
            {
                return "? ? ? " + content.Length + " bytes";
            }
            return tail.deviceName + " " + tail.timestamp.ToSortableUtcStringFast() + " " + tail.contentChecksum + "  " + this.contentWithTail.Length + " bytes";
        }

        public void SetLocalTail()
        {
            // The checksum covers the content alone, starting from 1u.
            tail = new Tail
            {
                contentChecksum = Adler32.ComputeChecksum(content, adler: 1u),
                timestamp = DateTime.UtcNow,
                deviceName = Tail.GetDeviceName()
            };
        }

        public void UpdateTailToLocal()
        {
            // The content checksum is kept, so it matches only if the content has not changed
            // since the tail was set.
            tail.timestamp = DateTime.UtcNow;
            tail.deviceName = Tail.GetDeviceName();
        }
    }
}
