/*
 * Lazily creates one shared T per closed type on first access to Inst; the lock gives concurrent
 * first callers the same object.
 */
namespace ValriZo
{
    public class ISingleton<T> where T : class, new()
    {
        private static T instance;

        private static object locker = new object();

        public static T Inst
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new T();
                    }
                    return instance;
                }
            }
        }
    }
}
