// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: there is no Android device, so every call only logs.
namespace UnityEngine {
    public class AndroidJavaObject {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("[Android] new " + className); }

        // Value results are default(T); an object result is another absent device object, so chains of
        // calls (activity, package manager, ...) reach their plain defaults instead of throwing.
        T Result<T>(string what, string name, object[] args) {
            Debug.LogFormat("[Android] {0}.{1} {2}({3})", className, what, name, args == null ? "" : string.Join(", ", args));
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + name) : default;
        }
        public void Call(string methodName, params object[] args) => Result<object>("Call", methodName, args);
        public T Call<T>(string methodName, params object[] args) => Result<T>("Call", methodName, args);
        public void CallStatic(string methodName, params object[] args) => Result<object>("CallStatic", methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Result<T>("CallStatic", methodName, args);
        public T Get<T>(string fieldName) => Result<T>("Get", fieldName, null);
        public T GetStatic<T>(string fieldName) => Result<T>("GetStatic", fieldName, null);
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
