// Stand-in for Common.Core.DataModels (outside editor framework): plain stand-in, image info and load state the library sets and reads back.
using System.Drawing;
using System.IO;

namespace Common.Core.DataModels
{
    public class ImageInfo
    {
        /// <summary>Size of the decoded image.</summary>
        public Size ImageSize { get; set; }

        /// <summary>Working size (after a crop).</summary>
        public Size CurrentImageSize { get; set; }

        public FileInfo FileInfo { get; set; }
    }

    public class ImageLoadState
    {
        public bool IsValidInitialState { get; set; }
    }
}
