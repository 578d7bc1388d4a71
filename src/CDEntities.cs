/*
 * Plain data holders: a reason code for leaving a contact, a skillset record carrying its agents,
 * and an agent record compared by value. The properties only store and return their backing
 * fields.
 */
using System.Runtime.CompilerServices;

namespace CustomDesktop
{
    public class CDEntities
    {
        /// <summary>
        /// Explicit values 0 to 4 fix each reason's integer, so casts and stored numbers do not
        /// shift if members are reordered.
        /// </summary>
        public enum leaveReason
        {
            CLOSING_CONTACT = 0,
            BLIND_TRANSFER = 1,
            AGENT_CONSULT = 2,
            AGENT_TRANSFER = 3,
            ERROR = 4,
        }

        public class CDContactCentreSkillset
        {
            /// <summary>
            /// The setter stores the array reference as given, so the caller and this object share
            /// one array instance.
            /// </summary>
            private CDContactCenterAgent[] _agents;
            public CDContactCenterAgent[] agents
            {
                get { return _agents; }
                set
                {
                    _agents = value;                                        
                }
            }

            private long _ccmsID;
            public long ccmsID
            {
                get { return _ccmsID; }
                set
                {
                    _ccmsID = value;
                }
            }

            private long _ID;
            public long ID
            {
                get { return _ID; }
                set
                {
                    _ID = value;
                }
            }

            private string _name;
            public string name
            {
                get { return _name; }
                set
                {
                    _name = value;
                }
            }

            private string _routepoint;
            public string routepoint
            {
                get { return _routepoint; }
                set
                {
                    _routepoint = value;
                }
            }

        }

        public class CDContactCenterAgent
        {
            private int _ID;
            public int ID
            {
                get { return _ID; }
                set
                {
                    _ID = value;
                }
            }

            private string _logonID;
            public string logonID
            {
                get { return _logonID; }
                set
                {
                    _logonID = value;
                }
            }

            private string _name;
            public string name
            {
                get { return _name; }
                set
                {
                    _name = value;
                }
            }
            /// <summary>
            /// Equal only when the other object is a CDContactCenterAgent with the same ID, logonID
            /// and name. String == compares contents, so two null names match. Null or another type
            /// gives false. Example: agents built separately with ID 7, logonID "a1" and name "Ann"
            /// are equal.
            /// </summary>
            public override bool Equals(object value)
            {
                CDContactCenterAgent agentToCompare = value as CDContactCenterAgent;
                if (agentToCompare != null && this.ID == agentToCompare.ID && this.logonID == agentToCompare.logonID && this.name == agentToCompare.name)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
