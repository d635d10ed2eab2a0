using Sfs2X.Entities.Data;
using System.Collections.Generic;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities;


/// <summary>
/// Class BuddyMessage.
/// </summary>
public class BuddyMessage
{
    /// <summary>
    /// The has new message
    /// </summary>
    public bool hasNewMessage = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="BuddyMessage"/> class.
    /// </summary>
    public BuddyMessage()
    {
        Messages = new List<BuddyMessageEntiy>();
    }

    /// <summary>
    /// Gets or sets the messages.
    /// </summary>
    /// <value>The messages.</value>
    public List<BuddyMessageEntiy> Messages { get; set; }
}
