/*
 * Tests AccountManager against one Host object and a real Prism EventAggregator. The host stands
 * in for navigation, dialogs, the message box and the web helper: it counts SetFirstActivatedView
 * calls, records shown messages and reports the network as its Online property says. Each test
 * captures events or the current module, calls the manager, and checks that nothing moved, or, for
 * trial and offline closing, exactly what did. Shared state a test changes (a CommonSettings flag,
 * the close command's action) is put back in a finally block, since other tests in the collection
 * read the same singletons.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Models;
using Common.Settings;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Prism.Events;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Tests.Catalog;
using Xunit;

namespace Sydalin.DAM.Tests.Account
{
    /// <summary>
    /// The licence check of the stand-ins never logs in, never logs out and never activates.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public class AccountManagerTests
    {
        /// <summary>
        /// Passed as three of the manager's constructor arguments, so every count and message the
        /// tests read comes from this one object.
        /// </summary>
        private readonly Host _host = new Host();
        private readonly EventAggregator _events = new EventAggregator();
        private readonly AccountManager _manager;

        public AccountManagerTests()
        {
            // xUnit builds a new instance of the class for each test, so this runs before each
            // test's manager is built.
            SharedDamState.Commands();
            _manager = new AccountManager(_host, _host, _events, _host, new EvderiaAPIHelper());
        }

        [Fact]
        public void RefusedLoginReturnsFalseAndChangesNothing()
        {
            var names = new List<string>();
            // Collects every user name published; an empty list afterwards shows the refused login
            // announced none.
            _events.GetEvent<UserNameChanged>().Subscribe(names.Add);
            // Taken before the call so the final assertion shows the login did not navigate
            // anywhere.
            var module = NavigationManager.Instance.GetCurrentModule();

            Assert.False(_manager.Login("{\"user\":\"someone\"}"));

            Assert.Empty(names);
            Assert.Equal(0, _host.FirstActivatedViewCalls);
            Assert.Equal(module, NavigationManager.Instance.GetCurrentModule());
        }

        [Fact]
        public async Task RefusedSignOutNeitherAnnouncesLogoutNorShowsLogin()
        {
            var logouts = 0;
            _events.GetEvent<EvderiaAccountLogout>().Subscribe(() => logouts++);
            var module = NavigationManager.Instance.GetCurrentModule();

            await _manager.SignOut();

            Assert.Equal(0, logouts);
            Assert.Equal(module, NavigationManager.Instance.GetCurrentModule());
        }

        [Fact]
        public void ContinueTrialShowsTheFirstViewAndRemembersTheTrialWasShown()
        {
            // CommonSettings.Instance lives for the whole process, so the old value is saved here
            // and restored in finally.
            var shown = CommonSettings.Instance.OnContinueTrialShowed;
            try
            {
                // Starting from false makes the later true prove that ContinueTrial set it.
                CommonSettings.Instance.OnContinueTrialShowed = false;
                _manager.ContinueTrial();
                // A second call still shows the first view (count 2): the flag set by the first
                // call does not suppress it.
                _manager.ContinueTrial();

                Assert.Equal(2, _host.FirstActivatedViewCalls);
                Assert.True(CommonSettings.Instance.OnContinueTrialShowed);
            }
            finally
            {
                CommonSettings.Instance.OnContinueTrialShowed = shown;
            }
        }

        [Fact]
        public async Task UnactivatedAppClosesOnlyWhenOffline()
        {
            // The real close command from the shared mediator container; its action is saved in
            // bound and put back in finally.
            var close = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close;
            var bound = close.ActionExecute;
            var closes = 0;
            // Replaced by a counter so the test counts closes instead of closing anything.
            close.ActionExecute = () => closes++;
            try
            {
                // Online first: nothing closes, no message is shown and sign-out stays allowed;
                // the later exact message list also proves this call added none.
                _host.Online = true;
                await _manager.CloseAppIfOfflineAsync("online");
                Assert.True(_manager.GetCanSignOut());
                Assert.Equal(0, closes);
                Assert.Empty(_host.Messages);

                // Offline: one close, the given text shown as it was passed, and GetCanSignOut
                // turns false.
                _host.Online = false;
                await _manager.CloseAppIfOfflineAsync("offline");
                Assert.False(_manager.GetCanSignOut());
                Assert.Equal(1, closes);
                Assert.Equal(new[] { "offline" }, _host.Messages);
            }
            finally
            {
                close.ActionExecute = bound;
            }
        }

        private sealed class Host : INavigationModel, IDialogCreator, IMessageBox, ISpecialWebHelper
        {
            public int FirstActivatedViewCalls { get; private set; }

            public bool Online { get; set; } = true;

            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// Returns the host itself, so messages shown through the dialog creator's message box
            /// land in Messages too.
            /// </summary>
            public IMessageBox MessageBox => this;

            /// <summary>
            /// Completes at once without using the JSON.
            /// </summary>
            public Task UpdateActivation(string userDataJson) => Task.CompletedTask;

            public void SetFirstActivatedView() => FirstActivatedViewCalls++;

            public void Show(string message) => Messages.Add(message);

            public bool IsNetworkAvailable() => Online;

            public void ConnectionLostDialog()
            {
            }

            /// <summary>
            /// Always refuses, without showing a dialog.
            /// </summary>
            public bool ShowConnectToDeviceDialog(IDeviceModel deviceModel, IDispatcher dispatcher, IDialogCreator dialogCreator, bool inShare) => false;
        }
    }
}
