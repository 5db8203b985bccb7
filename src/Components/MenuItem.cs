namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// One line of a menu: its text, an optional value drawn beside it, and the handlers called
    /// when it is chosen with A or stepped with left and right.
    /// </summary>
    public class MenuItem
    {
        /* ------------------------------------------------- */
        #region Properties
        public string Text { get; set; }

        /// <summary>
        /// Drawn in a second column when not null, e.g. an option's current value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// False draws the item greyed; its handlers are still called, and decide themselves.
        /// </summary>
        public bool IsAdjustable { get; set; }

        public OptionSelectionHandler Selected { get; set; }
        public OptionSelectionHandler Decreased { get; set; }
        public OptionSelectionHandler Increased { get; set; }
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public MenuItem(string text, OptionSelectionHandler selected)
        {
            Text = text;
            Selected = selected;
            IsAdjustable = true;
        }
        #endregion
    }
}
