using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Compat
{
    public static class TaskCompatExtensions
    {
        // Continues on the captured context, which in Unity is the main thread.
        public static ConfiguredTaskAwaitable ConfigureAwaitForMainThread(this Task task) => task.ConfigureAwait(true);
        /// <summary>
        /// Same as above for Task&lt;T&gt;; the result is returned after resuming on that context.
        /// </summary>
        public static ConfiguredTaskAwaitable<T> ConfigureAwaitForMainThread<T>(this Task<T> task) => task.ConfigureAwait(true);
    }
}
