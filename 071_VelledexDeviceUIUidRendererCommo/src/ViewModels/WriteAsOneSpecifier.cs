/*
 * Bundles a parameter node with its value-change notification callback and a renderer behavior,
 * all given to the constructor. The node and callback must not be null and are then fixed by
 * private setters. RendererBehavior has a public setter, so it may be null or replaced later.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
	public class WriteAsOneSpecifier : IWriteAsOneSpecifier
	{
		private IParameterBase _uidNode;

		private IParameterValueChangeNotificationCallback _parameterChangeNotificationCallback;

		private IRendererBehavior _rendererBehavior;

		public IParameterBase UidNode
		{
			get
			{
				return _uidNode;
			}
			// Private, so the node cannot change after the constructor's null check has passed.
			private set
			{
				_uidNode = value;
			}
		}

		public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback
		{
			get
			{
				return _parameterChangeNotificationCallback;
			}
			private set
			{
				_parameterChangeNotificationCallback = value;
			}
		}

		public IRendererBehavior RendererBehavior
		{
			get
			{
				return _rendererBehavior;
			}
			set
			{
				_rendererBehavior = value;
			}
		}

		public WriteAsOneSpecifier(IParameterBase uidNode, IParameterValueChangeNotificationCallback parameterChangeNotificationCallback, IRendererBehavior rendererBehavior)
		{
			// Only the node and callback are required; a null rendererBehavior is stored as given.
			if (uidNode == null)
			{
				throw new ArgumentNullException("uidNode");
			}
			if (parameterChangeNotificationCallback == null)
			{
				throw new ArgumentNullException("parameterChangeNotificationCallback");
			}
			UidNode = uidNode;
			ParameterChangeNotificationCallback = parameterChangeNotificationCallback;
			RendererBehavior = rendererBehavior;
		}
	}
}
