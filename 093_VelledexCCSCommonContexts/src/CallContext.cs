/*
 * Bundles a caller's user context, language name and maximum age with a stack of trace ids, and
 * the two subclasses fill in a fixed language and age. The trace ids are guarded by m_Lock: Push
 * adds to the end, Pop removes from the end, and GetTraceIds and ToString read them under the same
 * lock. Equality compares only the user context and the language name, so contexts with different
 * ages or trace ids can be equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Common.Contexts
{
    public class CallContext: IEquatable<CallContext>
    {
        /// <summary>
        /// A null user context or an empty language name throws before any state is set, and a null
        /// traceIds list throws from the List constructor.
        /// </summary>
        public CallContext( IUserContext userContext, string languageName, uint maxAge, List<string> traceIds )
        {
            if( userContext == null )
            {
                throw new ArgumentNullException( "userContext", "UserContext cannot be null" );
            }
            else
            {
                UserContext = userContext;
            }

            if( string.IsNullOrEmpty( languageName ) )
            {
                throw new ArgumentNullException( "languageName", "Language Name cannot be null or empty" );
            }
            else
            {
                LanguageName = languageName;
            }

            MaxAge = maxAge;
            // Copying the caller's list keeps later changes to that list out of this context.
            m_TraceIds = new List<string>( traceIds );
        }

        public List<string> GetTraceIds()
        {
            List<string> snapshot;

            lock( m_Lock )
            {
                // Returns a copy so callers can enumerate it while other threads push or pop.
                snapshot = m_TraceIds.ToList();
            }

            return snapshot;
        }

        public void Push( string traceId )
        {
            lock( m_Lock )
            {
                m_TraceIds.Add( traceId );
            }
        }

        public void Pop()
        {
            lock( m_Lock )
            {
                // Popping an empty stack does nothing rather than throwing.
                if( m_TraceIds.Count > 0 )
                {
                    m_TraceIds.RemoveAt( m_TraceIds.Count - 1 );
                }
            }
        }

        /// <summary>
        /// Wraps the single trace id in a one-element list, so a null id is stored as a null entry.
        /// </summary>
        public CallContext( IUserContext    userContext,
                            string          languageName,
                            uint            maxAge,
                            string          traceId ):
            this( userContext, languageName, maxAge, new List<string>() { traceId } )
        { }

        public void SetMaxAge( uint age )
        {
            MaxAge = age;
        }

        /// <summary>
        /// IUserContext Property
        /// </summary>
        public IUserContext UserContext
        {
            get { return m_UserContext; }
            private set { m_UserContext = value; }
        }

        /// <summary>
        /// LanguageName field.
        /// </summary>
        public string LanguageName
        {
            get { return m_LanguageName ;}
            private set { m_LanguageName= value;}
        }

        /// <summary>
        /// MaxAge field.
        /// </summary>
        public uint MaxAge
        {
            get { return m_MaxAge;}
            private set { m_MaxAge = value;}
        }

        public override string ToString()
        {
            string text;
            // Example: trace ids "a" and "b", language "de" and age 5 give "[a,b] - [de, 5]".
            lock( m_Lock )
            {
                string joinedTracingIds = string.Join(",", m_TraceIds);
                text = string.Format("[{0}] - [{1}, {2}]", joinedTracingIds, LanguageName, MaxAge);
            }

            return text;
        }


        public bool Equals(CallContext other)
        {
            bool isEqual = false;
            if(other != null)
            {
                // The user context decides its own match, while the language match ignores case
                // under the current culture, so "EN" equals "en".
                if( UserContext.IsEqual( other.UserContext ) &&
                    LanguageName.Equals( other.LanguageName , StringComparison.CurrentCultureIgnoreCase) )
                {
                       isEqual = true;
                }
            }
            return isEqual;
        }

        IUserContext m_UserContext ;
        string       m_LanguageName;
        uint         m_MaxAge;
        List<string> m_TraceIds;
        private object m_Lock = new object();
    }

    public class DefaultCallContext: CallContext
    {
        /// <summary>
        /// DefaultCallContext and CommCallContext both use these two values.
        /// </summary>
        public static readonly string DefaultLanguage = "|en|";
        public static readonly uint   MaxAgeConstant  = 2147483647u;

        /// <summary>
        /// A fresh GUID follows the reason, so two defaults with the same reason still get distinct
        /// trace ids, such as "Default:[startup]:" plus the GUID.
        /// </summary>
        public DefaultCallContext( IUserContext userContext, string reason ):
            base( userContext, 
                DefaultLanguage,
                MaxAgeConstant,
                new List<string>() 
                    { string.Format( "Default:[{0}]:{1}",reason, Guid.NewGuid())}) 
        { }
    }

    public class CommCallContext: CallContext
    {
        /// <summary>
        /// Takes the caller's trace ids, which the base constructor copies.
        /// </summary>
        public CommCallContext( IUserContext userContext, List<string> traceIds ):
            base( userContext,
                DefaultCallContext.DefaultLanguage,
                DefaultCallContext.MaxAgeConstant,
                traceIds)
        { }
    }
}
