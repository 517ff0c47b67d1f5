using System;
using System.Collections.Generic;
using IxbeRo.Database;

namespace IxbeRo.Sync
{
    /// <summary>
    /// Named sync modes, looked up case-insensitively. GetStrategy throws KeyNotFoundException for
    /// an unknown name.
    /// </summary>
    public class SyncStrategy
    {
        public readonly bool DoPush;
        public readonly bool ForceDownload;
        public readonly bool ChangeAgent;
        public string Name { get; private set; }
        public bool UnlockAppByDefault { get; private set; }
        public bool IsBootstrap { get; private set; }

        /// <summary>
        /// Must stay above the instances, since static fields initialize in textual order and each
        /// constructor adds to this dictionary.
        /// </summary>
        private static Dictionary<string, SyncStrategy> Strategies = new Dictionary<string, SyncStrategy>();

        public override string ToString()
        {
            return Name;
        }
        private SyncStrategy(bool doPush, bool changeAgent,  
            string name, bool unlockAppByDefault)
            : this(doPush, changeAgent, name, unlockAppByDefault, false)
        { }

        private SyncStrategy(bool doPush, bool changeAgent,
                              string name, bool unlockAppByDefault, bool isBootstrap)
        {
            DoPush = doPush;
            // ForceDownload is always the opposite of DoPush.
            ForceDownload = !DoPush;
            ChangeAgent = changeAgent;
            UnlockAppByDefault = unlockAppByDefault;
            Name = name;
            IsBootstrap = isBootstrap;
            // A duplicate name, ignoring case, throws ArgumentException during type
            // initialization.
            Strategies.Add(name.ToLowerInvariant(),this);
        }

        public static SyncStrategy GetStrategy(string strategyName)
        {
            return Strategies[strategyName.ToLowerInvariant()];
        }

        public static readonly SyncStrategy Sync =
            new SyncStrategy(doPush: true, changeAgent: false, name: "Sync", unlockAppByDefault: false);

        public static readonly SyncStrategy Refresh =
            new SyncStrategy(doPush: false, changeAgent:false, name: "Refresh", unlockAppByDefault: true);

        public static readonly SyncStrategy Bootstrap =
            new SyncStrategy(doPush: false, changeAgent: true, name: "Bootstrap", unlockAppByDefault: true, isBootstrap: true);

        public static readonly SyncStrategy BootstrapSameAgent =
            new SyncStrategy(doPush: false, changeAgent: false, name: "Bootstrap to Same Agent", unlockAppByDefault: true, isBootstrap: true);

    }
}
