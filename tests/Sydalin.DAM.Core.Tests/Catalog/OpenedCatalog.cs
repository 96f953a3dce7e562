using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Example;
using Unity;

namespace Sydalin.DAM.Tests.Catalog
{
    /// <summary>
    /// A catalog in a temp folder, worked through the example's registrations: the library's
    /// DBManager and DBContext over the catalog database. DBContext opens a catalog only in a
    /// method that shows WPF message boxes, so the database is opened here as that method opens it
    /// and handed to DBContext.
    /// </summary>
    internal sealed class OpenedCatalog : IDisposable
    {
        private readonly DBReactorWrapper _reactor;

        public OpenedCatalog()
        {
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            SharedDamState.Settings();
            SharedDamState.Commands();
            Container = new UnityContainer();
            Program.Register(Container, Path.Combine(Folder, "data"));
            // Nodes take the image events from the application's container; each catalog has its
            // own, so nodes of an earlier catalog hear none of its events.
            var events = new EventMediatorContainer();
            IOContainer.Instance.RegisterInstance<IEventMediatorContainer>(events);
            Container.RegisterInstance<IEventMediatorContainer>(events);
            _reactor = Open(Container, Folder);
            Context = Container.Resolve<DBContext>();
            Container.Resolve<IPathManager>().Init();
        }

        public string Folder { get; }

        public IUnityContainer Container { get; }

        public DBContext Context { get; }

        public IImagesManager Images => Container.Resolve<IImagesManager>();

        /// <summary>
        /// A small JPEG at the path under the folder, imported as ImagesManager imports a file.
        /// </summary>
        public IDAMImageModel AddImage(string relativePath, int width = 40, int height = 30)
        {
            var path = WriteJpeg(relativePath, width, height);
            return Images.CreateNewImage(path, null, PathModel(Path.GetDirectoryName(path)), null, 0, null);
        }

        public FolderPathModel PathModel(string folder)
        {
            return Container.Resolve<IPathManager>().GetPathModelWithoutFolder(Path.Combine(folder, "x"));
        }

        public string WriteJpeg(string relativePath, int width, int height)
        {
            var path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }

            return path;
        }

        /// <summary>
        /// The catalog as stored on disk, opened anew.
        /// </summary>
        public DBReactorWrapper Reopen()
        {
            // A queued write has run once a later read comes back.
            Container.Resolve<IDBManager>().GetVolumes();
            return NewReactor();
        }

        public void Dispose()
        {
            Container.Dispose();
            _reactor.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Opens the catalog database in the folder as DBContext opens it, less its message boxes,
        /// and hands it to the container's DBContext.
        /// </summary>
        public static DBReactorWrapper Open(IUnityContainer container, string folder)
        {
            var reactor = NewReactor(container, folder);
            reactor.InitializeOpenedCatalog();
            typeof(DBContext).GetField("_dbReactorWrapper", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(container.Resolve<DBContext>(), reactor);
            return reactor;
        }

        private DBReactorWrapper NewReactor()
        {
            return NewReactor(Container, Folder);
        }

        private static DBReactorWrapper NewReactor(IUnityContainer container, string folder)
        {
            var reactor = new DBReactorWrapper(container.Resolve<IRuntimeInfoProvider>().GetCurrentVersion().Major);
            reactor.Open(Path.Combine(folder, "catalog.db"), Path.Combine(folder, "preview.db"));
            return reactor;
        }
    }
}
