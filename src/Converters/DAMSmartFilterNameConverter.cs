/*
 * Gives a smart filter node its display name by translating its DBName, or an empty string when
 * DBName is null.
 */
using Common.Localizer.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Converters
{
	public class DAMSmartFilterNameConverter : ISmartFilterNameConverter
	{
		public string GetName(SmartFilterNodeModel smartFilterModel)
		{
			return smartFilterModel.DBName?.Translate() ?? string.Empty;
		}
	}
}
