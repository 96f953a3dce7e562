// Stand-in for Common.ImageProcessing.Primitives (outside image processing): working replacement, the image primitives src/ passes around.
using System.Collections.Generic;

namespace Common.ImageProcessing.Primitives
{
    public struct IntSize
    {
        public IntSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public interface ICommonImageInfo
    {
        IntSize Size { get; }
    }

    /// <summary>
    /// An image state the editor created: the rendered image, its state file and the names of
    /// the resource files it uses.
    /// </summary>
    public class CreatedImageState
    {
        public ICommonImageInfo Image { get; set; }

        public string FilePath { get; set; }

        public List<string> Resources { get; set; } = new List<string>();
    }

    /// <summary>
    /// Where the editor finds the files of one image state.
    /// </summary>
    public class StateSettings
    {
        public StateSettings(string cacheFolderPath, string stateGuid)
        {
        }
    }
}
