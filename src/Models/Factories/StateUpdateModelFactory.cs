/*
 * Builds state update models for catalog images, passing them the services the container has
 * injected into this factory.
 */
using Common.Infrastructure.Interfaces;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Prism.Events;
using Unity;

namespace Sydalin.DAM.Core.Models.Factories
{
	public class StateUpdateModelFactory : IStateUpdateModelFactory
	{
		/// <summary>
		/// These are set by Unity property injection, so they are null until the container builds
		/// up the factory. CreateStateUpdateModel passes them on without checks.
		/// </summary>
		[Dependency]
		public IDBManager DBManager { get; set; }

		[Dependency]
		public Common.Infrastructure.ApplicationEnvironment.IPathsProvider PathsProvider { get; set; }

		[Dependency]
		public IEventAggregator EventAggregator { get; set; }

		[Dependency]
		public Sydalin.DAM.Core.Settings.IDAMSettings DAMSettings { get; set; }

		[Dependency]
		public IApplicationInfo ApplicationInfo { get; set; }

		public IStateUpdateModel CreateStateUpdateModel(IDAMImageModel model, StateUpdateArgs args)
		{
			return new StateUpdateModel(DBManager, PathsProvider, ApplicationInfo, DAMSettings, EventAggregator, model, args);
		}
	}
}
