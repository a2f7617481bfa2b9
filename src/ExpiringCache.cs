using System;
using System.Collections.Generic;

// counts hits per key (case-insensitive); entries expire after ExpiryMinutes
public class ExpiringCache
{
    private List<object[]> entries;
    public int ExpiryMinutes = 30; // remember mins
    public int Capacity = 5;
    private DateTime lastCleanup;

    public ExpiringCache()
    {
        entries = new List<object[]>();
        lastCleanup = DateTime.Now;
    }
    /// <summary>
    /// capacity and expiryMinutes below 1 are taken as 1.
    /// </summary>
    public ExpiringCache(int capacity, int expiryMinutes)
    {
        if (capacity < 1) capacity = 1;
        if (expiryMinutes < 1) expiryMinutes = 1;
        ExpiryMinutes = expiryMinutes;
        Capacity = capacity;
        entries = new List<object[]>();
        lastCleanup = DateTime.Now;

    }

    public int GetHitCount(string key)
    {
        return (int)FindEntry(key)[1];
    }

    /// <summary>
    /// true when the key's hit count has reached Capacity
    /// </summary>
    public bool IsFrequent(string key)
    {
        bool f;
        // A key that was never put, or has expired, counts 0 and is never frequent unless Capacity
        // is 0 or less.
        if (GetHitCount(key) >= Capacity) f = true;
        else f = false;
        return f;
    }

    /// <summary>
    /// returns found row values. {key,count,expires}
    /// </summary>
    public object[] FindEntry(string key)
    {
        object[] o; //obj value. If found, it's this, else returns new.
        int i;

        // When the key is missing this fresh row is returned, so callers get a hit count of 0 and
        // nothing is stored.
        object[] f = { "", 0, DateTime.Now }; // default when not found
        cleanup();
        // Keys are stored lowercased, so every lookup must lowercase too or mixed-case keys would
        // never match.
        key = key.ToLower();
        for (i = entries.Count - 1; i >= 0; i--)
        {
            o = entries[i];
            if ((string)o[0] == key)
            {
                f = o;
                break;
            }
        }


        return f;
    }

    private void remove(string key)
    {
        int i;
        object[] o;

        cleanup();
        key = key.ToLower();
        for (i = entries.Count - 1; i >= 0; i--)
        {
            o = entries[i];
            // Removes every row with this key, walking backwards so removals don't shift unvisited
            // rows.
            if ((string)o[0] == key) entries.Remove(o);
        }
    }

    /// <summary>
    /// removes expired entries, at most once a minute.
    /// </summary>
    private void cleanup()
    {
        int i;
        object[] o;

        // Runs at most once a minute, so an expired entry can still be found or counted for up to
        // a minute after expiry.
        if (!(lastCleanup.AddMinutes(1) < DateTime.Now)) return;
        lastCleanup = DateTime.Now;

        for (i = entries.Count - 1; i >= 0; i--)
        {
            o = entries[i];
            if ((DateTime)o[2] < DateTime.Now) entries.Remove(o);
        }
    }

    private void clear()
    {
        entries.Clear();
    }

    /// <summary>
    /// adds hits to the key; once Capacity is reached the entry is no longer extended.
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="hits">hits to add. eg: 1</param>
    public void Put(string key, int hits)
    {
        bool found;
        int i;
        object[] o;
        int count;
        object[] add;
        cleanup();
        key = key.ToLower();

        found = false;
        for (i = entries.Count - 1; i >= 0; i--)
        {
            o = entries[i];

            if ((string)o[0] == key)
            {
                found = true;

                count = (int)o[1];
                // Once the count reaches Capacity, further hits neither add nor extend the expiry,
                // so the entry lapses ExpiryMinutes after its last counted hit.
                if (count < Capacity)
                {
                    // A single call can overshoot Capacity, e.g. count 4, Capacity 5, hits 3 gives
                    // 7.
                    o[1] = count + hits;
                    o[2] = DateTime.Now.AddMinutes(ExpiryMinutes);
                }
                break;
            }
        }

        if (!found)
        {
            // A new entry takes hits as given even if it already reaches Capacity.
            add = new object[] { key, hits, DateTime.Now.AddMinutes(ExpiryMinutes) };
            entries.Add(add); // boxing
        }
    }


}
