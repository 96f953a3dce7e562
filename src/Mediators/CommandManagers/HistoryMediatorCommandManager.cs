/*
 * Provides undo, redo and jump-to-step through two separate paths. The common history commands act
 * on the current image document's HistoryService, passing _container.DeserializeSpecific and the
 * document's cancellation token. The DAM history commands instead call the container's
 * OperationManager and are gated by the current module. Init wires both sets once, from the
 * constructor.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.Web.Helpers;
using Sydalin.Core.Documents;
using Sydalin.DAM.Core.Containers;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    internal class HistoryMediatorCommandManager
    {
        private readonly DAMContainer _container;

        public HistoryMediatorCommandManager(DAMContainer container)
        {
            _container = container.OrThrowIfNull(nameof(container));
            Init();
        }

        private void Init()
        {
            var commonHistoryCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().HistoryCommands;

            #region History Commands

            commonHistoryCommands.Redo.ActionExecute = RedoInHistory;
            commonHistoryCommands.Undo.ActionExecute = UndoInHistory;
            commonHistoryCommands.HistoryStep.ActionExecute = HistoryStepChange;

            #endregion History Commands

            var damHistoryCommands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().DamHistoryCommands;
           
            #region Dam History Commands

            // += combines these handlers with any delegate already on the DAM commands. The common
            // commands above are assigned with =, which replaces theirs.
            damHistoryCommands.Redo.ActionExecute += Redo;
            damHistoryCommands.Redo.FunctionCanExecute += CanRedo;
            damHistoryCommands.Undo.ActionExecute += Undo;
            damHistoryCommands.Undo.FunctionCanExecute += CanUndo;
            damHistoryCommands.UndoWithClear.ActionExecute += UndoWithClear;
            // UndoWithClear shares CanUndo with Undo; the two differ only in the flag passed to
            // OperationManager.Undo.
            damHistoryCommands.UndoWithClear.FunctionCanExecute += CanUndo;

            #endregion
        }

        private ISydalinImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }

        /// <summary>
        /// Undo and redo through OperationManager are allowed only in Catalog, CatalogSingle and
        /// Edit.
        /// </summary>
        private bool CheckCurrentModeForAllowUndoRedo()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            return currentModule == NavigationToViewEnum.Catalog ||
                currentModule == NavigationToViewEnum.CatalogSingle ||
                currentModule == NavigationToViewEnum.Edit;
        }

        /// <summary>
        /// Because this is async void, the command returns at the first await and its caller cannot
        /// await completion.
        /// </summary>
        public async void RedoInHistory()
        {
            var document = GetCurrentDocument();

            // With no current document the command does nothing.
            if (document != null)
            {
                await document?.HistoryService.RedoAsync(document, _container.DeserializeSpecific, document.CancellationToken);
            }
        }

        public async void UndoInHistory()
        {
            var document = GetCurrentDocument();

            if (document != null)
            {
                await document?.HistoryService.UndoAsync(document, _container.DeserializeSpecific, document.CancellationToken);
            }
        }

        public async void HistoryStepChange(string historyStepId)
        {
            var document = GetCurrentDocument();

            if (document != null)
            {
                // Switches to the Catalog module before moving the document to the requested step.
                // Analytics are sent only after the step is reached, and that task is not awaited.
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Catalog);
                await document.HistoryService.ToStepAsync(document, _container.DeserializeSpecific, historyStepId, document.CancellationToken);
                Analytics.SendAsync(AnalyticsEventsEnum.HistoryOpenning, null, "").DontAwait();
            }
        }

        private bool CanUndo()
        {
            return CheckCurrentModeForAllowUndoRedo() && _container.OperationManager.CanUndo();
        }

        private bool CanRedo()
        {
            return CheckCurrentModeForAllowUndoRedo() && _container.OperationManager.CanRedo();
        }

        private void Undo()
        {
            _container.OperationManager.Undo(false);
        }

        private void UndoWithClear()
        {
            _container.OperationManager.Undo(true);
        }

        private void Redo()
        {
            _container.OperationManager.Redo();
        }
    }
}
