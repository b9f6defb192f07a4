/*
 * Immutable value types that the driver SDK's entity model exposes: an icon, a device node, a
 * connector, an available route and an active route. Each type takes all its values through the
 * constructor and exposes them as get-only properties marked EntityProperty. The
 * EntityDataTypeAttribute Id is the name the entity model uses for the type. Nodes carry icons,
 * while a connector names its node by a string instead of holding the node object.
 */
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace CleanAppleTV
{
    [EntityDataTypeAttribute(Id = "crestron:Icon")]
    public sealed class Icon
    {
        public Icon(
            string uri,
            string type,
            ICollection<IconCategory> categories)
        {
            // Values are stored exactly as passed, with no null check and no copy of the
            // collection, so later changes the caller makes to it show through.
            Uri = uri;
            Type = type;
            Categories = categories;
        }

        [EntityProperty]
        public string Uri { get; }

        [EntityProperty]
        public string Type { get; }

        [EntityProperty]
        public ICollection<IconCategory> Categories { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:Node")]
    public sealed class MediaDeviceNode
    {
        public MediaDeviceNode(
            string name,
            ICollection<MediaDeviceContentAttribute> contentAttributes,
            ICollection<Icon> icons)
        {
            // Icons holds Icon objects directly, so a node's icons travel inside it.
            Name = name;
            ContentAttributes = contentAttributes;
            Icons = icons;
        }

        [EntityProperty]
        public string Name { get; }

        [EntityProperty]
        public ICollection<MediaDeviceContentAttribute> ContentAttributes { get; }

        [EntityProperty]
        public ICollection<Icon> Icons { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:AvailableRoute")]
    public sealed class MediaDeviceAvailableRoute
    {
        public MediaDeviceAvailableRoute(
            ICollection<string> audioSources,
            ICollection<string> videoSources,
            bool permanentlyActive,
            string subContainerId)
        {
            // Audio and video sources are separate collections of plain strings that nothing here
            // checks against other objects.
            AudioSources = audioSources;
            VideoSources = videoSources;
            PermanentlyActive = permanentlyActive;
            SubContainerId = subContainerId;
        }

        [EntityProperty]
        public ICollection<string> AudioSources { get; }

        [EntityProperty]
        public ICollection<string> VideoSources { get; }

        /// <summary>
        /// A plain flag set once in the constructor; the type has no logic that reads it.
        /// </summary>
        [EntityProperty]
        public bool PermanentlyActive { get; }

        [EntityProperty]
        public string SubContainerId { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:Connector")]
    public sealed class MediaDeviceConnector
    {
        public MediaDeviceConnector(
            string name,
            string node,
            string group,
            ICollection<MediaDeviceContentAttribute> contentAttributes,
            string slotLabel,
            MediaDeviceConnectorType type,
            ICollection<string> mutuallyExclusiveConnectors,
            ICollection<string> compatibilityIds)
        {
            Name = name;
            // Node and Group are plain strings; nothing here checks that Node names an existing
            // MediaDeviceNode.
            Node = node;
            Group = group;
            ContentAttributes = contentAttributes;
            SlotLabel = slotLabel;
            Type = type;
            MutuallyExclusiveConnectors = mutuallyExclusiveConnectors;
            CompatibilityIds = compatibilityIds;
        }

        [EntityProperty]
        public string Name { get; }

        [EntityProperty]
        public string Node { get; }

        [EntityProperty]
        public string Group { get; }

        [EntityProperty]
        public ICollection<MediaDeviceContentAttribute> ContentAttributes { get; }

        [EntityProperty]
        public string SlotLabel { get; }

        [EntityProperty]
        public MediaDeviceConnectorType Type { get; }

        /// <summary>
        /// Connector names are listed as strings, and nothing enforces the exclusion they describe.
        /// </summary>
        [EntityProperty]
        public ICollection<string> MutuallyExclusiveConnectors { get; }

        [EntityProperty]
        public ICollection<string> CompatibilityIds { get; }
    }

    [EntityDataTypeAttribute(Id = "mediaDevice:ActiveRoute")]
    public sealed class MediaDeviceActiveRoute
    {
        public MediaDeviceActiveRoute(string audio, string video)
        {
            // Either value may be null, since the constructor stores whatever it receives.
            Audio = audio;
            Video = video;
        }

        [EntityProperty]
        public string Audio { get; }

        [EntityProperty]
        public string Video { get; }
    }
}
