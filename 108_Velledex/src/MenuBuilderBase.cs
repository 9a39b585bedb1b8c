/*
 * Builds the XML layout for a block's default menu. ResolveProtocol asks block management for the
 * default menu of the block type and profile named by the node's block reference. CreateBlockMenus
 * then walks the menu's items recursively and hands each one, by its exact runtime type, to a
 * helper that writes it under the "Items" child of the enclosing menu element. A single
 * AttributeReadInfo is passed by ref through every helper and collects each attribute the layout
 * depends on. If any step throws, the partial layout is dropped and a root holding only an error
 * status is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using BlockAction = Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces.Action;
using BlockArray = Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces.Array;
using BlockList = Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces.List;
using BlockMenu = Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces.Menu;
using DdMenu = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Menu;
using Constants = Velledex.CCS.InformationModel.Data.Constants;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;


/// <summary>
/// Implements IProtocolResolver by producing the block menu layout as an AttributeValueBox holding
/// a root element and its read info.
/// </summary>
public class MenuBuilderBase : IProtocolResolver
{
	public MenuBuilderBase( IStatusXmlFactory       statusXmlFactory
						  , IValidityRule           validityRule
						  , IBlockManagement        blockManagement
						  , ILogger                 logger
						  , IDdElementWriterFactory elementWriterFactory
						  )
	{
		statusXmlFactory_ = statusXmlFactory;
		validityRule_ = validityRule;
		blockManagement_ = blockManagement;
		logger_ = logger;
		elementWriterFactory_ = elementWriterFactory;

		// Every style resolves to an element tag, and NotDefined falls back to the same "Menu" tag
		// as MenuStyleEnum.Menu.
		menuStyleTagMap_ = new Dictionary<MenuStyleEnum, string>
		                   {
			                   [MenuStyleEnum.Window]      = "Window",
			                   [MenuStyleEnum.Dialog]      = "Dialog",
			                   [MenuStyleEnum.Page]        = "Page",
			                   [MenuStyleEnum.Group]       = "Group",
			                   [MenuStyleEnum.Table]       = "Table",
			                   [MenuStyleEnum.Menu]        = "Menu",
			                   [MenuStyleEnum.NotDefined]  = "Menu"
		                   };
	}

	public AttributeValueBox ResolveProtocol( ConfigNodeAdapter  configNode
											, CallContext callContext
											, IProtocol   protocol
											)
	{
		// These casts, and the BlockReference cast below, run before the try block, so a cast
		// failure reaches the caller instead of becoming an error status.
		var node = (IConfigurationNode)configNode;
		var referenceNode = (IConfigurationReferenceNode)configNode;

		var menuProvider = new DefaultMenuProvider( node.ConfigurationManager
												  , node.WorkspaceHandle
												  , referenceNode.ConfigurationReference.Identifier
												  , logger_
												  );

		var blockRef = (BlockReference)referenceNode.ConfigurationReference;
		var blockType = blockRef.BlockType;
		var profile = blockRef.ProfileNumber;

		// The whole menu tree is added beneath this root, and the root is what the caller
		// receives.
		var blockMenuRootUid = UidLayoutFactory.CreateRoot();

		var readInfo = new AttributeReadInfo();

		try
		{
			var menu = blockManagement_.GetDefaultMenu( blockType
													  , profile
													  , callContext
													  , menuProvider
													  );

			CreateBlockMenus( blockMenuRootUid
							, menu
							, callContext
							, configNode
							, protocol
							, ref readInfo
							);
		}
		catch ( Exception e )
		{
			// UnspecifiedFailure is the fallback status; a StatusException replaces it with the
			// status it carries, for example one thrown from GenerateBlockContainer.
			var unhandledStatus = new Status( StatusCodes.InformationModelStatus.UnspecifiedFailure, default( StatusType ), false );

			if ( e is StatusException exception )
			{
				unhandledStatus = exception.Status;
			}

			var logEntry = new LogEntry( "Unhandled exception generating Default Block Menu UID."
									   , new List<string> { "General", "Information Model" }
									   , null
									   , TraceEventType.Error
									   );

			logEntry.ExtendedProperties.Add( "Exception", e );
			logEntry.ExtendedProperties.Add( "Status",    unhandledStatus );

			logger_.Log( logEntry );

			// A fresh root drops every child already added before the failure, so the caller sees
			// only the error status and never a half-built menu.
			blockMenuRootUid = UidLayoutFactory.CreateRoot();

			statusXmlFactory_.AddStatus( blockMenuRootUid
									   , "ElementStatus"
									   , unhandledStatus
									   );

			// Reset as well, so reads recorded by the partial build are not reported with the
			// error result.
			readInfo = new AttributeReadInfo();
		}

		return new AttributeValueBox( blockMenuRootUid, readInfo );
	}

	/// <summary>
	/// Builds the fixed skeleton used for every menu and container: Review false, Visibility true,
	/// the given validity and label, a Help element marked Success, an empty Items list, the six
	/// action lists, and a Bookmark marked ParsingError. Callers then locate children by name and
	/// may overwrite the Validity, Label and Help values.
	/// </summary>
	private XElement CreateMenuElement( MenuStyleEnum style
									  , string        label
									  , bool          validity
									  )
	{
		var tag = menuStyleTagMap_[style];

		var menuRoot = new XElement( tag );

		menuRoot.Add( new XElement( "Review", Constants.UidXml.BoolFalse ) );

		var validityValue = validity
								? Constants.True
								: Constants.False;

		var validityRoot = new XElement( "Validity", validityValue );

		menuRoot.Add( validityRoot );
		menuRoot.Add( new XElement( "Visibility", Constants.True ) );
		menuRoot.Add( new XElement( "Label", label ) );
		var helpRoot = new XElement( "Help" );

		menuRoot.Add( helpRoot );
		statusXmlFactory_.AddStatus( helpRoot, "AttributeStatus", new Status( StatusCodes.CommonStatus.Success, default( StatusType ), false ) );
		menuRoot.Add( new XElement( "Items" ) );
		menuRoot.Add( new XElement( "PreEditActions" ) );
		menuRoot.Add( new XElement( "PostEditActions" ) );
		menuRoot.Add( new XElement( "PreReadActions" ) );
		menuRoot.Add( new XElement( "PostReadActions" ) );
		menuRoot.Add( new XElement( "PreWriteActions" ) );
		menuRoot.Add( new XElement( "PostWriteActions" ) );

		var bookmarkRoot = new XElement( "Bookmark" );

		menuRoot.Add( bookmarkRoot );
		statusXmlFactory_.AddStatus( bookmarkRoot, "AttributeStatus", new Status( StatusCodes.InformationModelStatus.ParsingError, default( StatusType ), false ) );

		return menuRoot;
	}

	/// <summary>
	/// Adds one menu element for the given menu, then dispatches each item into its Items list. A
	/// nested BlockMenu recurses, so menu nesting becomes element nesting. Types are compared
	/// exactly, so an item whose runtime type is a subclass of one of these types falls to the
	/// final branch and is only logged.
	/// </summary>
	private void CreateBlockMenus( XElement              menuRootElement
								 , BlockMenu             menu
								 , CallContext           callContext
								 , ConfigNodeAdapter            configNode
								 , IProtocol             protocol
								 , ref AttributeReadInfo readInfo
								 )
	{
		var root = CreateMenuElement( menu.MenuStyle, menu.Label, true );

		menuRootElement.Add( root );

		var itemListElement = root.Element( "Items" );

		foreach ( var item in menu.Items )
		{
			var itemType = item.GetType();

			if ( itemType == typeof ( BlockMenu ) )
			{
				CreateBlockMenus( itemListElement, (BlockMenu)item, callContext, configNode, protocol, ref readInfo );
			}
			else if ( itemType == typeof ( Variable ) )
			{
				GenerateDataItems( itemListElement, (Variable)item, callContext, configNode, protocol, ref readInfo );
			}
			else if ( itemType == typeof ( BlockArray ) )
			{
				// Arrays and Record/List containers differ only in that an array stops at its
				// first local-class variable (see GenerateBlockArray).
				GenerateBlockArray( itemListElement, (VariableContainer)item, callContext, configNode, protocol, ref readInfo );
			}
			else if ( itemType == typeof ( Record ) || itemType == typeof ( BlockList ) )
			{
				GenerateBlockMenu( itemListElement, (VariableContainer)item, callContext, configNode, protocol, ref readInfo );
			}
			else if ( itemType == typeof ( BlockAction ) )
			{
				GenerateBlockAction( itemListElement, (BlockAction)item, callContext, configNode, protocol, ref readInfo );
			}
			else
			{
				// Unknown items are skipped after logging; the remaining items are still
				// processed.
				var entry = new LogEntry( $"Unknown type found from BlockManagement {itemType}"
										, new List<string> { "General", "Information Model" }
										, null
										, TraceEventType.Error
										);

				logger_.Log( entry );
			}
		}
	}

	/// <summary>
	/// Writes the container's group element, then every variable, all as siblings under the same
	/// parent; variables do not go inside the group's own Items element.
	/// </summary>
	private void GenerateBlockMenu( XElement              parent
								  , VariableContainer     block
								  , CallContext           callContext
								  , ConfigNodeAdapter            configNode
								  , IProtocol             protocol
								  , ref AttributeReadInfo readInfo
								  )
	{
		GenerateBlockContainer( parent, block, callContext, configNode, ref readInfo );

		foreach ( var item in block.Variables )
		{
			GenerateDataItems( parent, item, callContext, configNode, protocol, ref readInfo );
		}
	}

	/// <summary>
	/// Like GenerateBlockMenu, but stops at the first variable that GenerateDataItems rejects as
	/// local class. Example: variables A, B (local), C produce only A's element; C is never
	/// visited.
	/// </summary>
	private void GenerateBlockArray( XElement              parent
								   , VariableContainer     block
								   , CallContext           callContext
								   , ConfigNodeAdapter            configNode
								   , IProtocol             protocol
								   , ref AttributeReadInfo readInfo
								   )
	{
		GenerateBlockContainer( parent, block, callContext, configNode, ref readInfo );

		foreach ( var item in block.Variables )
		{
			if ( !GenerateDataItems( parent, item, callContext, configNode, protocol, ref readInfo ) )
			{
				return;
			}
		}
	}

	/// <summary>
	/// Adds a Group element carrying the container's label, help and validity. It writes nothing
	/// when the container is excluded from layout or fails the validity rule, yet the callers still
	/// write its variables in both cases.
	/// </summary>
	private void GenerateBlockContainer( XElement              parent
									   , VariableContainer     block
									   , CallContext           callContext
									   , ConfigNodeAdapter            configNode
									   , ref AttributeReadInfo readInfo
									   )
	{
		if ( !block.IncludeInLayout )
		{
			return;
		}

		var reference = (Reference)block.State;

		// Validity is recorded before the read, so it is reported even when the read fails or the
		// container ends up hidden.
		readInfo.Add( new AttributeFailure( AttributeNameEnum.Validity, reference.Identifier ) );

		var attributeSpecifiers = new List<AttributeSpecifier>
		                          {
			                          new AttributeSpecifier( AttributeNameEnum.Label ),
			                          new AttributeSpecifier( AttributeNameEnum.Help ),
			                          new AttributeSpecifier( AttributeNameEnum.Validity )
		                          };

		var node = (IConfigurationNode)configNode;

		var blockAttributes = ConfigurationSynchronousWrapper.GetAttributes( node.ConfigurationManager
																		   , reference
																		   , node.WorkspaceHandle
																		   , attributeSpecifiers
																		   , callContext
																		   );

		// When the combined read fails, the group is still added, but its Validity, Label and Help
		// are empty and each carries the failure status.
		if ( !blockAttributes.Status.IsSuccessful )
		{
			var failedContainer = CreateMenuElement( MenuStyleEnum.Group, "", true );

			var validityRoot = failedContainer.Element( "Validity" );
			validityRoot.Value = "";
			statusXmlFactory_.AddStatus( validityRoot, "AttributeStatus", blockAttributes.Status );

			var labelRoot = failedContainer.Element( "Label" );
			labelRoot.Value = "";
			statusXmlFactory_.AddStatus( labelRoot, "AttributeStatus", blockAttributes.Status );

			var helpRoot = failedContainer.Element( "Help" );
			helpRoot.Value = "";
			statusXmlFactory_.AddStatus( helpRoot, "AttributeStatus", blockAttributes.Status );

			parent.Add( failedContainer );

			if ( failedContainer.Element( "Items" ) == null )
			{
				throw new StatusException( new Status( StatusCodes.InformationModelStatus.UnspecifiedFailure, default( StatusType ), false ) );
			}

			return;
		}

		// The rule is asked about a menu item with an empty name; its answer decides whether
		// invalid containers are still shown.
		var addInvalidItems = validityRule_.ShouldAddInvalidItems( new DdMenu( "" ) );

		// Single throws unless exactly one result exists for the attribute; that exception ends
		// the whole build in ResolveProtocol's catch.
		var validity = blockAttributes.AttributeResults.Single( ar => ar.AttributeName == AttributeNameEnum.Validity );
		var label = blockAttributes.AttributeResults.Single( ar => ar.AttributeName == AttributeNameEnum.Label );
		var help = blockAttributes.AttributeResults.Single( ar => ar.AttributeName == AttributeNameEnum.Help );

		// The container is shown if the rule keeps invalid items, if validity could not be read,
		// or if validity is true. Example: the rule says no and validity reads false, so the
		// method returns and Label and Help are never recorded.
		var showContainer = addInvalidItems || !validity.Status.IsSuccessful || (bool)validity.Value;

		if ( !showContainer )
		{
			return;
		}

		// Label and Help count as read only for containers that are actually shown.
		readInfo.Add( new AttributeFailure( AttributeNameEnum.Label, reference.Identifier ) );
		readInfo.Add( new AttributeFailure( AttributeNameEnum.Help,  reference.Identifier ) );

		var menuContainer = CreateMenuElement( MenuStyleEnum.Group, "", true );
		ApplyContainerAttributes( menuContainer, validity, label, help );
		parent.Add( menuContainer );

		if ( menuContainer.Element( "Items" ) == null )
		{
			throw new StatusException( new Status( StatusCodes.InformationModelStatus.UnspecifiedFailure, default( StatusType ), false ) );
		}
	}

	/// <summary>
	/// For each of the three attributes, a successful result sets the element's value; a failed one
	/// leaves it empty and attaches the result's status. Validity is written from the bool's
	/// ToString.
	/// </summary>
	private void ApplyContainerAttributes( XElement        menuContainer
										 , AttributeResult validity
										 , AttributeResult label
										 , AttributeResult help
										 )
	{
		var validityRoot = menuContainer.Element( "Validity" );

		if ( validity.Status.IsSuccessful )
		{
			validityRoot.Value = ( (bool)validity.Value ).ToString();
		}
		else
		{
			validityRoot.Value = "";
			statusXmlFactory_.AddStatus( validityRoot, "AttributeStatus", validity.Status );
		}

		var labelRoot = menuContainer.Element( "Label" );

		if ( label.Status.IsSuccessful )
		{
			labelRoot.Value = (string)label.Value;
		}
		else
		{
			labelRoot.Value = "";
			statusXmlFactory_.AddStatus( labelRoot, "AttributeStatus", label.Status );
		}

		var helpRoot = menuContainer.Element( "Help" );

		if ( help.Status.IsSuccessful )
		{
			helpRoot.Value = (string)help.Value;
		}
		else
		{
			helpRoot.Value = "";
			statusXmlFactory_.AddStatus( helpRoot, "AttributeStatus", help.Status );
		}
	}

	/// <summary>
	/// Reads the variable's Class attribute. A local-class variable writes nothing and returns
	/// false, which GenerateBlockArray uses to stop. Any other variable is written by the element
	/// writer chosen for its DdItem and returns true.
	/// </summary>
	private bool GenerateDataItems( XElement              parent
								  , Variable              variable
								  , CallContext           callContext
								  , ConfigNodeAdapter            configNode
								  , IProtocol             protocol
								  , ref AttributeReadInfo readInfo
								  )
	{
		var attributeSpecifiers = new List<AttributeSpecifier> { new AttributeSpecifier( AttributeNameEnum.Class ) };

		var node = (IConfigurationNode)configNode;
		var reference = (Reference)variable.State;

		var attributeResults = ConfigurationSynchronousWrapper.GetAttributes( node.ConfigurationManager
																			, reference
																			, node.WorkspaceHandle
																			, attributeSpecifiers
																			, callContext
																			).AttributeResults;

		// The read's status is not checked here; when no Class result is present, Single throws
		// and the whole build falls back to the error root.
		if ( ( (ClassEnum)attributeResults.Single( ar => ar.AttributeName == AttributeNameEnum.Class ).Value ).IsClassLocal() )
		{
			return false;
		}

		var nodeContext = new NodeContext( configNode, callContext, protocol );

		// The same parent is passed as both element arguments, so the writer places its output
		// directly in the current Items list.
		elementWriterFactory_.GetDdElementWriter( reference.DdItem ).WriteElement( parent, parent, reference, nodeContext, ref readInfo );

		return true;
	}

	/// <summary>
	/// Unlike data items, actions get no Class check; each action is always handed to the writer
	/// for its DdItem.
	/// </summary>
	private void GenerateBlockAction( XElement              parent
									, BlockAction           action
									, CallContext           callContext
									, ConfigNodeAdapter            configNode
									, IProtocol             protocol
									, ref AttributeReadInfo readInfo
									)
	{
		var nodeContext = new NodeContext( configNode, callContext, protocol );

		var reference = (Reference)action.State;

		elementWriterFactory_.GetDdElementWriter( reference.DdItem ).WriteElement( parent, parent, reference, nodeContext, ref readInfo );
	}

	private readonly IStatusXmlFactory                 statusXmlFactory_;
	private readonly IValidityRule                     validityRule_;
	private readonly IBlockManagement                  blockManagement_;
	private readonly ILogger                           logger_;
	private readonly IDdElementWriterFactory           elementWriterFactory_;
	/// <summary>
	/// Filled once in the constructor and only read afterwards, by CreateMenuElement.
	/// </summary>
	private readonly Dictionary<MenuStyleEnum, string> menuStyleTagMap_;
}
