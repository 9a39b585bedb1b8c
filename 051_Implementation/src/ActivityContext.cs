/*
 * Holds the state one activity carries: the call context, a list of pending async results, the
 * owning action node, and a primary and a secondary action id. Only the call context is fixed once
 * constructed. The other four values are plain settable properties with no checks, so null passes
 * straight through.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;

public class ActivityContext
{

    private readonly CallContext _callContext;
    /// <summary>
    /// The list reference given to the constructor or setter is stored as is, so the caller and
    /// this context share the same list.
    /// </summary>
    private List<AsyncResult<ActionStatusHolder>> _asyncResults;
    private ActionNode _owner;
    private ActionId _primaryActionId;
    private ActionId _secondaryActionId;

    public CallContext CallContext 
    { 
        get 
        { 
            return _callContext; 
        } 
    }
    
    public List<AsyncResult<ActionStatusHolder>> AsyncResults
    { 
         get 
         { 
             return _asyncResults; 
         }
         set 
         { 
            _asyncResults = value; 
         } 
    }

    public ActionNode Owner 
    { 
        get 
        { 
            return _owner; 
        }
        set 
        { 
            _owner = value; 
        } 
    }

    public ActionId PrimaryActionId 
    { 
        get 
        { 
            return _primaryActionId; 
        }
        set 
        { 
            _primaryActionId = value; 
        } 
    }

    public ActionId SecondaryActionId 
    { 
        get 
        { 
            return _secondaryActionId; 
        }
        set 
        { 
            _secondaryActionId = value; 
        } 
    }

    public ActivityContext(CallContext callContext, List<AsyncResult<ActionStatusHolder>> asyncResults, ActionNode owner, ActionId primaryActionId, ActionId secondaryActionId)
    {
        _callContext = callContext;
        // Assigns through the property setters, which do no validation, so any argument (including
        // null) is kept unchanged.
        AsyncResults = asyncResults;
        Owner = owner;
        PrimaryActionId = primaryActionId;
        SecondaryActionId = secondaryActionId;
    }

}
