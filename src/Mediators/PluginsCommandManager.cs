/*
 * Holds two lazily created plugin commands: a parameterless one to select a plugin and one taking
 * a string to use it. Each is created on first read and reused afterwards.
 */
using Common.Infrastructure.Mediators.Base;

namespace Sydalin.DAM.Core.Mediators
{
    public class PluginsCommandManager
    {
        #region Private members

        private ParametricCommandMediator<string> _usePsPluginCommand;

        private CommandMediator _selectPsPluginCommand;

        #endregion

        public CommandMediator SelectPsPluginCommand =>
            _selectPsPluginCommand ?? (_selectPsPluginCommand = new CommandMediator());

        public ParametricCommandMediator<string> UsePsPluginCommand =>
            _usePsPluginCommand ?? (_usePsPluginCommand = new ParametricCommandMediator<string>());
    }
}
