/*
 * Record of a recent search: its type, an identifying string and the header shown to the user,
 * settable for serialization.
 */
using System;
using Sydalin.DAM.Core.Enums;

namespace Sydalin.DAM.Core.DataModels.Search
{
	public class RecentSearchDataModel
	{
		public SearchType Type { get; set; }

		public string Id { get; set; }

		public string Header { get; set; }

		public RecentSearchDataModel()
		{
		}

		public RecentSearchDataModel(SearchType type, string id, string header)
		{
			Type = type;
			Id = id;
			Header = header;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !GetType().Equals(obj.GetType()))
			{
				return false;
			}

			var other = (RecentSearchDataModel) obj;
			// Header is ignored, so the same search still matches after its header is
			// retranslated. Id must be non-null on this side.
			return Type == other.Type && Id.Equals(other.Id, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
