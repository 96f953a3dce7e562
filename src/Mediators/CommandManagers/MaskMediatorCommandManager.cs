/*
 * Binds the shared mask commands to an IMaskManager. The constructor sets the execute action of
 * all seven commands to methods here that forward to the manager. A null manager turns every
 * forwarding call into a no-op through the null-conditional operator. Copy and paste are bound to
 * empty methods, so running them does nothing.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.CommandManagers;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
	internal class MaskMediatorCommandManager
	{
		private readonly IMaskManager _maskManager;

		public MaskMediatorCommandManager(IMaskManager maskManager)
		{
			_maskManager = maskManager;
			Init();
		}

		private void Init()
		{
			MaskCommandManager maskCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().MaskCommands;

			// The assignments replace whatever actions the shared commands held before, so the
			// last instance built decides what the commands do.
			maskCommands.ClearMask.ActionExecute = ClearMaskExecute;
			maskCommands.InvertMask.ActionExecute = InvertMaskExecute;
			maskCommands.FillMask.ActionExecute = FillMaskExecute;
			maskCommands.CopyMask.ActionExecute = CopyMaskExecute;
			maskCommands.PasteMask.ActionExecute = PasteMaskExecute;
			maskCommands.ShowMask.ActionExecute = ShowMaskExecute;
			maskCommands.HideMask.ActionExecute = HideMaskExecute;
		}

		private void ClearMaskExecute()
		{
			_maskManager?.ClearMask();
		}

		private void InvertMaskExecute()
		{
			_maskManager?.InvertMask();
		}

		private void FillMaskExecute()
		{
			_maskManager?.FillMask();
		}

		private void CopyMaskExecute()
		{
		}

		private void PasteMaskExecute()
		{
		}

		private void ShowMaskExecute()
		{
			// Show and hide use one setter and differ only in the flag passed.
			_maskManager?.SetShowMask(true);
		}

		private void HideMaskExecute()
		{
			_maskManager?.SetShowMask(false);
		}
	}
}
