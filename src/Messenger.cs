/*
 * Routes events by string key to delegates: all three Messenger forms write to and read from one
 * static table in MessengerInternal. Broadcast takes a copied list of the key's live listeners,
 * casts each to the calling form's delegate type and invokes those that match, skipping the rest.
 * Listeners added with an owner GameObject are pruned once Unity reports that owner destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

/// <summary>
/// The listener table behind the three Messenger forms. A key is EnumExtensions.GetEvent(e) or a
/// plain string. A listener added with an owner is dropped once the owner is destroyed.
/// </summary>
internal static class MessengerInternal
{
    private class Entry
    {
        public Delegate handler;
        public GameObject owner;
        /// <summary>
        /// Set once when the entry is added; a destroyed owner later compares equal to null through
        /// Unity's operator, so this flag keeps entries that never had an owner from being pruned.
        /// </summary>
        public bool owned;
    }

    private static readonly Dictionary<string, List<Entry>> table = new Dictionary<string, List<Entry>>();

    public static void AddListener(string key, Delegate handler, GameObject owner)
    {
        List<Entry> list;
        if (!table.TryGetValue(key, out list))
        {
            list = new List<Entry>();
            table[key] = list;
        }
        // No duplicate check: adding the same handler twice makes a broadcast call it twice.
        list.Add(new Entry { handler = handler, owner = owner, owned = !ReferenceEquals(owner, null) });
    }

    public static void RemoveListener(string key, Delegate handler)
    {
        List<Entry> list;
        if (table.TryGetValue(key, out list))
        {
            // Removes every entry whose delegate equals the handler, whatever its owner; a second
            // lambda with the same body is a different method and removes nothing.
            list.RemoveAll(e => e.handler.Equals(handler));
        }
    }

    /// <summary>The live listeners of the key, in the order they were added.</summary>
    public static List<Delegate> Listeners(string key)
    {
        // A fresh list, so handlers that add or remove listeners during a broadcast don't change
        // the loop in progress.
        List<Delegate> result = new List<Delegate>();
        List<Entry> list;
        if (table.TryGetValue(key, out list))
        {
            // Pruning happens only here, so destroyed owners' entries stay in the table until the
            // key is next listed or broadcast.
            list.RemoveAll(e => e.owned && e.owner == null);
            foreach (Entry e in list)
            {
                result.Add(e.handler);
            }
        }
        return result;
    }

    public static void Broadcast<D>(string key, Action<D> invoke) where D : class
    {
        foreach (Delegate d in Listeners(key))
        {
            // A key shared across forms reaches only matching handlers: Messenger<int>.Broadcast
            // on a key holding a Callback calls nothing.
            D handler = d as D;
            if (handler != null)
            {
                invoke(handler);
            }
        }
    }
}

public static class Messenger
{
    public static void AddListener(Enum key, Callback handler, GameObject owner = null) { MessengerInternal.AddListener(key.GetEvent(), handler, owner); }
    public static void AddListener(string key, Callback handler, GameObject owner = null) { MessengerInternal.AddListener(key, handler, owner); }
    public static void RemoveListener(Enum key, Callback handler) { MessengerInternal.RemoveListener(key.GetEvent(), handler); }
    public static void RemoveListener(string key, Callback handler) { MessengerInternal.RemoveListener(key, handler); }
    /// <summary>
    /// Enum keys become GetEvent strings, so a string key equal to that text reaches the same
    /// listeners.
    /// </summary>
    public static void Broadcast(Enum key) { Broadcast(key.GetEvent()); }
    public static void Broadcast(string key) { MessengerInternal.Broadcast<Callback>(key, h => h()); }
}

public static class Messenger<T>
{
    public static void AddListener(Enum key, Callback<T> handler, GameObject owner = null) { MessengerInternal.AddListener(key.GetEvent(), handler, owner); }
    public static void AddListener(string key, Callback<T> handler, GameObject owner = null) { MessengerInternal.AddListener(key, handler, owner); }
    public static void RemoveListener(Enum key, Callback<T> handler) { MessengerInternal.RemoveListener(key.GetEvent(), handler); }
    public static void RemoveListener(string key, Callback<T> handler) { MessengerInternal.RemoveListener(key, handler); }
    public static void Broadcast(Enum key, T arg1) { Broadcast(key.GetEvent(), arg1); }
    public static void Broadcast(string key, T arg1) { MessengerInternal.Broadcast<Callback<T>>(key, h => h(arg1)); }
}

public static class Messenger<T, U>
{
    public static void AddListener(Enum key, Callback<T, U> handler, GameObject owner = null) { MessengerInternal.AddListener(key.GetEvent(), handler, owner); }
    public static void AddListener(string key, Callback<T, U> handler, GameObject owner = null) { MessengerInternal.AddListener(key, handler, owner); }
    public static void RemoveListener(Enum key, Callback<T, U> handler) { MessengerInternal.RemoveListener(key.GetEvent(), handler); }
    public static void RemoveListener(string key, Callback<T, U> handler) { MessengerInternal.RemoveListener(key, handler); }
    public static void Broadcast(Enum key, T arg1, U arg2) { Broadcast(key.GetEvent(), arg1, arg2); }
    public static void Broadcast(string key, T arg1, U arg2) { MessengerInternal.Broadcast<Callback<T, U>>(key, h => h(arg1, arg2)); }
}
