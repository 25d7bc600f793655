/*
 * Reads and updates the signed-in account's conversations from the ConversationMember and
 * DirectMessage tables. Every conversation query goes through the private conversations helper.
 * That helper binds the current account as @p0, so the extra clause and arguments a caller passes
 * start at @p1. It then fills in the other members of each conversation. The unread count depends
 * on LastReadSequence, and UpdateLastReadMessage is what advances it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pulse.Backend
{
    /// <summary>
    /// The signed-in account's conversations (direct messages with other users).
    /// </summary>
    public partial class FeedService
    {
        /// <summary>
        /// Unread counts the messages in the conversation whose Sequence is past the member's
        /// LastReadSequence and that were posted by someone else, so a member's own messages never
        /// count as unread.
        /// </summary>
        private const string conversationColumns = "SELECT m.ConversationId, (SELECT COUNT(*) FROM DirectMessage d WHERE d.ConversationId = m.ConversationId " +
            "AND d.Sequence > m.LastReadSequence AND d.PostedById <> m.AccountId) AS Unread FROM ConversationMember m WHERE m.AccountId = @p0 ";

        public Conversation GetConversation(Guid conversationId)
        {
            // The clause is appended after the WHERE on the current account, so only a
            // conversation the caller belongs to is found; any other id gives no row and the
            // exception below.
            var conversation = conversations("AND m.ConversationId = @p1", conversationId).FirstOrDefault();
            if (conversation == null)
                throw new NotFoundPulseException();
            return conversation;
        }
        public IEnumerable<DirectMessage> ListDirectMessages(Guid conversationId)
        {
            // Messages come back in ascending Sequence order, and each author is resolved through
            // the account service, one lookup per message.
            return database.Query("SELECT * FROM DirectMessage WHERE ConversationId = @p0 ORDER BY Sequence", reader => new DirectMessage
            {
                Sequence = (long)reader["Sequence"],
                PostedBy = Pulse.Web.Backend.Current.Accounts.GetAccount(new Guid((string)reader["PostedById"])),
                PostedUtc = DateTime.SpecifyKind((DateTime)reader["PostedUtc"], DateTimeKind.Utc),
                Text = (string)reader["Text"]
            }, conversationId);
        }
        public void UpdateLastReadMessage(Conversation conversation, long sequence)
        {
            // The arguments bind in order: @p0 is the conversation, @p1 the signed-in account and
            // @p2 the new sequence, so only the caller's own membership row moves.
            database.Execute("UPDATE ConversationMember SET LastReadSequence = @p2 WHERE ConversationId = @p0 AND AccountId = @p1", conversation.Id, PulseContext.Current.SecurityContext.Account.Id, sequence);
        }
        public IEnumerable<Conversation> ListConversations(bool unreadOnly)
        {
            // Conversations are ordered by the highest message Sequence they hold, most recent
            // activity first.
            return conversations((unreadOnly ? "AND Unread > 0 " : "") + "ORDER BY (SELECT MAX(Sequence) FROM DirectMessage d WHERE d.ConversationId = m.ConversationId) DESC");
        }

        private List<Conversation> conversations(string clause, params object[] args)
        {
            var me = PulseContext.Current.SecurityContext.Account.Id;
            var list = database.Query(conversationColumns + clause, reader => new Conversation { Id = new Guid((string)reader["ConversationId"]), UnreadMessages = Convert.ToInt32(reader["Unread"]) },
                new object[] { me }.Concat(args).ToArray());
            // With is filled by a second query per conversation that leaves out the current
            // account; a conversation with three members has two accounts in With.
            foreach (var conversation in list)
                conversation.With = database.Query("SELECT AccountId FROM ConversationMember WHERE ConversationId = @p0 AND AccountId <> @p1", reader => Pulse.Web.Backend.Current.Accounts.GetAccount(new Guid(reader.GetString(0))), conversation.Id, me);
            return list;
        }
    }
}
