/*
 * Carries one set of edit-state changes: rotate and flip directions with flags saying whether to
 * apply them, flags for removing layers, crop or flip-rotate, and a new state name.
 */
using Common.Infrastructure.Enums;

namespace Sydalin.DAM.Core.DataModels
{
	public struct StateUpdateArgs
	{
		public FlipRotate.RotateDirection RotateDirection { get; set; }

		public FlipRotate.FlipDirection FlipDirection { get; set; }

		public bool ChangeRotateDirection { get; set; }

		public bool ChangeFlipDirection { get; set; }

		public bool RemoveImageLayers { get; set; }


		public bool RemoveCrop { get; set; }

		public bool RemoveFlipRotate { get; set; }

		public bool OriginalStateChanged { get; set; }

		public string NewStateName { get; set; }
	}
}
