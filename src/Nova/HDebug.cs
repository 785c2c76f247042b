using UnityEngine;

namespace Nova
{
    /// <summary>
    /// Log lines of the resource layer.
    /// </summary>
    public static class HDebug
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
