/*
 * Keeps one session's filters in a doubly linked list between fixed head and tail entries, with a
 * synchronized name-to-entry table for lookup by name. Inbound events (connect timeout, session
 * created, opened, closed, idle, message received or sent, exception caught) start at the head
 * entry and move toward the tail: a filter passes an event on by calling its own entry's
 * NextFilter, which hands it to the following entry through the matching CallNext helper. The tail
 * filter then delivers the event to the session handler. Writes and closes start at the tail and
 * move back through PrevEntry links to the head filter, which writes to the session. AddLast and
 * Clear lock the chain and call each filter's add or remove hooks around the list change.
 * Exceptions raised during dispatch restart as an exception-caught event from the head.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Filter;

using System.Diagnostics.Contracts;

namespace Com.Tornenor.Net.Filter.Impl
{
    /// <summary>
    /// 过滤链.
    /// </summary>
    public class FilterChain : IFilterChain
    {
        /// <summary>
        /// 过滤器链表头.
        /// </summary>
        private Entry head;

        /// <summary>
        /// 过滤器链表尾.
        /// </summary>
        private Entry tail;

        /// <summary>
        /// 过滤器名称与具体过滤器节点映射关系的哈希表.
        /// </summary>
        private Hashtable namedEntry;

        /// <summary>
        /// 构造方法.
        /// </summary>
        /// <param name="session">会话对象实例.</param>
        public FilterChain(ISession session)
        {
            // A chain is bound to one session, set only here, and every dispatch passes that
            // session along, so null is rejected up front.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            Session = session;
            // The synchronized wrapper makes single reads and writes of the table thread-safe for
            // lookups done outside the lock, while AddLast and Clear also lock the chain so that
            // their multi-step changes are not interleaved.
            namedEntry = Hashtable.Synchronized(new Hashtable());

            // Head and tail are sentinels that are never put into namedEntry, so name lookups and
            // Clear never see them, and the list walks below skip them by starting at
            // head.NextEntry and stopping at tail. The tail is created pointing back at head, and
            // head is then pointed forward, giving the empty chain head, tail.
            head = new Entry(this, null, null, "head", new HeadFilter());
            tail = new Entry(this, head, null, "tail", new TailFilter());
            head.NextEntry = tail;
        }

        public ISession Session
        {
            get;
            private set;
        }

        /// <summary>
        /// 获得过滤链中指定名称的过滤器节点.
        /// </summary>
        /// <param name="name">过滤器名称.</param>
        /// <returns>过滤器节点.如果该链中不存在指定名称的过滤器，则将返回 null.</returns>
        public IEntry GetEntry(string name)
        {
            // A Hashtable indexer throws on a null key, so a null name is answered with null here
            // instead.
            if (name == null)
            {
                return null;
            }

            // A missing key gives null from the indexer, and the as-cast also gives null if the
            // stored value is not an IEntry.
            IEntry e = namedEntry[name] as IEntry;
            if (e == null)
            {
                return null;
            }
            return e;
        }

        /// <summary>
        /// 获得过滤链中指定过滤器实例的过滤器节点.
        /// </summary>
        /// <param name="filter">过滤器实例.</param>
        /// <returns>过滤器节点.如果该链中不存在指定名称的过滤器，则将返回 null.</returns>
        public IEntry GetEntry(IFilter filter)
        {
            // Compares by reference and returns the first match walking from the head side, so a
            // filter instance added under two names is found only at its first position.
            for (Entry e = head.NextEntry; e != tail; e = e.NextEntry)
            {
                if (e.Filter == filter)
                {
                    return e;
                }
            }

            return null;
        }

        /// <summary>
        /// 获得过滤链中指定过滤器类型的过滤器节点.
        /// </summary>
        /// <param name="filterType">过滤器类型.</param>
        /// <returns>过滤器节点.如果该链中不存在指定名称的过滤器，则将返回 null.</returns>
        public IEntry GetEntry(Type filterType)
        {
            for (Entry e = head.NextEntry; e != tail; e = e.NextEntry)
            {
                // Matches the first entry, from the head side, whose filter's runtime type is
                // filterType itself or derives from or implements it, so asking for a base type or
                // interface can return a subclass filter.
                if (filterType.IsAssignableFrom(e.Filter.GetType()))
                {
                    return e;
                }
            }

            return null;
        }

        /// <summary>
        /// 获得过滤链中指定名称的过滤器.
        /// </summary>
        /// <param name="name">过滤器名称.</param>
        /// <returns>过滤器.如果该链中不存在指定名称的过滤器，则将返回 null.</returns>
        public IFilter GetFilter(string name)
        {
            IEntry e = GetEntry(name);
            if (e == null)
            {
                return null;
            }
            return e.Filter;
        }

        /// <summary>
        /// 获得过滤链中指定类型的过滤器.
        /// </summary>
        /// <param name="filterType">过滤器类型.</param>
        /// <returns>过滤器.如果该链中不存在指定名称的过滤器，则将返回 null.</returns>
        public IFilter GetFilter(Type filterType)
        {
            IEntry e = GetEntry(filterType);
            if (e == null)
            {
                return null;
            }
            return e.Filter;
        }

        /// <summary>
        /// 获得过滤链中指定名称的过滤器的下一个过滤器.
        /// </summary>
        /// <param name="name">过滤器名称.</param>
        /// <returns>过滤器的下一个过滤器.如果该链中不存在给定过滤器和指定名称的过滤器，则将返回 null.</returns>
        public INextFilter GetNextFilter(string name)
        {
            // The returned object is the entry's own forwarder: inbound calls on it go to the
            // entry after this one, and write or close calls go to the entry before it.
            IEntry e = GetEntry(name);
            if (e == null)
            {
                return null;
            }
            return e.NextFilter;
        }

        /// <summary>
        /// 获得过滤链中指定过滤器的下一个过滤器.
        /// </summary>
        /// <param name="filter">过滤器.</param>
        /// <returns>过滤器的下一个过滤器.如果该链中不存在给定过滤器和指定名称的过滤器，则将返回 null.</returns>
        public INextFilter GetNextFilter(IFilter filter)
        {
            IEntry e = GetEntry(filter);
            if (e == null)
            {
                return null;
            }
            return e.NextFilter;
        }

        /// <summary>
        /// 获得过滤链中指定过滤器类型的过滤器的下一个过滤器.
        /// </summary>
        /// <param name="filterType">过滤器.</param>
        /// <returns>过滤器的下一个过滤器.如果该链中不存在给定过滤器和指定名称的过滤器，则将返回 null.</returns>
        public INextFilter GetNextFilter(Type filterType)
        {
            IEntry e = GetEntry(filterType);
            if (e == null)
            {
                return null;
            }
            return e.NextFilter;
        }

        /// <summary>
        /// 获得过滤链所有过滤器的列表.
        /// </summary>
        public List<IEntry> All
        {
            get
            {
                // Builds a new list on each call, in head-to-tail order and without the sentinels,
                // so it is empty for a chain with no added filters and later changes to the chain
                // do not alter it.
                List<IEntry> list = new List<IEntry>();
                for (Entry e = head.NextEntry; e != tail; e = e.NextEntry)
                {
                    list.Add(e);
                }

                return list;
            }
        }

        /// <summary>
        /// 获得过滤链所有过滤器的列表.
        /// </summary>
        public List<IEntry> AllReversed
        {
            get
            {
                List<IEntry> list = new List<IEntry>();
                // Walks from tail.PrevEntry back to head, so with head, A, B, tail it yields B
                // then A.
                for (Entry e = tail.PrevEntry; e != head; e = e.PrevEntry)
                {
                    list.Add(e);
                }

                return list;
            }
        }

        /// <summary>
        /// 判断过滤链中是否包含指定名称的过滤器.
        /// </summary>
        /// <param name="name">过滤器名称.</param>
        /// <returns>true - 如果过滤指定名称的过滤器存在; false - 如果过滤指定名称的过滤器不存在或为 null.</returns>
        public bool Contains(string name)
        {
            return GetEntry(name) != null;
        }

        /// <summary>
        /// 判断过滤链中是否包含指定名称的过滤器.
        /// </summary>
        /// <param name="filter">过滤器实例.</param>
        /// <returns>true - 如果过滤指定名称的过滤器存在; false - 如果过滤指定名称的过滤器不存在或为 null.</returns>
        public bool Contains(IFilter filter)
        {
            return GetEntry(filter) != null;
        }

        /// <summary>
        /// 判断过滤链中是否包含指定类型的过滤器.
        /// </summary>
        /// <param name="filterType">过滤器类型.</param>
        /// <returns>true - 如果过滤指定类型的过滤器存在; false - 如果过滤指定类型的过滤器不存在或为 null.</returns>
        public bool Contains(Type filterType)
        {
            return GetEntry(filterType) != null;
        }

        public void AddLast(string name, IFilter filter)
        {
            // The lock keeps the duplicate-name check and the insertion together, so two
            // concurrent adds of the same name cannot both pass CheckAddable.
            lock (this)
            {
                CheckAddable(name);
                // Inserting after tail.PrevEntry puts the filter just before the tail: with head,
                // A, tail, adding B gives head, A, B, tail.
                Register(tail.PrevEntry, name, filter);
            }
        }

        public void Clear()
        {
            lock (this)
            {
                // Names are collected and removed after the loop, because removing from a
                // Hashtable while enumerating its Values would break the enumeration.
                List<string> removed = new List<string>();
                foreach (IEntry e in namedEntry.Values)
                {
                    Entry e2 = e as Entry;
                    // Entries whose names match the system pattern stay in place, both in the list
                    // and in the table.
                    if( !e2.IsSystem ) {
                        try
                        {
                            Deregister(e2);
                        }
                        catch (Exception m)
                        {
                            // On failure, the names already deregistered are removed from the
                            // table before the error is wrapped and rethrown; the entry that
                            // failed and any entries not yet visited keep their names.
                            foreach (string n in removed)
                            {
                                namedEntry.Remove(n);
                            }
                            throw new Exception("Clear(): " + e.Name + " in " + Session, m);
                        }
                        removed.Add(e2.Name);
                    }
                }
                foreach (string n in removed)
                {
                    namedEntry.Remove(n);
                }
            }
        }

        private void Register(Entry prevEntry, string name, IFilter filter)
        {
            // The entry is built already pointing at its intended neighbours, but nothing links to
            // it yet, so its NextFilter can be handed to OnPreAdd while the chain itself is still
            // unchanged.
            Entry newEntry = new Entry(this, prevEntry, prevEntry.NextEntry, name, filter);

            try {
                // If OnPreAdd throws, the list and the table are left untouched and the exception
                // is wrapped.
                filter.OnPreAdd(this, name, newEntry.NextFilter);
            }
            catch (Exception e) {
                throw new Exception("OnPreAdd(): " + name + ':' + filter + " in " + Session, e);
            }

            // The old successor's back link must be updated first, because the next statement
            // overwrites prevEntry.NextEntry, which this line reads to find that successor.
            prevEntry.NextEntry.PrevEntry = newEntry;
            prevEntry.NextEntry = newEntry;
            // The name becomes visible to lookups only after the entry is linked.
            namedEntry[name] = newEntry;

            try {
                filter.OnPostAdd(this, name, newEntry.NextFilter);
            }
            catch (Exception e) {
                // A failure in OnPostAdd undoes the insertion: the entry is unlinked and its name
                // removed, which restores the chain to its state before the call. OnPreRemove and
                // OnPostRemove are not called for this undo.
                DeregisterImmediately(newEntry);
                namedEntry.Remove(name);
                throw new Exception("OnPostAdd(): " + name + ':' + filter + " in " + Session, e);
            }
        }

        private void Deregister(Entry entry)
        {
            if (entry == null) return;

            IFilter filter = entry.Filter;
            try
            {
                // If OnPreRemove throws, the entry stays linked and the exception is wrapped.
                filter.OnPreRemove(this, entry.Name, entry.NextFilter);
            }
            catch (Exception e)
            {
                throw new Exception("OnPreRemove(): " + entry.Name + ':' + filter + " in " + Session, e);
            }

            // Unlinking leaves the entry's own PrevEntry and NextEntry in place, so the NextFilter
            // passed to OnPostRemove still reaches the former neighbours. The name table is not
            // touched here; callers remove the name themselves.
            DeregisterImmediately(entry);

            try
            {
                filter.OnPostRemove(this, entry.Name, entry.NextFilter);
            }
            catch (Exception e)
            {
                throw new Exception("OnPostRemove(): " + entry.Name + ':' + filter + " in " + Session, e);
            }
        }

        private Entry CheckOldName(String baseName)
        {
            // Unlike GetEntry, which returns null, this throws ArgumentException when no entry has
            // the name.
            Entry entry = namedEntry[baseName] as Entry;
            if (entry == null)
            {
                throw new ArgumentException("Filter not found:" + baseName);
            }
            return entry;
        }

        private void CheckAddable(string name)
        {
            // Duplicate names are rejected, and a null name makes ContainsKey throw
            // ArgumentNullException.
            if (namedEntry.ContainsKey(name))
            {
                throw new ArgumentException("Other filter is using the same name '" + name + "'");
            }
        }

        private void DeregisterImmediately(Entry entry)
        {
            // Both neighbours must exist, which holds for any entry between head and tail.
            Entry prevEntry = entry.PrevEntry;
            Entry nextEntry = entry.NextEntry;
            prevEntry.NextEntry = nextEntry;
            nextEntry.PrevEntry = prevEntry;
        }

        public void OnConnectTimeout()
        {
            // Dispatch starts at the head entry. How far it travels depends on each filter calling
            // its NextFilter, and the tail filter hands it to the session handler.
            IEntry head = this.head;
            CallNextConnectTimeout(head, Session);
        }

        private void CallNextConnectTimeout(IEntry entry, ISession session)
        {
            // An exception from this filter, or from filters it calls onward, is caught by the
            // innermost helper and becomes a new exception-caught dispatch from the head. For
            // example, if B in head, A, B, tail throws, the helper call for B catches it, and the
            // calls for A and head then return normally.
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.ConnectTimeout(nextFilter, session);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnSessionCreated()
        {
            IEntry head = this.head;
            CallNextSessionCreated(head, Session);
        }

        private void CallNextSessionCreated(IEntry entry, ISession session)
        {
            // Catches and redispatches in the same way as CallNextConnectTimeout.
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.SessionCreated(nextFilter, session);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnSessionOpened()
        {
            IEntry head = this.head;
            CallNextSessionOpened(head, Session);
        }

        private void CallNextSessionOpened(IEntry entry, ISession session)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.SessionOpened(nextFilter, session);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnSessionClosed()
        {
            IEntry head = this.head;
            CallNextSessionClosed(head, Session);
        }

        private void CallNextSessionClosed(IEntry entry, ISession session)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.SessionClosed(nextFilter, session);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnSessionIdle()
        {
            IEntry head = this.head;
            CallNextSessionIdle(head, Session);
        }

        private void CallNextSessionIdle(IEntry entry, ISession session)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.SessionIdle(nextFilter, session);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnMessageReceived(IMessage message)
        {
            IEntry head = this.head;
            // The message goes to the head filter as given; because NextFilter.MessageReceived
            // takes a message argument, any filter may pass a different message onward.
            CallNextMessageReceived(head, Session, message);
        }

        private void CallNextMessageReceived(IEntry entry, ISession session, IMessage message)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.MessageReceived(nextFilter, session, message);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnMessageSent(IMessage message)
        {
            IEntry head = this.head;
            CallNextMessageSent(head, Session, message);
        }

        private void CallNextMessageSent(IEntry entry, ISession session, IMessage message)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.MessageSent(nextFilter, session, message);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnExceptionCaught(Exception cause)
        {
            IEntry head = this.head;
            CallNextExceptionCaught(head, Session, cause);
        }

        private void CallNextExceptionCaught(IEntry entry, ISession session, Exception cause)
        {
            // Unlike the other dispatch helpers this one has no catch, so an exception thrown
            // while handling an exception propagates to the caller instead of re-entering
            // OnExceptionCaught.
            IFilter filter = entry.Filter;
            INextFilter nextFilter = entry.NextFilter;
            filter.ExceptionCaught(nextFilter, session, cause);
        }

        public void OnFilterWrite(IMessage message)
        {
            // We need to propagate the write request in the reverse direction
            IEntry tail = this.tail;
            // The tail filter forwards to the entry before it, and so on back to the head filter,
            // which writes the message to the session.
            CallPreviousFilterWrite(tail, Session, message);
        }

        private void CallPreviousFilterWrite(IEntry entry, ISession session, IMessage message)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.FilterWrite(nextFilter, session, message);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        public void OnFilterClose()
        {
            IEntry tail = this.tail;
            // Close takes the same tail-to-head path and ends at the head filter, which does
            // nothing with it.
            CallPreviousFilterClose(tail, Session);
        }

        private void CallPreviousFilterClose(IEntry entry, ISession session)
        {
            try
            {
                IFilter filter = entry.Filter;
                INextFilter nextFilter = entry.NextFilter;
                filter.FilterClose(nextFilter, session);
            }
            catch (Exception e)
            {
                OnExceptionCaught(e);
            }
        }

        #region Nested type: Entry

        /// <summary>
        /// Each entry owns one NextFilter, created in its constructor, which reads this entry's
        /// links at call time, so relinking neighbours takes effect without replacing it.
        /// </summary>
        private class Entry : IEntry
        {
            /// <summary>
            /// A name counts as a system entry if it contains the text SystemFilter- followed by
            /// hex digits grouped 8-4-4-4-12 like a GUID. Matching ignores case and is not
            /// anchored, so the pattern may appear anywhere in the name.
            /// </summary>
            private static readonly Regex SYSTEM_ENTRY = new Regex(@"SystemFilter-[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            private IFilter filter;

            /// <summary>
            /// prevEntry and nextEntry may be null, as for the head sentinel and for the tail's
            /// next link.
            /// </summary>
            public Entry(FilterChain filterChain, Entry prevEntry, Entry nextEntry, string name, IFilter filter)
            {
                if (filter == null)
                    throw new ArgumentNullException("filter");
                if (name == null)
                    throw new ArgumentNullException("name");

                PrevEntry = prevEntry;
                NextEntry = nextEntry;
                Name = name;
                this.filter = filter;
                this.FilterChain = filterChain;
                NextFilter = new NextFilter(this);
            }

            public Entry PrevEntry
            {
                get;
                set;
            }

            public FilterChain FilterChain
            {
                get;
                private set;
            }

            public Entry NextEntry
            {
                get;
                set;
            }

            public INextFilter NextFilter
            {
                get;
                private set;
            }

            public string Name
            {
                get;
                private set;
            }

            public IFilter Filter
            {
                get
                {
                    return filter;
                }
                // Rejects null, so Filter stays non-null for every entry, as the constructor also
                // ensures.
                set
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("Filter");
                    }

                    filter = value;
                }
            }

            public bool IsSystem
            {
                get
                {
                    return SYSTEM_ENTRY.IsMatch(Name);
                }
            }
        }
        #endregion

        #region Nested type: NextFilter

        /// <summary>
        /// Forwards each inbound event to the entry after its own and each write or close to the
        /// entry before it, through the chain's dispatch helpers so that their exception handling
        /// applies.
        /// </summary>
        private class NextFilter : INextFilter
        {
            private Entry entry;

            public NextFilter(Entry entry)
            {
                this.entry = entry;
            }

            public void ConnectTimeout(ISession session)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextConnectTimeout(nextEntry, session);
            }

            public void SessionCreated(ISession session)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextSessionCreated(nextEntry, session);
            }

            public void SessionOpened(ISession session)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextSessionOpened(nextEntry, session);
            }

            public void SessionClosed(ISession session)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextSessionClosed(nextEntry, session);
            }

            public void SessionIdle(ISession session)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextSessionIdle(nextEntry, session);
            }

            public void ExceptionCaught(ISession session, Exception cause)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextExceptionCaught(nextEntry, session, cause);
            }

            public void MessageReceived(ISession session, IMessage message)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextMessageReceived(nextEntry, session, message);
            }

            public void MessageSent(ISession session, IMessage message)
            {
                IEntry nextEntry = entry.NextEntry;
                entry.FilterChain.CallNextMessageSent(nextEntry, session, message);
            }

            public void FilterWrite(ISession session, IMessage message)
            {
                // Writes move toward the head, so the previous entry is used here.
                Entry prevEntry = entry.PrevEntry;
                entry.FilterChain.CallPreviousFilterWrite(prevEntry, session, message);
            }

            public void FilterClose(ISession session)
            {
                Entry prevEntry = entry.PrevEntry;
                entry.FilterChain.CallPreviousFilterClose(prevEntry, session);
            }

            public string toString()
            {
                // Gives the name of the entry following this one.
                return entry.NextEntry.Name;
            }
        }
        #endregion
    }
}
