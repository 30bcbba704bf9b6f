/*
 * Names the two processor architectures, x86 as 0 and x64 as 1.
 */
namespace Rennetor.FendaTix.AddIn
{
    public enum CompiledPlatform
    {
        x86 = 0,
        x64 = 1
    }
}
