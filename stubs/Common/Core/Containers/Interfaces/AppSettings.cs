// Stand-in for Common.Core.Containers.Interfaces (outside editor framework): plain stand-in, application settings the host sets and the library reads.
using Common.Core.Interfaces.Settings;

namespace Common.Core.Containers.Interfaces
{
    public interface IAppSettings
    {
        /// <summary>Extension of the editor's document files, e.g. ".sydoc".</summary>
        string SydalinContainerExtension { get; }

        /// <summary>Extension of template collection files.</summary>
        string TemplateCollectionExtension { get; }

        IProcessingSettings ProcessingSettings { get; }
    }

    public class AppSettings : IAppSettings
    {
        public string SydalinContainerExtension { get; set; }

        public string TemplateCollectionExtension { get; set; }

        public IProcessingSettings ProcessingSettings { get; set; }
    }
}
