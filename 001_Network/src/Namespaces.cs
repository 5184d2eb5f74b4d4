// Namespaces that the files name only in `using` lines; nothing in them is used.
namespace Holdem.Sound { }
namespace GameModes { }
namespace DataObjects { }
namespace ExtensionMethods { }
namespace TarjetasV2 { }
namespace UI { }
namespace UI.RichText { }
namespace The31.Extensions { }
namespace P31 { }
namespace P31.ThemeDirector { }
namespace Network.Packets.Transport { }
