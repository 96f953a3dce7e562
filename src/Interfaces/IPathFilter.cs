/*
 * One ignore-path entry; Compare tests a source path against IgnorePath.
 */
namespace Sydalin.DAM.Core.Interfaces
{
    public interface IPathFilter
    {
        string IgnorePath { get; }

        bool Compare(string sourcePath);
    }
}
