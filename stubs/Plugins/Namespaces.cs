// Stand-in for plug-ins whose namespaces the scripts import but whose members they don't use:
// the namespaces are declared empty so the imports resolve.

namespace Pelvovel.Yacca { }
namespace Stores { }
namespace Stores.Amazon { }
namespace Stores.Security { }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.Purchasing { }
namespace UnityEngine.SceneManagement { }
namespace GooglePlayGames.OurUtils { }
