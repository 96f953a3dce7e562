/*
 * Tutorial mode service: reports whether it is active, raises ScenarioChanged with a scenario,
 * receives the loaded image and document, and copies tutorial images, returning scenario infos.
 */
namespace Sydalin.DAM.Core.Interfaces.Tutorial
{
    using System;
    using System.Collections.Generic;

    using Common.Core.Interfaces;

    using Sydalin.DAM.Core.Models;

    public interface ITutorialService
    {
        bool IsTutorialMode { get; }

        event Action<IScenarioViewModel> ScenarioChanged;

        void SetLoadedImage(IDAMImageModel imageModel, IImageDocument document);

        IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory();
    }
}
