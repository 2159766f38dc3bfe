// Stand-in for the phone library and the device: the port names a folder, and each LUN's
// storage is the file lun<N>.bin in it.
using System.IO;

namespace QMSL
{
}

namespace QMSL.COM_API
{
}

namespace QC.QMSLPhone
{
    public class Phone
    {
        string folder;

        public Phone(string port)
        {
            if (!Directory.Exists(port))
                throw new IOException("No device on port " + port);
            folder = port;
        }

        string LunFile(uint lun)
        {
            return Path.Combine(folder, "lun" + lun + ".bin");
        }

        public void Write(uint lun, ulong offset, byte[] data)
        {
            using (FileStream fs = new FileStream(LunFile(lun), FileMode.OpenOrCreate, FileAccess.Write))
            {
                fs.Seek((long)offset, SeekOrigin.Begin);
                fs.Write(data, 0, data.Length);
            }
        }

        public byte[] Read(uint lun, ulong offset, int length)
        {
            byte[] data = new byte[length];
            if (File.Exists(LunFile(lun)))
            {
                using (FileStream fs = File.OpenRead(LunFile(lun)))
                {
                    fs.Seek((long)offset, SeekOrigin.Begin);
                    int read = 0, n;
                    while (read < length && (n = fs.Read(data, read, length - read)) > 0)
                        read += n;
                }
            }
            return data;
        }
    }
}
