// Stand-in for Common.Native.Helpers.Enums (outside native helpers): working replacement, enums as src/ uses them.
namespace Common.Native.Helpers.Enums
{
    public enum VolumeChangedEnum
    {
        Added,
        Removed
    }
}
