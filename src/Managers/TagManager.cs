namespace Managers
{
    /// <summary>
    /// Tag manager.
    /// </summary>
    public class TagManager
    {
        /// <summary>
        /// The programming canvas.
        /// </summary>
        public static string ProgrammingCanvas = "ProgrammingCanvas";

        /// <summary>
        /// The deletion canvas.
        /// </summary>
        public static string DeletionCanvas = "DeletionCanvas";

        /// <summary>
        /// The programming canvas content.
        /// </summary>
        public static string ProgrammingCanvasContent = "ProgrammingCanvasContainer";

        /// <summary>
        /// The palette canvas.
        /// </summary>
        public static string PaletteCanvas = "PaletteCanvas";

        /// <summary>
        /// The dialog canvas.
        /// </summary>
        public static string DialogCanvas = "DialogCanvas";

        /// <summary>
        /// The programming canvas background.
        /// </summary>
        public static string ProgrammingCanvasBackground = "ProgrammingCanvasBackground";

        /// <summary>
        /// The programming canvas ghost container.
        /// </summary>
        public static string ProgrammingCanvasGhostContainer = "ProgrammingCanvasGhostContainer";

        /// <summary>
        /// The programming canvas top.
        /// </summary>
        public static string TopPanel = "TopPanel";

        /// <summary>
        /// The programming canvas bottom.
        /// </summary>
        public static string BottomPanel = "BottomPanel";
    }
}
