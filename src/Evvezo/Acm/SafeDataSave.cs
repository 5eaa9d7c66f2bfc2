/*
 * Holds bytes to save, a file path, and whether that path is absolute. The empty constructor
 * leaves null, null and false.
 */
namespace Evvezo.ACM
{
    public class SafeDataSave
    {
        public byte[] data;
        public string filePath;
        public bool isAbsolutePath;

        public SafeDataSave(byte[] _data, string _filePath, bool _isAbsolutePath)
        {
            data = _data;
            filePath = _filePath;
            isAbsolutePath = _isAbsolutePath;
        }

        public SafeDataSave()
        {
        }
    }
}
