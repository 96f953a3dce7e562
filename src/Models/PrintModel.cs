/*
 * Prints the image in focus. If the current document matches the selected gallery model and the
 * app is not in Develop, the already rendered image is printed at once. Otherwise the first
 * multiselected model is rendered on a worker thread behind a blocking progress overlay and
 * printed on the dispatcher thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models.Export;
using Prism.Events;
using Unity;

namespace Sydalin.DAM.Core.Models
{
    public class PrintModel
    {
        private readonly IImageLoader _imageReader;
        private readonly DAMContainer _container;
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;
        private readonly IEventAggregator _eventAggregator;

        public PrintModel(IImageLoader imageReader,  DAMContainer container, IDAMPanelsVisibilityManager panelsVisibilityManager)
        {
            _imageReader = imageReader.OrThrowIfNull(nameof(imageReader));
            _container = container.OrThrowIfNull(nameof(container));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }
        
        /// <summary>
        /// async void, so exceptions here are not observed by any caller. With no matching document
        /// and no multiselection, nothing happens.
        /// </summary>
        internal async void PrintExecute()
        {
            var pathsProvider = IOContainer.Instance.Resolve<Sydalin.DAM.Infrastructure.Interfaces.IDAMPathsProvider>();
            var multiselectedModels = _container.GalleryManager.GetMultiselectedImageModels();

            var document = GetCurrentDocument();
            if (CanExportDocument(document))
            {
                var imageSource = _container.RenderManager.GetImageCurrent().Image;
                PrintHelper.Print(imageSource);
            }
            else if (multiselectedModels.Any())
            {
                RaiseShowProgress(Common.Localizer.Helpers.TranslatorExtension.Translate("Exporting image..."));

                // Only the first multiselected model is printed, even when several are selected.
                var first = multiselectedModels.First();
                var infoProvider = new DAMExportInformationProvider(first, _imageReader, pathsProvider);

                BitmapSource result = default;
                // Rendering runs on a thread-pool thread. ConfigureAwait(false) means the rest of
                // the method continues off the UI thread as well.
                await Task.Run(() =>
                {
                    result = infoProvider.GetImageToPrint();
                }).ConfigureAwait(false);

                RaiseHideProgress();
                // Printing is marshalled back through the dispatcher. When Application.Current is
                // null, the rendered image is not printed.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    PrintHelper.Print(result);
                });
            }
        }

        public void RaiseShowProgress(string message)
        {
            var progressInfo = new BlockingProgressInfo(message);
            _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
            Application.Current?.Dispatcher.Invoke(() => { });
        }
        public void RaiseHideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        private Common.Core.Interfaces.IImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }

        private bool CanExportDocument(Common.Core.Interfaces.IImageDocument document)
        {
            var originalModuleIsNotDevelop = !Common.Infrastructure.Logics.NavigationManager.Instance
                .IsCurrentModule(NavigationToViewEnum.Develop);
            // All three conditions must hold: a current document exists, the Develop module is not
            // active, and the document belongs to the selected model.
            return document != null
                   && originalModuleIsNotDevelop
                   && CompareDocumentAndModelPaths(document, _container.Storage.SelectedModel);
        }

        private bool CompareDocumentAndModelPaths(Common.Core.Interfaces.IImageDocument document, IDAMImageModel imageModel)
        {
            if (imageModel == null)
                return false;
            // Uses string.Equals, so the paths must match exactly, including case. No selected
            // model means no match.
            return imageModel.GetImagePath().Equals(document.ImagePath);
        }
    }
}
