// Replacement for the SmartFox 2X client API (Sfs2X): a buddy of the client's buddy list, filled by the network
// half from what the server says, written for this project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// IsOnline is a plain flag that starts false until someone sets it; in Sfs2X it is read from a
    /// reserved online buddy variable.
    /// </summary>
    public class SFSBuddy : Buddy
    {
        private readonly string name;
        private readonly Dictionary<string, BuddyVariable> variables = new Dictionary<string, BuddyVariable>();

        public SFSBuddy(int id, string name)
            : this(id, name, false, false)
        {
        }

        public SFSBuddy(int id, string name, bool isBlocked, bool isTemp)
        {
            Id = id;
            this.name = name;
            IsBlocked = isBlocked;
            IsTemp = isTemp;
        }

        public int Id { get; set; }

        public string Name
        {
            get { return name; }
        }

        public bool IsOnline { get; set; }
        public bool IsBlocked { get; set; }
        public bool IsTemp { get; set; }

        public BuddyVariable GetVariable(string varName)
        {
            BuddyVariable variable;
            if (varName != null && variables.TryGetValue(varName, out variable))
            {
                return variable;
            }
            return null;
        }

        public List<BuddyVariable> GetVariables()
        {
            return new List<BuddyVariable>(variables.Values);
        }

        public bool ContainsVariable(string varName)
        {
            return varName != null && variables.ContainsKey(varName);
        }

        /// <summary>Sets the variable; a variable whose value is null removes it.</summary>
        public void SetVariable(BuddyVariable buddyVariable)
        {
            if (buddyVariable == null)
            {
                return;
            }
            if (buddyVariable.IsNull())
            {
                variables.Remove(buddyVariable.Name);
            }
            else
            {
                variables[buddyVariable.Name] = buddyVariable;
            }
        }

        public void SetVariables(IEnumerable<BuddyVariable> buddyVariables)
        {
            foreach (BuddyVariable buddyVariable in buddyVariables)
            {
                SetVariable(buddyVariable);
            }
        }

        public void RemoveVariable(string varName)
        {
            if (varName != null)
            {
                variables.Remove(varName);
            }
        }

        public override string ToString()
        {
            return "[Buddy: " + name + ", Id: " + Id + ", online: " + IsOnline + "]";
        }
    }
}
