// Replacement for the SmartFox 2X client API (Sfs2X): the client's buddy list, filled by the network half from
// what the server says (BUDDY_LIST_INIT, BUDDY_ADD, BUDDY_REMOVE...), written for this project's callers.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities.Managers
{
    /// <summary>
    /// Keeps the buddy list and the client's own buddy variables in memory, and MyOnlineState is a
    /// plain flag that starts true; in Sfs2X the online state is read from a reserved buddy
    /// variable instead.
    /// </summary>
    public class SFSBuddyManager : IBuddyManager
    {
        private readonly List<Buddy> buddies = new List<Buddy>();
        private readonly Dictionary<string, BuddyVariable> myVariables = new Dictionary<string, BuddyVariable>();

        public SFSBuddyManager()
        {
            MyOnlineState = true;
        }

        public bool Inited { get; set; }

        public bool MyOnlineState { get; set; }

        public List<Buddy> BuddyList
        {
            get { return new List<Buddy>(buddies); }
        }

        public List<Buddy> OnlineBuddies
        {
            get { return buddies.FindAll(b => b.IsOnline); }
        }

        public bool ContainsBuddy(string name)
        {
            return GetBuddyByName(name) != null;
        }

        public Buddy GetBuddyById(int id)
        {
            return buddies.Find(b => b.Id == id);
        }

        public Buddy GetBuddyByName(string name)
        {
            return name == null ? null : buddies.Find(b => b.Name == name);
        }

        /// <summary>Adds the buddy (replacing one with the same name).</summary>
        public void AddBuddy(Buddy buddy)
        {
            if (buddy == null)
            {
                return;
            }
            int index = buddies.FindIndex(b => b.Name == buddy.Name);
            if (index >= 0)
            {
                buddies[index] = buddy;
            }
            else
            {
                buddies.Add(buddy);
            }
        }

        public Buddy RemoveBuddyById(int id)
        {
            Buddy buddy = GetBuddyById(id);
            if (buddy != null)
            {
                buddies.Remove(buddy);
            }
            return buddy;
        }

        public Buddy RemoveBuddyByName(string name)
        {
            Buddy buddy = GetBuddyByName(name);
            if (buddy != null)
            {
                buddies.Remove(buddy);
            }
            return buddy;
        }

        public void SetBuddies(IEnumerable<Buddy> list)
        {
            buddies.Clear();
            foreach (Buddy buddy in list)
            {
                AddBuddy(buddy);
            }
        }

        public List<BuddyVariable> MyVariables
        {
            get { return new List<BuddyVariable>(myVariables.Values); }
        }

        public BuddyVariable GetMyVariable(string varName)
        {
            BuddyVariable variable;
            if (varName != null && myVariables.TryGetValue(varName, out variable))
            {
                return variable;
            }
            return null;
        }

        public void SetMyVariable(BuddyVariable buddyVariable)
        {
            if (buddyVariable == null)
            {
                return;
            }
            if (buddyVariable.IsNull())
            {
                myVariables.Remove(buddyVariable.Name);
            }
            else
            {
                myVariables[buddyVariable.Name] = buddyVariable;
            }
        }

        public void SetMyVariables(IEnumerable<BuddyVariable> buddyVariables)
        {
            foreach (BuddyVariable buddyVariable in buddyVariables)
            {
                SetMyVariable(buddyVariable);
            }
        }

        public void ClearAll()
        {
            buddies.Clear();
            myVariables.Clear();
            Inited = false;
            MyOnlineState = true;
        }
    }
}
