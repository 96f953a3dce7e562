// Own namespaces that files of this library import but that hold no type they use. Each is
// declared here once, empty, so that its using directive compiles (CS0234/CS0246 otherwise).
// ImageModels and ValueConverters are the targets of the relative usings inside
// namespace Sydalin.DAM.Core.Models.Nodes (CatalogNodeModel.cs, CollectionNodeModel.cs).

namespace Sydalin.DAM.Core.Caching { }
namespace Sydalin.DAM.Core.DataModels.BaseStates { }
namespace Sydalin.DAM.Core.Extensions { }
namespace Sydalin.DAM.Core.History.HistoryDevelopProcessor { }
namespace Sydalin.DAM.Core.ImageModels { }
namespace Sydalin.DAM.Core.Intefaces { }
namespace Sydalin.DAM.Core.Interfaces.ContentModels { }
namespace Sydalin.DAM.Core.Interfaces.Develop { }
namespace Sydalin.DAM.Core.Interfaces.Import { }
namespace Sydalin.DAM.Core.Interfaces.Storages { }
namespace Sydalin.DAM.Core.Managers.History { }
namespace Sydalin.DAM.Core.Models.AbstractClasses { }
namespace Sydalin.DAM.Core.Models.AdvancedSearch { }
namespace Sydalin.DAM.Core.Models.Enhance { }
namespace Sydalin.DAM.Core.Models.Favorites { }
namespace Sydalin.DAM.Core.Models.Nodes.AbstractClasses { }
namespace Sydalin.DAM.Core.Models.Nodes.Image { }
namespace Sydalin.DAM.Core.Models.Synchronization { }
namespace Sydalin.DAM.Core.Pages.NavigationService.Pages { }
namespace Sydalin.DAM.Core.Properties { }
namespace Sydalin.DAM.Core.Search.Interfaces { }
namespace Sydalin.DAM.Core.Services.Import { }
namespace Sydalin.DAM.Core.Utils { }
namespace Sydalin.DAM.Core.ValueConverters { }
namespace Sydalin.DAM.Core.Viewers { }
