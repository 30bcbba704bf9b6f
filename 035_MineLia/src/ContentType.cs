namespace MineLia
{
    /**
     * Standard View types
     */
    public enum ContentType
    {

        /**
         * No content 
         */
        NONE,

        /**
         * View contains a toolbar 
         */
        VIEW_WITH_TOOLBAR,

        /**
         * Contains a canvas view 
         */
        CANVAS_VIEW,

        /**
         * View contains full window control 
         */
        FULL_WINDOW_VIEW,

        /**
         * Contains a progress view 
         */
        PROGRESS_VIEW,

        /**
         * View contains a stretch view
         */
        STRETCH_VIEW,

        /**
         * View contains a grid
         */
        GRID_VIEW

    }
}
