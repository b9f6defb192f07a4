using System;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace CleanAppleTV
{
    /// <summary>
    /// Command Function.
    /// </summary>
    /// <remarks>
    /// Id: crestron:CommandFunction
    /// </remarks>
    [EntityDataType(Id = "crestron:CommandFunction")]
    public enum CommandFunction
    {
        /// <summary>
        /// The numbers are explicit, so reordering members does not change them. Renumbering does
        /// change what any int cast or stored value maps to. Pulse is 0 and therefore
        /// default(CommandFunction).
        /// </summary>
        Pulse = 0,
        /// <summary>
        /// High and Low sit alongside Pulse as the three choices for a command's timing.
        /// </summary>
        High = 1,
        Low = 2,
    }

    /// <summary>
    /// Icon Category.
    /// </summary>
    /// <remarks>
    /// Id: crestron:IconCategory
    /// </remarks>
    [EntityDataType(Id = "crestron:IconCategory")]
    public enum IconCategory
    {
        /// <summary>
        /// Light is 0 and is what default(IconCategory) yields when no theme is set.
        /// </summary>
        Light = 0,
        Dark = 1,
    }

    /// <summary>
    /// Device Power State.
    /// </summary>
    /// <remarks>
    /// Id: devicePower:State
    /// </remarks>
    [EntityDataType(Id = "devicePower:State")]
    public enum DevicePowerState
    {
        /// <summary>
        /// Off is 0, so default(DevicePowerState) and an uninitialised field both read as Off.
        /// </summary>
        Off = 0,
        /// <summary>
        /// The two transitional states take 1 and 3, between the settled states. Numeric order is
        /// therefore not a simple off-to-on scale, and code should compare by name, not with &lt;
        /// or &gt;.
        /// </summary>
        PoweringOn = 1,
        On = 2,
        /// <summary>
        /// PoweringOff is 3, the highest value, even though it leads back to Off (0).
        /// </summary>
        PoweringOff = 3,
    }

    /// <summary>
    /// Media Device Connector Type.
    /// </summary>
    /// <remarks>
    /// Id: mediaDevice:ConnectorType
    /// </remarks>
    [EntityDataType(Id = "mediaDevice:ConnectorType")]
    public enum MediaDeviceConnectorType
    {
        /// <summary>
        /// Custom EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 0
        /// </remarks>
        Custom = 0,
        /// <summary>
        /// Analog Audio EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 1
        /// </remarks>
        AnalogAudio = 1,
        /// <summary>
        /// Coax Audio EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 2
        /// </remarks>
        CoaxAudio = 2,
        /// <summary>
        /// Optical Audio EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 3
        /// </remarks>
        OpticalAudio = 3,
        /// <summary>
        /// Composite Video EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 4
        /// </remarks>
        CompositeVideo = 4,
        /// <summary>
        /// VGA EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 5
        /// </remarks>
        Vga = 5,
        /// <summary>
        /// RGBHV EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 6
        /// </remarks>
        Rgbhv = 6,
        /// <summary>
        /// DVI EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 7
        /// </remarks>
        Dvi = 7,
        /// <summary>
        /// HDMI EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 8
        /// </remarks>
        Hdmi = 8,
        /// <summary>
        /// Stream EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 9
        /// </remarks>
        Stream = 9,
        /// <summary>
        /// Expander EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 10
        /// </remarks>
        Expander = 10,
        /// <summary>
        /// Generic EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 11
        /// </remarks>
        Generic = 11,
        /// <summary>
        /// SDI EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 12
        /// </remarks>
        Sdi = 12,
        /// <summary>
        /// Display Port EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 13
        /// </remarks>
        DisplayPort = 13,
        /// <summary>
        /// USB EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 14
        /// </remarks>
        Usb = 14,
    }

    /// <summary>
    /// Media Device Content Attribute.
    /// </summary>
    /// <remarks>
    /// Id: mediaDevice:ContentAttribute
    /// </remarks>
    [EntityDataType(Id = "mediaDevice:ContentAttribute")]
    public enum MediaDeviceContentAttribute
    {
        /// <summary>
        /// Video EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 0
        /// </remarks>
        Video = 0,
        /// <summary>
        /// Audio EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 1
        /// </remarks>
        Audio = 1,
        /// <summary>
        /// Stereo Audio EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 2
        /// </remarks>
        StereoAudio = 2,
        /// <summary>
        /// Multichannel Audio EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 3
        /// </remarks>
        MultichannelAudio = 3,
        /// <summary>
        /// Multichannel Audio Downmix EntityEnumerations option.
        /// </summary>
        /// <remarks>
        /// Order: 4
        /// </remarks>
        MultichannelAudioDownmix = 4,
    }

    /// <summary>
    /// No EntityDataType attribute here, unlike the enums above, so this type is not tied to an
    /// entity data type Id. The values are implicit: Press is 0 and Release is 1 by declaration
    /// order.
    /// </summary>
    public enum HidAction
    {
        /// <summary>
        /// Being 0, Press is also default(HidAction), so an unset field reads as a press rather
        /// than a release.
        /// </summary>
        Press,
        /// <summary>
        /// Inserting a member before this one shifts its value. Add new members at the end, or give
        /// explicit values first.
        /// </summary>
        Release
    }

    /// <summary>
    /// The remote's keys. Each value is sent as the key code, so the values are the Companion
    /// protocol's HID codes.
    /// </summary>
    public enum HidCommand
    {
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        Menu = 5,
        Select = 6,
        TV = 7,
        Sleep = 12,
        Wake = 13,
        PlayPause = 14,
        ChannelUp = 15,
        ChannelDown = 16,
        Guide = 17,
        PageUp = 18,
        PageDown = 19
    }
}
