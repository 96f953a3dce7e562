/*
 * Binds the shared tools commands to navigation and instrument expansion, giving all nine tools an
 * execute and a can-execute function. Brush, Gradient, Move, Radial and Transform navigate to a
 * module. Crop, CloneNStamp and Erase ask the instrument expander to open a filter, and FinishCrop
 * collapses the last expanded instrument. All can-execute checks except FinishCrop's start from
 * CanNavigateToModule. Brush, Gradient and Radial also need a current document with a layers
 * manager and a current layer that is not the base layer.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.CommandManagers;
using Sydalin.DAM.Core.Containers;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
	internal class ToolsMediatorCommandManager
	{
		private DAMContainer _container;
		private readonly IPluginHelper _pluginHelper;
		private readonly IInstrumentExpander _instrumentExpander;
		private readonly IInstrumentCollapser _instrumentCollapser;
		private readonly INavigationManager _navigationManager;

		public ToolsMediatorCommandManager(DAMContainer container, IPluginHelper pluginHelper, IInstrumentExpander instrumentExpander, IInstrumentCollapser instrumentCollapser, INavigationManager navigationManager)
		{
			_container = container;
			_pluginHelper = pluginHelper;
			_instrumentExpander = instrumentExpander;
			_instrumentCollapser = instrumentCollapser;
			_navigationManager = navigationManager;
			Init();
		}

		private void Init()
		{
			ToolsCommandManager toolsCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ToolsCommands;

			toolsCommands.Brush.ActionExecute = BrushExecute;
			toolsCommands.Brush.FunctionCanExecute = BrushCanExecute;

			toolsCommands.Crop.ActionExecute = CropExecute;
			toolsCommands.Crop.FunctionCanExecute = CropCanExecute;

			toolsCommands.FinishCrop.ActionExecute = FinishCropExecute;
			toolsCommands.FinishCrop.FunctionCanExecute = FinishCropCanExecute;

			toolsCommands.Gradient.ActionExecute = GradientExecute;
			toolsCommands.Gradient.FunctionCanExecute = GradientCanExecute;

			toolsCommands.Move.ActionExecute = MoveExecute;
			toolsCommands.Move.FunctionCanExecute = MoveCanExecute;

			toolsCommands.Radial.ActionExecute = RadialExecute;
			toolsCommands.Radial.FunctionCanExecute = RadialCanExecute;

			toolsCommands.CloneNStamp.ActionExecute = CloneNStampExecute;
			toolsCommands.CloneNStamp.FunctionCanExecute = CloneNStampCanExecute;

			toolsCommands.Erase.ActionExecute = EraseExecute;
			toolsCommands.Erase.FunctionCanExecute = EraseCanExecute;

			toolsCommands.Transform.ActionExecute = TransformExecute;
			toolsCommands.Transform.FunctionCanExecute = TransformCanExecute;
		}

		private Common.Core.Interfaces.IImageDocument GetCurrentDocument()
		{
			return _container.CurrentImageDocument;
		}

		public void Navigate(NavigationToViewEnum target)
		{
			// The navigation task is discarded, so the method returns without waiting for the
			// module to change.
			_navigationManager.NavigateToModuleAsync(target);
		}

		public bool CanNavigateToModule(NavigationToViewEnum target)
		{
			NavigationToViewEnum current = _navigationManager.GetCurrentModule();

			// The module already open is never offered again as a target.
			if (current == target)
				return false;

			bool result = false;

			// The range test relies on the numeric order of the enum: any member whose value lies
			// between Move and Image counts, plus GalleryPreview. From any other module the result
			// stays false.
			if ((current >= NavigationToViewEnum.Move && current <= NavigationToViewEnum.Image) || current == NavigationToViewEnum.GalleryPreview)
			{
				// With no selected model, null compared to false is false, so tools are disabled
				// until a gallery item that is not trashed is selected.
				result = _container.GalleryManager.CurrentSelectedModel?.IsTrashed == false;
			}
			
			return result;
		}

		private void RadialExecute()
		{
			Navigate(NavigationToViewEnum.Radial);
		}

		private bool RadialCanExecute()
		{
			Common.Core.Interfaces.IImageDocument document = GetCurrentDocument();
			// The && chain checks the document and its layers manager before it reads
			// CurrentLayer.
			return CanNavigateToModule(NavigationToViewEnum.Radial) && document != null && document.LayersManager != null && !document.CurrentLayer.IsBaseLayer;
		}

		private void BrushExecute()
		{
			Navigate(NavigationToViewEnum.Brush);
		}

		private bool BrushCanExecute()
		{
			Common.Core.Interfaces.IImageDocument document = GetCurrentDocument();
			return CanNavigateToModule(NavigationToViewEnum.Brush) && document != null && document.LayersManager != null && !document.CurrentLayer.IsBaseLayer;
		}

		private void CropExecute()
		{
			// Crop opens through the expander and not through Navigate, yet its availability is
			// checked against the Crop module.
			_instrumentExpander.TryExpandAsync(FilterType.Crop);
		}

		private bool CropCanExecute()
		{
			// Crop is also off whenever IsPhotoshopPlugin returns true.
			return CanNavigateToModule(NavigationToViewEnum.Crop) && !_pluginHelper.IsPhotoshopPlugin();
		}
		
		private void FinishCropExecute() 
		{ 
			_instrumentCollapser.CollapseLastExpandedAsync().DontAwait();
		}

		private bool FinishCropCanExecute()
		{
			// This check skips CanNavigateToModule, which would reject it while Crop is the
			// current module; finishing needs Crop to be open.
			bool canExecute = _navigationManager.IsCurrentModule(NavigationToViewEnum.Crop);
			
			return canExecute;
		}

		private void GradientExecute()
		{
			Navigate(NavigationToViewEnum.Gradient);
		}

		private bool GradientCanExecute()
		{
			Common.Core.Interfaces.IImageDocument document = GetCurrentDocument();
			return CanNavigateToModule(NavigationToViewEnum.Gradient) && document != null && document.LayersManager != null && !document.CurrentLayer.IsBaseLayer;
		}

		private void MoveExecute()
		{
			Navigate(NavigationToViewEnum.Move);
		}

		private bool MoveCanExecute()
		{
			return CanNavigateToModule(NavigationToViewEnum.Move);
		}

		private void CloneNStampExecute()
		{
			_instrumentExpander.TryExpandAsync(FilterType.Stamp);
		}

		private bool CloneNStampCanExecute()
		{
			// Clone-and-stamp is checked against the StampTool module but is opened as
			// FilterType.Stamp.
			return CanNavigateToModule(NavigationToViewEnum.StampTool);
		}

		private void EraseExecute()
		{
			_instrumentExpander.TryExpandAsync(FilterType.Erase);
		}

		private bool EraseCanExecute()
		{
			return CanNavigateToModule(NavigationToViewEnum.Erase);
		}

		private void TransformExecute()
		{
			Navigate(NavigationToViewEnum.Transform);
		}

		private bool TransformCanExecute()
		{
			Common.Core.Interfaces.IImageDocument document = GetCurrentDocument();
			if (!CanNavigateToModule(NavigationToViewEnum.Transform))
				return false;

			// Unlike the layer tools, Transform is allowed with no document at all.
			if (document == null)
				return true;

			// A null current layer gives null != Background, which is true, so only a Background
			// layer blocks Transform.
			bool current = document.CurrentLayer?.LayerType != LayerTypeEnum.Background;
			return current;
		}
	}
}
