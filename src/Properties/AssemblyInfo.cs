namespace HK_Alvevan.Properties
{
    internal class AssemblyInfo
    {
        public const string PLUGIN_GUID = "com.alvevan.HK";
        public const string PLUGIN_NAME = "HollowKnightEtr";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
