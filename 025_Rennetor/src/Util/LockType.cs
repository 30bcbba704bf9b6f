namespace Rennetor.Util
{
public enum LockType { NONE, /** soft lock */SOFTLOCK, /** hard lock */HARDLOCK}
} // namespace Rennetor.Util
