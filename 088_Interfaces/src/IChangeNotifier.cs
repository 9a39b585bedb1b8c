/*
 * A node that lets listeners register and unregister for ItemCollections change events.
 */
using System;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IChangeNotifier:INode
{
	void AddChangeListener(EventHandler<ValueEventArgs<ItemCollections>> handler);

	void RemoveChangeListener(EventHandler<ValueEventArgs<ItemCollections>> handler);
}
