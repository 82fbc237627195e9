// Stand-in for the device checks and the Android bridge: a device that is not rooted, an empty certificate fingerprint, Java calls that return default values.
namespace Dordevel
{
    public static class RootChecker
    {
        public static bool IsRootedDevice() => false;
    }
}

public static class CertificateSHA1Fingerprint
{
    public static string getCertificateSHA1Fingerprint() => "";
}

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string method, params object[] args) => default;
        public void Call(string method, params object[] args) { }
        public T Get<T>(string field) => default;
        public T GetStatic<T>(string field) => default;
        public void CallStatic(string method, params object[] args) { }
        public T CallStatic<T>(string method, params object[] args) => default;
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
