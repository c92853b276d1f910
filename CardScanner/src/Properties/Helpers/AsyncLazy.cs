/*
 * Defers a factory until first awaited, then runs it once on the thread pool. Every awaiter gets
 * the same task, including its result or its exception.
 */
namespace CardScanner.Properties.Helpers
{
    public class AsyncLazy<T>
    {
        public AsyncLazy(Func<T> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }
        public AsyncLazy(Func<Task<T>> factory)
        {
            instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter()
        {
            return instance.Value.GetAwaiter();
        }

        readonly Lazy<Task<T>> instance;
    }
}
