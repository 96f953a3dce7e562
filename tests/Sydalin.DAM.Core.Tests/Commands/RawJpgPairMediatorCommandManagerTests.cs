/*
 * Tests RawJpgPairMediatorCommandManager, whose constructor binds SetRawJpgPairDisplayOption in
 * the process-wide command container to a RawJpgPairManager. The tests check that executing the
 * command stores the option in settings and publishes RawJpgPairDisplayOptionChanged once per real
 * change. They also check that the command can execute everywhere but the Crop module.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Mediators.CommandManagers;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Tests.Catalog;
using Xunit;

namespace Sydalin.DAM.Tests.Commands
{
    [Collection(SharedDamState.Name)]
    public class RawJpgPairMediatorCommandManagerTests
    {
        [Fact]
        public void BoundDisplayOptionCommandStoresTheOptionAndAnnouncesIt()
        {
            var settings = SharedDamState.Settings();
            var commands = SharedDamState.Commands();
            var events = new EventMediatorContainer();
            var manager = new RawJpgPairManager(events);
            var pushed = new List<RawJpgPairDisplayOptions>();
            events.GetEvents<RawJpgPairEventsGroup>().RawJpgPairDisplayOptionChanged.Subscribe(pushed.Add);
            // The target differs from the current option, so the first Execute is a real change
            // that should produce the single event.
            var target = manager.RawJpgPairDisplayOption == RawJpgPairDisplayOptions.JpgOnly
                ? RawJpgPairDisplayOptions.RawOnly
                : RawJpgPairDisplayOptions.JpgOnly;

            // The instance is discarded; constructing it is what binds the command tested below.
            new RawJpgPairMediatorCommandManager(manager);
            var command = commands.RawJpgPairCommands.SetRawJpgPairDisplayOption;
            command.Execute(target);
            command.Execute(target);
            // Repeating the same option and passing null add no further event, which the
            // single-item assertion confirms.
            command.Execute(null);

            Assert.Equal(target, settings.SelectedRawJpgPairDisplayOption);
            Assert.Equal(target, Assert.Single(pushed));
        }

        [Fact]
        public void BoundDisplayOptionCommandIsDisabledOnlyInCrop()
        {
            SharedDamState.Settings();
            var commands = SharedDamState.Commands();
            new RawJpgPairMediatorCommandManager(new RawJpgPairManager(new EventMediatorContainer()));
            var command = commands.RawJpgPairCommands.SetRawJpgPairDisplayOption;
            // NavigationManager.Instance is process-wide, so the current module is saved and
            // restored in finally.
            var module = NavigationManager.Instance.GetCurrentModule();
            try
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
                Assert.False(command.FunctionCanExecute());
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Catalog);
                Assert.True(command.FunctionCanExecute());
            }
            finally
            {
                NavigationManager.Instance.NavigateToModule(module);
            }
        }
    }
}
