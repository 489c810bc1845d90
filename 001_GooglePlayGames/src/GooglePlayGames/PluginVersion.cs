namespace GooglePlayGames
{
    using UnityEngine;

    /// <summary>
    /// Plugin Version Constants.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// The C++ version key.
        /// </summary>
        public const string VersionKeyCPP = "00911";

        /// <summary>
        /// The Unity 5 Plugin version key.
        /// </summary>
        public const string VersionKeyU5 = "00915";

        /// <summary>
        /// The Unity 2.7 Plugin "patch" version key.
        /// </summary>
        public const string VersionKey27Patch = "00927a";

        /// <summary>
        /// The Unity 5 JarResolver version key.
        /// </summary>
        public const string VersionKeyJarResolver = "00928";

        /// <summary>
        /// The Native CRM version key.
        /// </summary>
        public const string VersionKeyNativeCRM = "00930";

        /// <summary>
        /// Plugin version int retrieved from the resolved aar
        /// </summary>
        public const int VersionInt = 2354;

        /// <summary>
        /// The Plugin version string.
        /// </summary>
        public const string VersionString = "0.9.32";

        /// <summary>
        /// The Plugin version key.
        /// </summary>
        public const string VersionKey = "00932";

        /// <summary>
        /// Oldest supported Play Services version code.
        /// </summary>
        public const int MinGmsCoreVersionCode = 8487000;
        /// <summary>
        /// VersionKey is VersionString with dots removed and padded to five characters (0.9.32
        /// -&gt; 00932). This constraint string is kept apart from MinGmsCoreVersionCode, so
        /// changing one does not update the other.
        /// </summary>
        public const string PlayServicesVersionConstraint = "8.4+";
    }
}
