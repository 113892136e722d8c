// Stand-in for the Java plug-in com.album.albumplugin.AlbumPlugin: records the photos handed to the album.
using System.Collections.Generic;

namespace com.album.albumplugin
{
    public class AlbumPlugin
    {
        public static readonly List<string> Photos = new List<string>();

        public void SendToUnity(string path)
        {
            lock (Photos) Photos.Add(path);
            System.Console.WriteLine("[AlbumPlugin] photo added to album: " + path);
        }
    }
}
