/*
 * Instance creates a T on first read and returns that same T afterwards.
 */
namespace Core
{
    public static class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance => instance ??= new T();
    }
}
