// Stand-in for the Java share plug-in com.arglobe.share.SharePlugin: records the images handed to the system's share sheet.
using System.Collections.Generic;

namespace com.arglobe.share
{
    public class SharePlugin
    {
        public static readonly List<string> SharedImages = new List<string>();

        public void ShareImage(string path)
        {
            lock (SharedImages) SharedImages.Add(path);
            System.Console.WriteLine("[SharePlugin] share image: " + path);
        }
    }
}
