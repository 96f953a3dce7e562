/*
 * Tutorial hint with name, help text, visibility and a settable executed flag, tied to one
 * IElementStep; CalculatePosition sets its left and top from a document.
 */
namespace Sydalin.DAM.Core.Interfaces.Tutorial
{
    using Common.Core.Interfaces;

    public interface IHintViewModel
    {
        string Name { get; }

        string HelpInfo { get; }

        bool IsExecuted { get; set;  }

        bool IsVisible { get; }

        double PositionLeft { get; }

        double PositionTop { get; }

        IElementStep ElementStep { get; }

        void CalculatePosition(IImageDocument document);
    }
}
