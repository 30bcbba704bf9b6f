// Namespaces of the product that the add-in's files import but take no type from.
namespace Rennetor.Common { }
namespace Rennetor.CommonInterfaces.TypeDefs { }
namespace Rennetor.CgUserCommunication { }
namespace Rennetor.Bidirectional.CADId { }
