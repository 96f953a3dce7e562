/*
 * Tutorial scenario with Id, name, image file name and an observable collection of hints; it hooks
 * its interface elements to a document and unhooks them again.
 */
namespace Sydalin.DAM.Core.Interfaces.Tutorial
{
    using System.Collections.ObjectModel;

    using Common.Core.Interfaces;

    public interface IScenarioViewModel
    {
        ObservableCollection<IHintViewModel> Hints { get; set; }
        int Id { get; set; }

        string ImageFileName { get; set; }

        string Name { get; set; }

        void HookInterfaceElements(IImageDocument document);

        void UnHookInterfaceElements();
    }
}
