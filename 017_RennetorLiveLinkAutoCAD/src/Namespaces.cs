// Namespaces named in using lines of this project that hold no type.
namespace Rennetor.LiveLink.AutoCAD.Gui { }

namespace Rennetor.LiveLink.AutoCAD.Commands { }
