namespace NORLAFEN.Core.Logging
{
    // A struct, so that the default value of an [Optional] Log logs too.
    public struct Log
    {
        /// <summary>
        /// Both levels go straight to Unity's log, with no filtering or prefix.
        /// </summary>
        public void Debug(string message) => UnityEngine.Debug.Log(message);
        public void Error(string message) => UnityEngine.Debug.LogError(message);
    }
}
