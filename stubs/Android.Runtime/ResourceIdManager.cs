// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager: there are no Android resources to renumber here.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty here. In Mono.Android it refreshes the app's resource ids.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
