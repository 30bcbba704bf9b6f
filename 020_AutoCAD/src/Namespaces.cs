// Namespace named in using lines of this project that holds no type.
namespace Rennetor.LiveLink.AutoCAD.Common.RennetorBridge { }
