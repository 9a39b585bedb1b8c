using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Largely defines a collection of DD items that needed to be specified for any Device specification to be valid.
    /// The list of keywords supported for a particular item type is implemented in a specific manner.
    /// </summary>
    public enum AttributeKeyword
    {
        /// <summary>
        /// This keyword delineates the set of elements contained in an array.
        /// It is used with all array items. 
        /// <see cref="Items.DDItem.ValueArray"/> 
        /// <see cref="Items.DDItem.ReferenceArray"/>
        /// </summary>
        Elements,
        /// <summary>
        /// This keyword defines the members of a collection.
        /// It is used with all collection type items.
        /// <see cref="Items.DDItem.Record"/>
        /// </summary>
        Members,
        /// <summary>
        /// This keyword defines the items of a DD Block.
        /// This keyword is used on blocks.
        /// </summary>
        Items,
        /// <summary>
        /// This keyword defines the actions that are to be executed before a Pre Read Action Cycle
        /// is performed.  This keyword can be used with all visual item types/.
        /// Defined in Annex A, Section 4.4.1. 
        /// </summary>
        PreReadActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed after a read command completes.
        /// This keyword can be used with all visual item types.
        /// Defined in Annex A, Section 4.4.1. 
        /// </summary>
        PostReadActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed before a write command is sent.
        /// This keyword can be used with all visual item types.  If a variable is associated with a
        /// device characteristic parameter then it will always send the PRE_WRITE command in HART.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        PreWriteActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed after a write action completes.
        /// This keyword can be used with all visual item types.  If a variable is associated with a
        /// device characteristic parameter then it will always send the POST_WRITE command in HART.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        PostWriteActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed before a user begins the data
        /// entry portion of the edit operation, usually after the user has selected the item
        /// to edit.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        PreEditActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed after a user completes a data
        /// entry operation, but before a write is initiated to send the changes to the device.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        PostEditActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed after a user has entered data.
        /// When a write action is enabled, the write action is executed, and the refresh actions
        /// are executed after the write action.
        /// Defined in Annex A, Section 4.4.1.
        /// <seealso cref="RefreshActions"/>
        /// <seealso cref="Items.DDItem.RefreshActions"/>
        /// </summary>
        RefreshActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed when a user enters a menu.
        /// This keyword is applied to menus only, when a menu item is selected, the init action(s)
        /// of the menu item are executed.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        InitActions,
        /// <summary>
        /// This keyword defines the actions that are to be executed when a user exits a menu.
        /// This keyword is applied to menus only.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        ExitActions,
        /// <summary>
        /// This list defines the X values for a histogram, waveform, or scatter plot.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        DataPointsXValues,
        /// <summary>
        /// This list defines the Y values for a histogram, waveform, or scatter plot.
        /// Defined in Annex A, Section 4.4.1.
        /// </summary>
        DataPointsYValues,
        /// <summary>
        /// This keyword defines the set of items that represent the key variables of the object
        /// containing this item.
        /// </summary>
        DisplayItems,
        /// <summary>
        /// This keyword defines the set of items that represent items to be edited.
        /// </summary>
        EditItems,
        /// <summary>
        /// This keyword defines X coordinates of the normal operating points of the device.
        /// </summary>
        KeyPointsXValues,
        /// <summary>
        /// This keyword defines Y coordinates of the normal operating points of the device.
        /// </summary>
        KeyPointsYValues,
        /// <summary>
        /// This defines the link to a menu something else.
        /// </summary>
        Link,
        /// <summary>
        /// This specifies a range of points in three-dimensional space. It identifies where relative
        /// to X and Y axis to color or highlight when plotting.
        /// </summary>
        Vectors,
        /// <summary>
        /// This specifies the set of reference items for the X axis of a 3D plot.
        /// </summary>
        XAxis,
        /// <summary>
        /// This specifies the set of reference items for the Y axis of a 3D plot.
        /// </summary>
        YAxis,
        /// <summary>
        /// This specifies the set of read/write variables that are to be written using the MULTI-WRITE
        /// command in HART.
        /// </summary>
        WriteAsOneItems,
        /// <summary>
        /// This keyword defines the file.
        /// </summary>
        File,
        /// <summary>
        /// This keyword defines the relationship dominant parameters.
        /// </summary>
        RelationDominantParameters,
        /// <summary>
        /// This keyword defines the relationship dependent(s).
        /// </summary>
        RelationDependentParameters,
        POST_RQST_ACTIONS,
        POST_USER_ACTIONS,
        REQUEST_ITEMS,
        REPLY_ITEMS,
        KEY_POINTS,
        X_VALUES,
        Y_VALUES,
        UPDATE_ACTIONS,
        COMPONENTS,
        INTERFACES,
        Variable_Type,
        Value_Array_Type,
        Collection_Type,
        Command_Type,
        Block_Type,
        Method_Type,
        Record_Type,
        Array_Type,
        Edit_Display_Type,
        Variable_List_Type,
        Menu_Type,
        Member_Type,
        List_Type,
        File_Type,
        CommandEditType,
        CollectionEditType,
        ArrayEditType,
        VariableEditType,
        BlockEditType,
        MethodEditType,
        RecordEditType,
        ValueArrayEditType,
        ListEditType,
        FileEditType,
        MenuEditType,

        // Other spellings of the members above.
        ELEMENTS = Elements,
        ITEMS = Items,
        MEMBERS = Members,
        PRE_EDIT_ACTIONS = PreEditActions,
        POST_EDIT_ACTIONS = PostEditActions,
        PRE_READ_ACTIONS = PreReadActions,
        POST_READ_ACTIONS = PostReadActions,
        PRE_WRITE_ACTIONS = PreWriteActions,
        POST_WRITE_ACTIONS = PostWriteActions,
        REFRESH_ACTIONS = RefreshActions,
        INIT_ACTIONS = InitActions,
        EXIT_ACTIONS = ExitActions,
        EDIT_ITEMS = EditItems,
        DISPLAY_ITEMS = DisplayItems,
        VECTORS = Vectors,
        FILE = File,
    }
}
