/*
 * Two plain data holders: a result carrying status, name, output path, message and progress, and
 * an entry carrying paths, a type code and a completion handler.
 */
namespace ICSharpCode.SharpZipLib
{
    public class SharpZipResult
    {
        public ZipStatus zs;
        public string name;
        public string outPath;
        public string message;
        public float progress;
    }

    

    public class ZipFileEntry
    {
        public string name;
        public string fullPath;
        public int type;
        public string srcPath;
        public string outPath;
        public UnZipCompletedHandler handler;
    }
}
