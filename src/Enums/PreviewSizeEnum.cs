/*
 * Names the preview sizes that key the preview settings, and XmlEnum makes XML serialization write
 * each member's name instead of its number.
 */
using System;
using System.Xml.Serialization;

namespace Sydalin.DAM.Core.Enums
{
    [Flags]
    public enum PreviewSizeEnum
    {
        [XmlEnum(Name = "Tiny")]
        Tiny = 120,
        [XmlEnum(Name = "Small")]
        Small = 300,
        [XmlEnum(Name = "Medium")]
        Medium = 600,
        [XmlEnum(Name = "Large")]
        Large = 900,
        [XmlEnum(Name = "Stripe")]
        Stripe = 150,
    }
}
