namespace Rennetor.NData {
}
