/*
 * Fills in missing video attributes by reading them, through the video helper, from the file at
 * each model's image path.
 */
using System.Collections.Generic;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Unity;

namespace Sydalin.DAM.Core.Managers
{
    public class VideoAttributesManager : IVideoAttributesManager
    {
        private readonly IVideoFilesHelper _videoHelper;

        [InjectionConstructor]
        public VideoAttributesManager(IVideoFilesHelper videoHelper)
        {
            _videoHelper = videoHelper;
        }

        /// <summary>
        /// A zero duration counts as missing and is read again. Size is read again only when width
        /// and height are both zero, so a video with width 0 and height 720 keeps its values. Size
        /// is written to the DBImage record, and duration to the model property.
        /// </summary>
        public void UpdateVideosMetadata(IEnumerable<IDAMImageModel> videos)
        {
            foreach (IDAMImageModel video in videos)
            {
                string path = video.GetImagePath();
                if (video.VideoDuration == System.TimeSpan.Zero)
                {
                    UpdateVideoDuration(video, path);
                }

                if (video.Width == 0 && video.Height == 0)
                {
                    UpdateVideoSize(video, path);
                }
            }
        }

        private void UpdateVideoSize(IDAMImageModel video, string videoPath)
        {
            var size = _videoHelper.GetVideoSize(videoPath);
            video.DBImage.Width = size.Width;
            video.DBImage.Height = size.Height;
        }

        private void UpdateVideoDuration(IDAMImageModel video, string videoPath)
        {
            var duration = _videoHelper.GetVideoDuration(videoPath);
            video.VideoDuration = duration;
        }
    }
}
