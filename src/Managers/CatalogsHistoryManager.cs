using System;
using System.Collections.Generic;
using Common.Infrastructure.Extensions;
using Prism.Events;
using Sydalin.DAM.Core.Settings;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Keeps the list of recently opened catalogs, newest first, in the DAM settings and announces
    /// each change with DAMEvents.CatalogsHistoryCollectionChanged.
    /// </summary>
    public class CatalogsHistoryManager
    {
        private const int MaxCatalogsCount = 10;
        private readonly IEventAggregator _eventAggregator;

        public CatalogsHistoryManager(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
        }

        public void AddCatalogToHistory(string catalogFilePath)
        {
            // A new list is stored, because the settings save only when the list instance changes.
            var history = new List<string>(SettingsProvider.DAMSettings.CatalogsHistory ?? new List<string>());
            history.RemoveAll(path => string.Equals(path, catalogFilePath, StringComparison.OrdinalIgnoreCase));
            history.Insert(0, catalogFilePath);
            if (history.Count > MaxCatalogsCount)
            {
                history.RemoveRange(MaxCatalogsCount, history.Count - MaxCatalogsCount);
            }

            SetHistory(history);
        }

        public void ClearCatalogsHistory()
        {
            SetHistory(new List<string>());
        }

        private void SetHistory(List<string> history)
        {
            SettingsProvider.DAMSettings.CatalogsHistory = history;
            _eventAggregator.GetEvent<DAMEvents.CatalogsHistoryCollectionChanged>().Publish(new List<string>(history));
        }
    }
}
