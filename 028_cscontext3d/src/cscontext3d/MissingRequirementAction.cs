/*
 * Actions a status reports for missing requirements; Nothing (0) goes with fulfilled results.
 */
namespace cscontext3d
{
    public enum MissingRequirementAction : int
    {
        InternalError = 5,
        RestartSW = 4,
        Restart = 3,
        Warning = 2,
        WarningFL3D = 1,
        Nothing = 0
    }
}
