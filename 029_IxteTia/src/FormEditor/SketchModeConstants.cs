/*
 * Fixed sizes and z-index values for sketch mode; the form-size preview value is lower than the
 * grid's.
 */
namespace IxteTia.FormEditor
{
    class SketchModeConstants
    {
        public const int RULER_WIDTH = 20;

        public const int RULER_HEIGHT = 20;

        public const double FORM_BOUNDARY_THICKNESS = 0.4;

        public const double HANDLE_SIZE = 8;

        public const int GRID_Z_INDEX = -1000;

        public const int FORM_SIZE_PREVIEW_Z_INDEX = -2000;
    }
}
