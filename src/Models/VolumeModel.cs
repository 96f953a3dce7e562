using DBCoreWinWrapper;
using Newtonsoft.Json;
using Sydalin.DAM.Core.DataModels;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// A stored volume and the root it is mounted at now. The default volume has no volume info
    /// and an empty root name, so its paths are stored whole.
    /// </summary>
    public class VolumeModel
    {
        public DBVolumeWrapper DBVolume { get; }

        public long VolumeId => DBVolume.Id;

        /// <summary>
        /// The root the volume is mounted at ("C:\", "/", "/media/usb"), empty when it is not
        /// mounted or for the default volume.
        /// </summary>
        public string RootName { get; set; }

        public VolumeInfoModel VolumeInfoModel { get; }

        public bool IsAccessible { get; private set; } = true;

        /// <summary>
        /// Reads the volume identity from the stored JSON info; the default volume has none.
        /// </summary>
        public VolumeModel(DBVolumeWrapper dbVolume, bool isDefault)
        {
            DBVolume = dbVolume;
            if (!isDefault && !string.IsNullOrEmpty(dbVolume.Info))
            {
                VolumeInfoModel = JsonConvert.DeserializeObject<VolumeInfoModel>(dbVolume.Info);
            }
        }

        public VolumeModel(DBVolumeWrapper dbVolume, VolumeInfoModel volumeInfoModel, string rootName)
        {
            DBVolume = dbVolume;
            VolumeInfoModel = volumeInfoModel;
            RootName = rootName;
        }

        public void SetIsAccessible(bool isAccessible)
        {
            IsAccessible = isAccessible;
        }

        /// <summary>
        /// The path relative to the volume root, e.g. "/media/usb/pics" on root "/media/usb" gives
        /// "pics". A path not under the root, or any path of the default volume, is kept whole.
        /// </summary>
        public OSPath GetPathWithoutVolume(string path)
        {
            var relativePath = path ?? string.Empty;
            if (IsUnderRoot(relativePath))
            {
                relativePath = relativePath.Substring(RootName.Length).TrimStart('\\', '/');
            }

            return new OSPath(relativePath);
        }

        /// <summary>
        /// "/media/usb2" is not under the root "/media/usb", while "/media/usb/pics" is.
        /// </summary>
        private bool IsUnderRoot(string path)
        {
            if (string.IsNullOrEmpty(RootName) || !path.StartsWith(RootName, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return path.Length == RootName.Length || RootName.EndsWith("\\") || RootName.EndsWith("/")
                   || path[RootName.Length] == '\\' || path[RootName.Length] == '/';
        }
    }
}
