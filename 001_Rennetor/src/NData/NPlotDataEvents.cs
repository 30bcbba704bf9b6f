using System.Xml.Serialization;
using System.Xml.Schema;


namespace Rennetor.NData {
}
