/*
 * Constant identity strings for the plugin; the BepInPlugin attribute in Plugin gives its own
 * literals and does not read these.
 */
namespace HK_Alvevan
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "HK_Alvevan";
        public const string PLUGIN_NAME = "My first plugin";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
