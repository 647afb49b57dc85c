/*
 * Holds shared constants: the name of the dynamic assembly for generated proxies and the
 * priorities that order action interceptors.
 */
using System;

namespace SolmeTix
{
    public static class Constants
    {
        /// <summary>
        /// A <see cref="AppDomain">Dynamic Assembly Name</see> that will be used to generate proxies.
        /// </summary>
        public const string ProxyAssemblyName = "~ProxiesAssembly";

        /// <summary>
        /// Values are spaced by 100 or more, from 1000 down to -1000, with save, notification and
        /// object interception below zero.
        /// </summary>
        public static class InterceptorsPriority
        {
            public const int SyncAssociationPriority = 1000;

            public const int ValidationPriority = 900;

            public const int SkipModificationsPriority = 800;

            public const int CommandExecutionPriority = 700;

            public const int AdaptCollectionPriority = 600;

            public const int AutoCreateCollectionPriority = 400;

            public const int SaveCommand = -400;

            public const int NotificationPriority = -500;

            public const int InterceptObjectActionPriority = -1000;

        }
    }
}
