namespace BrimeVik {
    /// <summary>
    /// Column types of a DataField, named after the grid field they become. Each value is the
    /// matching DataField.ControlType_ constant.
    /// </summary>
    public enum eGridFieldType {
        /// <summary>
        /// A plain BoundField.
        /// </summary>
        BOUND_FIELD = DataField.ControlType_Textfield
    }

    /// <summary>
    /// Column types of a DataField, named after the ASP.net field they become. Each value is the
    /// matching DataField.ControlType_ constant.
    /// </summary>
    public enum DataControlFieldType {
        /// <summary>
        /// A plain BoundField.
        /// </summary>
        BoundField = DataField.ControlType_Textfield,

        /// <summary>
        /// A HyperLinkField to the NavigationURL with the requested fields (see DataField.GetURL).
        /// </summary>
        HyperLinkField = DataField.ControlType_Link
    }
}
