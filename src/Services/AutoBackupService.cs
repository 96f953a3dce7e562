/*
 * Raises AutoBackupTimerTick some time after images change. Each image-change event from the
 * mediator restarts a dispatcher timer whose interval comes from the configured backup frequency.
 * The timer stops itself on its first tick, so one burst of changes leads to one notification. A
 * zero interval keeps the timer stopped. Dispose releases the image-change subscription.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Helpers;
using Unity;

namespace Sydalin.DAM.Core.Services
{
    internal class AutoBackupService : IDisposable
    {
        public Action AutoBackupTimerTick;
        private readonly System.Windows.Threading.DispatcherTimer _autoBackupTimer;

        private IEventSubscription _imagesChangedSubscribtion;

        public const int MaxBackupsCount = 5;

        public AutoBackupService()
        {
            _autoBackupTimer = DispatcherTimerHelper.NewTimer(GetBackupInterval(), OnAutoBackupTimerTick);

            var eventMediatorContainer = IOContainer.Instance.Resolve<IEventMediatorContainer>();
            var images = eventMediatorContainer.GetEvents<ImageModelEventsGroup>();

            _imagesChangedSubscribtion = images.ImagesChanged.Subscribe((_) => OnImagesChanged());
        }

        private bool disposedValue;

        public void StartAutoBackupTimer()
        {
            var backupInterval = GetBackupInterval();
            // The interval is re-read on every start, so a changed backup frequency takes effect
            // at the next image change. It is only assigned when it differs.
            if (_autoBackupTimer.Interval != backupInterval)
                _autoBackupTimer.Interval = backupInterval;

            // A zero interval means automatic backup is off, so the timer is stopped rather than
            // started.
            if (backupInterval.Ticks == 0)
            {
                _autoBackupTimer.Stop();
                return;
            }

            _autoBackupTimer.Start();
        }
        private void OnAutoBackupTimerTick()
        {
            // Stopping first makes the timer one-shot, so it runs again only after the next image
            // change.
            _autoBackupTimer.Stop();
            AutoBackupTimerTick?.Invoke();
        }

        private void OnImagesChanged()
        {
            StartAutoBackupTimer();
        }



        private TimeSpan GetBackupInterval()
        {
            return BackupFrequencyEnumHelper.GetBackupInterval(SettingsProvider.DAMSettings.BackupFrequency);
        }

        #region IDisposable Support
        /// <summary>
        /// The finalizer also releases the subscription when Dispose was never called.
        /// </summary>
        ~AutoBackupService() => Dispose();
        
        public void Dispose()
        {
            if (!disposedValue)
            {
                _imagesChangedSubscribtion?.Dispose();

                disposedValue = true;
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
