/*
 * Registers the single RAW/JPG pair display command with the DAM mediator and forwards a chosen
 * display option to the injected IRawJpgPairManager. The constructor rejects a null manager and
 * performs the registration itself.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    internal class RawJpgPairMediatorCommandManager
    {
        #region Fields

        private readonly IRawJpgPairManager _rawJpgPairManager;

        #endregion //Fields


        #region Constructors

        public RawJpgPairMediatorCommandManager(IRawJpgPairManager rawJpgPairManager)
        {
            _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull(nameof(rawJpgPairManager));

            IDAMCommandMediatorContainer damCommandMediatorContainer =
                CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            damCommandMediatorContainer.RawJpgPairCommands.SetRawJpgPairDisplayOption.ActionExecute = SetRawJpgPairDisplayOptionExecute;
            damCommandMediatorContainer.RawJpgPairCommands.SetRawJpgPairDisplayOption.FunctionCanExecute = RawJpgPairCanExecute;
        }

        #endregion //Constructors



        #region Private methods

        private bool RawJpgPairCanExecute()
        {
            // The display option can be changed at any time except while crop mode is active.
            return NavigationManager.Instance.IsNotCropMode();
        }



        #region Execute

        private void SetRawJpgPairDisplayOptionExecute(RawJpgPairDisplayOptions? option)
        {
            // A null option is ignored, so the manager keeps its current display option.
            if (option.HasValue)
            {
                _rawJpgPairManager.RawJpgPairDisplayOption = option.Value;
            }
        }

        #endregion //Execute

        #endregion //Private methods
    }
}
