using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    /// <summary>
    /// Base of every node in the information model's address space. The node's identity comes from
    /// its NodeData; its references come from the reference providers of its reference provider
    /// manager (each target node is built through the node builder), and its attributes from the
    /// attribute providers of its attribute provider manager.
    /// </summary>
    public abstract class BaseNode : INode
    {
        /// <summary>
        /// Builds the target nodes of this node's references.
        /// </summary>
        protected readonly INodeBuilder nodeBuilder;

        /// <summary>
        /// References already made from this node; guarded by locking the list itself.
        /// </summary>
        protected readonly List<Reference> referenceList = new List<Reference>();

        private readonly IReferenceProviderManager referenceProviderManager;

        private readonly IAttributeProviderManager attributeProviderManager;

        private readonly object stateLock = new object();

        private bool deleted;

        private bool locked;

        protected BaseNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager)
        {
            NodeId = nodeData.NodeId;
            BrowseName = nodeData.BrowseName;
            BrowsePath = nodeData.BrowsePath;
            TypeDefinition = nodeData.TypeDefinition;
            this.nodeBuilder = nodeBuilder;
            this.referenceProviderManager = referenceProviderManager;
            this.attributeProviderManager = attributeProviderManager;
        }

        public NodeId NodeId { get; private set; }

        public string BrowseName { get; private set; }

        public string BrowsePath { get; private set; }

        public BaseObjectType TypeDefinition { get; private set; }

        public event EventHandler<ValueEventArgs<INode>> NodeDeleted;

        /// <summary>
        /// The reference provider manager that gives the reference infos from this node to its
        /// children.
        /// </summary>
        public IReferenceProviderManager ReferenceService()
        {
            return referenceProviderManager;
        }

        /// <summary>
        /// The attribute provider manager that serves this node's reads, writes and subscriptions.
        /// </summary>
        public IAttributeProviderManager AttributeService()
        {
            return attributeProviderManager;
        }

        public void NotifyDelete()
        {
            NodeDeleted?.Invoke(this, new ValueEventArgs<INode>(this));
        }

        public void SetDeleted()
        {
            lock (stateLock)
            {
                deleted = true;
            }
        }

        public bool IsDeleted()
        {
            lock (stateLock)
            {
                return deleted;
            }
        }

        public void Lock(CallContext callContext)
        {
            lock (stateLock)
            {
                locked = true;
            }
        }

        public virtual void Unlock(CallContext callContext)
        {
            lock (stateLock)
            {
                locked = false;
            }
        }

        public bool IsLocked()
        {
            lock (stateLock)
            {
                return locked;
            }
        }

        public void SetLocked(bool value)
        {
            lock (stateLock)
            {
                locked = value;
            }
        }

        /// <summary>
        /// Builds the reference's target node and adds the reference unless one with its id exists.
        /// </summary>
        public IReference InsertReference(ReferenceInfo referenceInfo)
        {
            INode targetNode = nodeBuilder.CreateNode(referenceInfo.NodeInfo, this);
            return GetOrCreateReference(targetNode, referenceInfo, referenceInfo.NodeInfo.BrowseName, null);
        }

        /// <summary>
        /// Asks the reference providers for the reference to the child of that browse name, builds
        /// the child node and returns the reference to it; throws StatusException when no provider
        /// knows the name.
        /// </summary>
        public virtual Reference GetReference(string browseName, CallContext callContext)
        {
            ReferenceInfo referenceInfo = referenceProviderManager.GetReferenceInfo(this, browseName, callContext);
            INode targetNode = nodeBuilder.CreateNode(referenceInfo.NodeInfo, this);
            return GetOrCreateReference(targetNode, referenceInfo, browseName, callContext);
        }

        /// <summary>
        /// Every reference the providers give through the filter, one per reference id, each with
        /// its target node built.
        /// </summary>
        public virtual IEnumerable<Reference> GetAllReferences(CallContext callContext, IFilter filter)
        {
            List<Reference> references = new List<Reference>();

            foreach (ReferenceInfo referenceInfo in referenceProviderManager.GetAllReferenceInfos(this, callContext, filter))
            {
                INode targetNode = nodeBuilder.CreateNode(referenceInfo.NodeInfo, this);
                Reference reference = GetOrCreateReference(targetNode, referenceInfo, referenceInfo.NodeInfo.BrowseName, callContext);

                if (!references.Exists(r => r.Id == reference.Id))
                {
                    references.Add(reference);
                }
            }

            return references;
        }

        public IEnumerable<Reference> GetExistingReferences()
        {
            lock (referenceList)
            {
                return referenceList.ToArray();
            }
        }

        /// <summary>
        /// Removes the references whose target has that browse name.
        /// </summary>
        public void RemoveReference(string browseName)
        {
            lock (referenceList)
            {
                referenceList.RemoveAll(r => r.Target != null && r.Target.BrowseName == browseName);
            }
        }

        /// <summary>
        /// Removes the reference whose id is that name.
        /// </summary>
        public void RemoveReferenceByName(string browseName)
        {
            lock (referenceList)
            {
                referenceList.RemoveAll(r => r.Id == browseName);
            }
        }

        public void RemoveAllReferences()
        {
            lock (referenceList)
            {
                referenceList.Clear();
            }
        }

        /// <summary>
        /// Returns the reference with the reference info's id, adding one to the target node when
        /// there is none yet.
        /// </summary>
        protected virtual Reference GetOrCreateReference(INode node, ReferenceInfo referenceInfo, string key, CallContext callContext)
        {
            lock (referenceList)
            {
                Reference reference = referenceList.Find(r => r.Id == referenceInfo.Id);
                if (reference == null)
                {
                    reference = new Reference
                    {
                        Source = NodeId,
                        Target = new Node
                        {
                            NodeId = node.NodeId,
                            BrowseName = node.BrowseName,
                            BrowsePath = node.BrowsePath,
                            TypeDefinition = node.TypeDefinition
                        },
                        Type = referenceInfo.ReferenceType,
                        Id = referenceInfo.Id
                    };
                    AddReference(reference);
                }

                return reference;
            }
        }

        protected void AddReference(Reference reference)
        {
            lock (referenceList)
            {
                referenceList.Add(reference);
            }
        }

        public IAsyncResult BeginRead(IEnumerable<string> attributeNames, SystemId id, CallContext callContext, AsyncCallback callback, object state)
        {
            return attributeProviderManager.BeginReadAttributes(this, attributeNames, id, callContext, callback, state);
        }

        public virtual IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult)
        {
            return attributeProviderManager.EndReadAttributes(asyncResult);
        }

        public IAsyncResult BeginReadAll(SystemId id, CallContext callContext, AsyncCallback callback, object state)
        {
            return attributeProviderManager.BeginReadAllAttributes(this, id, callContext, callback, state);
        }

        public virtual IEnumerable<AttributeReadResult> EndReadAll(IAsyncResult asyncResult)
        {
            return attributeProviderManager.EndReadAllAttributes(asyncResult);
        }

        public IAsyncResult BeginWrite(string attribute, object attributeValue, CallContext callContext, AsyncCallback callback, object state)
        {
            return attributeProviderManager.BeginWriteAttribute(this, attribute, attributeValue, callContext, callback, state);
        }

        public AttributeWriteResult EndWrite(IAsyncResult asyncResult)
        {
            return attributeProviderManager.EndWriteAttribute(asyncResult);
        }

        public IAsyncResult BeginSubscribe(NodeConfiguration subscribeSpecifier, AsyncCallback callback, object state)
        {
            return attributeProviderManager.BeginSubscribe(this, subscribeSpecifier, callback, state);
        }

        public StatusEntry EndSubscribe(IAsyncResult asyncResult)
        {
            return attributeProviderManager.EndSubscribe(asyncResult);
        }

        public IAsyncResult BeginUnsubscribe(string attributeName, OperationState unsubscribeSpecifier, CallContext callContext, AsyncCallback callback, object state)
        {
            return attributeProviderManager.BeginUnsubscribe(this, attributeName, unsubscribeSpecifier, callContext, callback, state);
        }

        public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
        {
            return attributeProviderManager.EndUnsubscribe(asyncResult);
        }

        public Status WriteAttributeSync(SystemId systemId, string attributeName, object value, CallContext callContext)
        {
            return attributeProviderManager.WriteAttributeSync(systemId, this, attributeName, value, callContext);
        }
    }
}
