/*
 * Handles the web survey's close, skip and success callbacks. Skip and success store a flag in the
 * settings, and the Success and Close events are raised through the dispatcher.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Web.Interfaces;
using Sydalin.DAM.Core.Settings;

namespace Sydalin.DAM.Core.Managers
{
    public class SurveyWebClient : ISurveyWebClient
    {
        public event Action Close;
        public event Action Success;

        private readonly IDispatcher _dispatcher;
        private readonly IDAMSettings _damSettings;

        public SurveyWebClient(IDispatcher dispatcher, IDAMSettings damSettings)
        {
            _dispatcher = dispatcher;
            _damSettings = damSettings;
        }

        public void HandleClose(string param)
        {
            CloseWeb();
        }

        public void HandleSkip(string param)
        {
            _damSettings.IsSurveySkipped = true;
            CloseWeb();
        }

        /// <summary>
        /// Success is raised before Close, so listeners see the result before the survey closes.
        /// </summary>
        public void HandleSuccessfulFeedback(string param)
        {
            _damSettings.IsSurveyCompleted = true;
            _dispatcher.Invoke(() => Success?.Invoke());
            CloseWeb();
        }

        private void CloseWeb()
        {
            _dispatcher.Invoke(() => Close?.Invoke());
        }
    }
}
