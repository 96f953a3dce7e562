/*
 * Settable pair of a tutorial scenario Id and its image file.
 */
namespace Sydalin.DAM.Core.Interfaces.Tutorial
{
    public interface IScenarioInfo
    {
        int Id { get; set; }

        string ImageFile { get; set; }
    }
}
