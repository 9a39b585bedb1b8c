/*
 * Identifies an item by reference identifier, reference value and workspace, with value equality
 * and hashing over those three. SystemIdentity is carried and printed by ToString but ignored by
 * Equals and GetHashCode. It is also the only property that stays publicly settable after
 * construction.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

public class ItemIdentity
	: IEquatable<ItemIdentity>
{
	private SystemId systemId;

	private ReferenceIdentifier deviceReferenceIdentifier;

	private ReferenceValue ddlInvocation;

	private WorkspaceHandle workspaceHandle;

	public SystemId SystemIdentity
	{
		get
		{
			return systemId;
		}
		set
		{
			systemId = value;
		}
	}

	public ReferenceIdentifier Reference
	{
		get
		{
			return deviceReferenceIdentifier;
		}
		private set
		{
			deviceReferenceIdentifier = value;
		}
	}

	public ReferenceValue Value
	{
		get
		{
			return ddlInvocation;
		}
		private set
		{
			ddlInvocation = value;
		}
	}

	public WorkspaceHandle Workspace
	{
		get
		{
			return workspaceHandle;
		}
		private set
		{
			workspaceHandle = value;
		}
	}

	public ItemIdentity(SystemId systemIdentity, ReferenceIdentifier reference, ReferenceValue value, WorkspaceHandle workspace)
	{
		this.SystemIdentity = systemIdentity;
		this.Reference = reference;
		this.Value = value;
		this.Workspace = workspace;
	}

	public bool Equals(ItemIdentity other)
	{
		return IsEqual(this, other);
	}

	public override bool Equals(object other)
	{
		return Equals(other as ItemIdentity);
	}

	public override int GetHashCode()
	{
		// Value adds to the hash only when it is not equivalent to null. A value that IsEqual
		// treats like null therefore hashes the same as null itself, so equal identities keep
		// equal hashes.
		return (Reference == null ? 0 : Reference.GetHashCode()) ^ (ReferenceValue.AreNotEquivalent(Value, null) ? Value.GetHashCode() : 0) ^ Workspace.GetHashCode();
	}

	public static bool IsEqual(ItemIdentity first, ItemIdentity second)
	{
		if (ReferenceEquals(first, second))
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		// Two null references count as the same; otherwise the first reference's Equals decides.
		bool sameReference = first.Reference == null ? second.Reference == null : first.Reference.Equals(second.Reference);
		// Values are compared with AreEquivalent, so a null on either side is handled.
		return sameReference && ReferenceValue.AreEquivalent(first.Value, second.Value) && first.Workspace == second.Workspace;
	}

	public static bool IsNotEqual(ItemIdentity first, ItemIdentity second)
	{
		return !IsEqual(first, second);
	}

	public override string ToString()
	{
		return $"{SystemIdentity}:{Reference}:{Value}:{Workspace}";
	}
}
