// Stand-in for the mobile plug-ins' shared base: one instance of a service class per program.
namespace SA.Common.Pattern
{
    public class Singleton<T> where T : class, new()
    {
        static T instance;
        public static T Instance => instance ??= new T();
    }
}

// Stand-in for a UI window package the scripts import but do not call.
namespace UI.Windows
{
    public static class WindowSystem { }
}
