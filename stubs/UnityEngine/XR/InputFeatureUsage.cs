// Stand-in for UnityEngine.XR.InputFeatureUsage<T> (Unity XR): a named feature of an XR input device.
namespace UnityEngine.XR
{
    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string usageName) { name = usageName; }
        public string name { get; set; }
    }
}
