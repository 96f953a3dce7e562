/*
 * Tutorial step bound to a document element: hooked, unhooked, navigable, and it raises
 * StepExecuted.
 */
namespace Sydalin.DAM.Core.Interfaces.Tutorial
{
    using System;

    using Common.Core.Interfaces;

    public interface IElementStep
    {
        event Action StepExecuted;

        void HookElement(IImageDocument document);

        void UnHookElement();

        void NavigateTo();
    }
}
