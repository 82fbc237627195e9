// Namespaces that files of the game import and that hold none of the types they use.
namespace Dordevel.BaseControllers { }
namespace Dordevel.Utils { }
namespace Hungar.UI { }
namespace MusicTutor { }
namespace Stores { }
namespace TechnologyScriptable { }
