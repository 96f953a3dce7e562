/*
 * Handles share actions raised through the event aggregator. Init creates the email share model
 * and subscribes two handlers, both delivered on the UI thread. A share-popup request builds a
 * positioned SelectActionView and publishes it for display. An email-share request sends
 * analytics, then shares either the gallery's selected image (in the Organizer module) or the
 * current image document, and finally publishes ExportFinished with Ok. The selection helpers read
 * the container's gallery manager and return null whenever any link in that chain is missing.
 */
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Sharing.DataModels;
using Common.Sharing.Models;
using Common.UI.Popups.PopupEvents;
using Common.Web.Helpers;
using Sydalin.Core.Interfaces.Tutorial;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Models.Export;
using Sydalin.DAM.Core.Utils;
using Prism.Events;
using Common.Sharing.Views;
using Common.UI.Controls.Effects;
using Common.UI.Popups;
using Common.UI.Popups.Enums;
using Common.WebBrowser.Helpers;

namespace Sydalin.DAM.Core.Models.MainContent
{
    internal class ActionUserModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICefHelper _cefHelper;
        private readonly IImageLoader _imageReader;
        private readonly IPathsProvider _pathsProvider;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IImageWriterWrapper _imageWriter;
        private readonly IHintExecutor _hintExecutor;

        private EmailShareModel _emailShareModel;
        private readonly DAMContainer _container;

        #region Constructors

        public ActionUserModel(IImageLoader imageReader, IPathsProvider pathsProvider,
            DAMContainer container,
            ICefHelper cefHelper,
            IHintExecutor hintExecutor,
            IApplicationInfo applicationInfo,
            IImageWriterWrapper imageWriter)
        {
            // imageReader and pathsProvider are null-checked; the other dependencies are stored as
            // given.
            _imageReader = imageReader.OrThrowIfNull(nameof(imageReader));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _container = container;
            // The aggregator comes from the static EventContainer rather than from a constructor
            // parameter.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _cefHelper = cefHelper;
            _hintExecutor = hintExecutor;
            _applicationInfo = applicationInfo;
            _imageWriter = imageWriter;
            // Init must run after the fields are set, since it builds EmailShareModel from
            // _applicationInfo and subscribes handlers that read the other fields.
            Init();
        }

        #endregion
        
        #region Private Methods

        private void Init()
        {
            _emailShareModel = new EmailShareModel(_applicationInfo);
            _eventAggregator.GetEvent<PopupShareExecuteEvent>().Subscribe(OnPopupShareExecuteEvent,
                ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShareByEmail>().Subscribe(OnShareEmailExecuteEvent, ThreadOption.UIThread);
        }

        private void OnPopupShareExecuteEvent(bool isShow)
        {
            // Only a true flag opens the popup; false is ignored here.
            if (isShow)
            {
                DisplayPopupShare();
            }
        }

        private void OnShareEmailExecuteEvent()
        {
            Analytics.Send(AnalyticsEventsEnum.Share_Email);
            // The Organizer module shares from the gallery selection; every other module shares
            // the open image document.
            if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.Organizer)
            {
                ShareToMailGalleryExecute();
            }
            else
            {
                ShareToMailExecute();
            }
            // Published after either branch, including when that branch returned early with
            // nothing to share, so listeners always receive an Ok result.
            RaiseExportFinished();
        }
        
        private void ShareToMailExecute()
        {
            // Returns when the container is null or has no current image document.
            if (_container?.CurrentImageDocument is not { } document) return;
            
            _emailShareModel.ShareImage(document);
        }

        private void ShareToMailGalleryExecute()
        {
            if (GetSelectedImageInfoProvider() is not { } infoProvider) return;

            // No document is passed; the selection reaches the email model only through the export
            // information provider.
            _emailShareModel.ShareImage(null, infoProvider);
        }

        private void DisplayPopupShare()
        {
            // Every geometry value is a fixed constant in PopupInfo; nothing here measures the
            // screen or the target element.
            var selectActionView = new SelectActionView
            {
                PopupInfo = new PopupInfo
                {
                    Width = 207,
                    Height = 163,
                    StartBlurPoint = new System.Windows.Point(8,3),
                    HorizontalOffset = 88,
                    VerticalOffset = -203,
                    IsCornerAtTop = true,
                    CornerHorizontalOffset = 112,
                    UIElementName = "ButtonShareImages",
                }
            };
            // The view is not shown directly; it is published so that whatever subscribes to
            // PopupEnableChangedEvent can display it.
            _eventAggregator.GetEvent<PopupEnableChangedEvent>().Publish(selectActionView);
        }

        private DAMExportInformationProvider GetSelectedImageInfoProvider()
        {
            var model = GetSelectedImageModel();
            // With no selected model no provider is built, and callers receive null.
            if (null == model) return null;
            
            var infoProvider = new DAMExportInformationProvider(model, _imageReader, _pathsProvider,  _hintExecutor, _imageWriter);
            return infoProvider;
        }

        /// <summary>
        /// Copies the selected image's attribute values into an ImageExifDataModel. The result
        /// stays null when nothing is selected or the selection has no attributes model.
        /// </summary>
        private ImageExifDataModel GetSelectedImageExifData()
        {
            ImageExifDataModel result = null;

            var attributesModel = GetSelectedImageModel()?.ImageAttributesModel;

            if (null != attributesModel)
            {
                result = new ImageExifDataModel(attributesModel.ShutterSpeed, attributesModel.FocalLength,
                    attributesModel.Aperture, attributesModel.ISO, attributesModel.GetImageDateTime(),
                    attributesModel.CameraModel, attributesModel.LensPrettyName);
            }

            return result;
        }

        private IDAMImageModel GetSelectedImageModel()
        {
            // Each link is null-conditional, so a missing container, gallery manager or selection
            // yields null.
            return _container?.GalleryManager?.CurrentSelectedModel;
        }

        private void RaiseExportFinished()
        {
            // Always publishes the Ok result; no failure value is reported from here.
            _eventAggregator.GetEvent<Common.Infrastructure.Events.ExportEvents.ExportFinished>()
                .Publish(ExportResultEnum.Ok);
        }

        #endregion
    }
}
