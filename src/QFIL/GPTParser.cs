using System;
using System.Collections.Generic;
using System.Text;
using QC.QMSLPhone;

namespace QFIL
{
    /// <summary>
    /// Reads a GUID partition table: the header at LBA 1, then its partition entries.
    /// </summary>
    public class GPTParser
    {
        public struct partition_info_t
        {
            public string PartitionName;
            public ulong StartingLBA;
            public ulong EndingLBA;
        }

        /// <summary>
        /// Returns the used entries of the LUN's table, or null when LBA 1 lacks the signature.
        /// </summary>
        public static List<partition_info_t> ReadPartitions(Phone phone, uint lun, uint sectorSize)
        {
            byte[] header = phone.Read(lun, sectorSize, 92);
            if (Encoding.ASCII.GetString(header, 0, 8) != "EFI PART")
                return null;

            ulong entryLBA = BitConverter.ToUInt64(header, 72);
            int count = (int)BitConverter.ToUInt32(header, 80);
            int size = (int)BitConverter.ToUInt32(header, 84);
            byte[] entries = phone.Read(lun, entryLBA * sectorSize, count * size);

            List<partition_info_t> list = new List<partition_info_t>();
            for (int i = 0; i < count; i++)
            {
                int e = i * size;
                // An all-zero type GUID marks an unused entry.
                if (BitConverter.ToUInt64(entries, e) == 0 && BitConverter.ToUInt64(entries, e + 8) == 0)
                    continue;

                partition_info_t info = new partition_info_t();
                info.StartingLBA = BitConverter.ToUInt64(entries, e + 32);
                info.EndingLBA = BitConverter.ToUInt64(entries, e + 40);
                info.PartitionName = Encoding.Unicode.GetString(entries, e + 56, 72).Split('\0')[0];
                list.Add(info);
            }
            return list;
        }
    }
}
