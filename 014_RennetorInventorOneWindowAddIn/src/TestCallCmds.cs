/*
 * Eleven command identifiers, numbered zero to ten in declaration order; OPENCADFILE is zero, the
 * default.
 */
namespace Rennetor.InventorOneWindowAddIn
{
    public enum TestCallCmds
    {
        OPENCADFILE,
        SAVECADFILE,
        CLOSECADFILE,
        OPENMPHFILE,
        SAVEMPHFILE,
        NEWCOMSOLMODELBUTTONCLICK,
        OPENCOMSOLMODELBUTTONCLICK,
        SAVEMENUCLICK,
        EXTRACTEMBEDDEDFILE,
        SELECTTOOLBARBUTTON,
        OPENMPHFILESILENT
    }
}
