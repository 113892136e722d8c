/*
 * Holds one event name string that matches its field name.
 */
using UnityEngine;

namespace GameEvent
{
    public class EventConst
    {
        public static string ADD_DOWNLOAD_FILE = "ADD_DOWNLOAD_FILE";
    }
}
