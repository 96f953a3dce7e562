/*
 * Gathers the command managers for files, history, RAW/JPG pairs, gallery, content, nodes,
 * attributes, presets, plugins and the education center, so callers reach each group through one
 * property.
 */
using Sydalin.DAM.Core.Logics.Models;
using Sydalin.DAM.Core.Mediators.CommandManagers;
using ContentCommandManager = Common.Infrastructure.Mediators.Abstract.ContentCommandManager;
using GalleryCommandManager = Common.Infrastructure.Mediators.Abstract.GalleryCommandManager;
using PresetsCommandManager = Common.Infrastructure.Mediators.Abstract.PresetsCommandManager;

namespace Sydalin.DAM.Core.Mediators
{
    public interface IDAMCommandMediatorContainer
    {
        DAMFilesCommandManager DamFilesCommands { get; }
        DAMHistoryCommandManager DamHistoryCommands { get; }
        RawJpgPairCommandManager RawJpgPairCommands { get; }
        GalleryCommandManager GalleryCommands { get; }
        ContentCommandManager ContentCommands { get; }
        NodeCommandManager NodeCommands { get; }
        AttributesCommandManager AttributesCommands { get; }
        PresetsCommandManager PresetsCommands { get; }
        PluginsCommandManager PluginsCommands { get; }
        EducationCenterCommandManager EducationCenterCommands { get; }
    }
}
