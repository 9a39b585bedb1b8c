using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// A simple class that defines some constant values used in the IMS
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the IConfigurationManager object.
        /// </summary>
        public const String ConfigurationManagerKey = "ConfigurationManager";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the configuration reference for 
        /// a given data node.
        /// </summary>
        public const String ConfigurationReferenceKey = "ConfigurationReference";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the Host system id for 
        /// a given node.
        /// </summary>
        public const String SystemIdKey = "SystemId";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the relative browse path that the
        /// GenericNode retrieved this data from.  This is metadata for where the
        /// data being presented came from in the node tree.
        /// </summary>
        public const String RelativeBrowsePathKey = "RelativeBrowsePathKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the one and only
        /// IAccessControlNode object implentation.
        /// </summary>
        public const String AccessControlNodeKey = "AccessControlNode";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the id of the current workspace
        /// -- pending changes context for all asynchronous configuration changes.
        /// </summary>
        public const String WorkspaceIdKey = "WorkspaceId";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the edit state of the current 
        /// workspace -- pending changes context for all asynchronous configuration 
        /// changes.
        /// </summary>
        public const String EditModeStateKey = "EditModeState";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the one and only
        /// ITopologyElementNode object implentation.
        /// </summary>
        public const String TopologyElementNodeKey = "TopologyElement";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the one and only
        /// IViewNode object implentation.
        /// </summary>
        public const String ViewNodeKey = "ViewNodeKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// represent a boolean with a state of IsUnderReview.
        /// </summary>
        public const String IsUnderReviewKey = "IsUnderReview";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a MenuState to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// represent a BitString with a state of loop warning variables.  That is,
        /// the bit string will indicate which process variable (PV, SV, etc) has an active
        /// warning related to loop variable usage.
        /// </summary>
        public const String LoopWarningVariables = "loop_warning_variables";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a MenuState to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// represent a BitString with a state of factory protection.  That is,
        /// the bit string will indicate which parameters of an block are readonly
        /// or should NOT be edited by the user.
        /// </summary>
        public const String FactoryProtectionArrayKey = "factory_protection_array";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ImsMenuItems to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// represent a ImsMenuStyle indicating the presntation form of this menu
        /// </summary>
        public const String ParentMenuStyleKey = "ParentMenuStyle";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value will represent an
        /// ActionType enum indicating the requested action type for a node
        /// </summary>
        public const String ActionType = "ActionType";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the block set node the
        /// GenericNode is having data presented within
        /// </summary>
        public const String BlockSetNodeKey = "BlockSetNodeKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value of this will 
        /// map to an object reference that will be the the reference identifier  
        /// for an item presented within this node
        /// </summary>
        public const String ReferenceIdentifierKey = "ReferenceIdentifierKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a GenericNode to 
        /// store it its sub-classed internal Dictionary.  The value will be a string
        /// indicating a type of generator (like FDI, etc)
        /// </summary>
        public const String GeneratorType = "GeneratorType";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ResourceMenuItem to 
        /// store it its sub-classed internal Dictionary.  The value will be a ResourceMenuType
        /// indicating the type of resource menu being returned
        /// </summary>
        public const String ResourceMenuTypeKey = "ResourceMenuTypeKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ResourceMenuItem to 
        /// store it its sub-classed internal Dictionary.  The value will be the image path
        /// used by a UI presentation layer
        /// </summary>
        public const String ResourceImagePathKey = "ResourceImagePathKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ResourceMenuItem to 
        /// store it its sub-classed internal Dictionary.  The value will be the block 
        /// information element in the appropriate format required by xml axis
        /// </summary>
        public const String ResourceBlockInformationKey = "ResourceBlockInformationKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ResourceMenuItem to 
        /// store it its sub-classed internal Dictionary.  The value will be the axis xml
        /// element in the appropriate format required by xml axis
        /// </summary>
        public const String ResourceAxisXmlKey = "ResourceAxisXmlKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ResourceMenuItem to 
        /// store it its sub-classed internal Dictionary.  The value will be the entire resource menu
        /// xml element in the appropriate format required by xml axis
        /// </summary>
        public const String ResourceXmlKey = "ResourceXmlKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a ResourceMenuItem to 
        /// store it its sub-classed internal Dictionary.  The value will be the boolean
        /// indiciating if the command path will be executed. False == execute cmd path.
        /// Used when command fails/errors.
        /// </summary>
        public const String ParamNoMethodsKey = "ParamNoMethodsKey";
        /// <summary>
        /// A Const ctor value defines the value that is passed to a IMS Item Provider to 
        /// represent a value to use for visibility when presenting a parameter. This is used
        /// when retrieving information from a historical configuration where setting the
        /// ViewKey False might not present a non-null value for a visibiliyt expression.
        /// </summary>
        public const String ParamUseValidtyForVisibilityKey = "ParamUseValidtyForVisibilityKey";
    }
}
