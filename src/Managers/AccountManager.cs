/*
 * Runs the sign-in flow around the LicenseChecker singleton. A login arrives either as JSON
 * through Login, or as a token caught by an HTTP command dispatcher; LoginByToken turns the token
 * into user JSON through the API helper and then follows the same Login path. A successful login
 * stops the dispatcher, opens the password restore view or the activated view, and publishes the
 * user name. Sign-out, continuing the trial and finishing a password change unlock navigation or
 * redirect it. WaitForExternalLogin awaits the dispatcher built in the constructor, and
 * CancelExternalLoginWaiting stops it.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Sharing.Resources;
using Common.Web;
using Sydalin.Core.Interfaces;
using Prism.Events;
using Common.Web.Commands;
using Common.Web.Dispatchers;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Settings;
using Common.Sharing.Commands;

namespace Sydalin.DAM.Core.Managers
{
	public class AccountManager : IAccountManager
	{
		private readonly HttpCommandDispatcher _cmdDispatcher;
		private readonly ISpecialWebHelper _specialWebHelper;
		private readonly INavigationModel _navigationModel;
		private readonly IDialogCreator _dialogCreator;
		private readonly IEventAggregator _eventAggregator;
		private readonly FilesCommandManager _fileCommands;
		private readonly EvderiaAPIHelper _evderiaAPIHelper;

		public AccountManager(INavigationModel navigationModel, IDialogCreator dialogCreator, IEventAggregator eventAggregator, ISpecialWebHelper specialWebHelper, EvderiaAPIHelper evderiaAPIHelper)
		{
			_specialWebHelper = specialWebHelper;
			// Only these three dependencies go through OrThrowIfNull; specialWebHelper and
			// evderiaAPIHelper are stored as given.
			_navigationModel = navigationModel.OrThrowIfNull("navigationModel");
			_dialogCreator = dialogCreator.OrThrowIfNull("dialogCreator");
			_eventAggregator = eventAggregator.OrThrowIfNull("eventAggregator");
			_evderiaAPIHelper = evderiaAPIHelper;
			_fileCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
			_cmdDispatcher = new HttpCommandDispatcher();
			// The one command added here sends every incoming token to LoginByToken, so a token
			// login ends up in Login like a JSON login.
			_cmdDispatcher.AddCommand(new HttpLoginCommand(LoginByToken));
		}

		public bool Login(string jsonData)
		{
			bool success = LicenseChecker.Instance.TryLogin(jsonData);
			if (success)
			{
				// Listening for an external token ends after any successful login, whether the
				// data came from JSON or from a token.
				_cmdDispatcher.StopListening();

				// A pending password reset wins over the activation check, so the activated view
				// is only reached later through FinishPasswordChange.
				if (LicenseChecker.Instance.PasswordResetNeeded)
				{
					NavigateToPasswordNotificationView();
				}
				else
				{
					NavigateToActivatedView();
				}

				string userName = LicenseChecker.Instance.GetUserName();

				_eventAggregator.GetEvent<UserNameChanged>().Publish(userName);
			}

			return success;
		}

		public async Task SignOut()
		{
			// The logout event and the return to the login module happen only when TryLogOutAsync
			// reports success; the navigation task is not awaited.
			if (await LicenseChecker.Instance.TryLogOutAsync().FreeContext())
			{
				_eventAggregator.GetEvent<EvderiaAccountLogout>().Publish();
				NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Login).DontAwait();
			}
		}

		public bool GetCanSignOut()
		{
			return _specialWebHelper.IsNetworkAvailable();
		}

		public void ContinueTrial()
		{
			LicenseChecker.Instance.UnlockNavigation();
			_navigationModel.SetFirstActivatedView();
			// The first-trial call runs once, because the setting is set to true right after it;
			// later calls only unlock navigation and show the first activated view.
			if (!CommonSettings.Instance.OnContinueTrialShowed)
			{
				LicenseChecker.Instance.OnFirstTrial();

				CommonSettings.Instance.OnContinueTrialShowed = true;
			}
		}

		public void FinishPasswordChange()
		{
			LicenseChecker.Instance.UnlockNavigation();
			NavigateToActivatedView();
		}

		public async Task UpdateActivation(string userDataJson)
		{
			await _navigationModel.UpdateActivation(userDataJson).FreeContext();
		}

		public async Task CloseAppIfOfflineAsync(string message)
		{
			// The app closes only when both hold: it is not activated and no network is available.
			// The message box waits until after the 300 ms delay.
			if (!LicenseChecker.Instance.IsActivated && !_specialWebHelper.IsNetworkAvailable())
			{
				await Task.Delay(300).FreeContext();
				_dialogCreator.MessageBox.Show(message);
				
				_fileCommands.Close.Execute();
			}
		}

		public async Task<bool> WaitForExternalLogin()
		{
			bool result = await _cmdDispatcher.WaitForCommand();

			return result;
		}

		public void CancelExternalLoginWaiting()
		{
			_cmdDispatcher.StopListening();
		}

		private bool LoginByToken(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return false;
			}

			// The API call runs on the thread pool and this thread blocks for the result; a null
			// or empty reply returns false without calling Login.
			string jsonData = Task.Run(() => _evderiaAPIHelper.GetUserJson(token)).GetResultSafe();
			var result = !string.IsNullOrEmpty(jsonData) && Login(jsonData);
			return result;
		}

		private void NavigateToActivatedView()
		{
			// An account that is not activated goes to email activation instead of the first
			// activated view.
			if (!LicenseChecker.Instance.IsActivated)
			{
				NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.EmailActivation);
				return;
			}

			_navigationModel.SetFirstActivatedView();
		}

		private static void NavigateToPasswordNotificationView()
		{
			NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.PasswordRestore);
		}
	}
}
