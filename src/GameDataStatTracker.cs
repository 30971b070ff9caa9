/*
 * Keeps named numeric counters in memory and saves them with the game through handlers registered
 * in the constructor. Save writes each stat under "Stats.<name>" along with a comma-joined list of
 * names under "Stats". Load splits that list to find each stat again.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class GameDataStatTracker
{
    private SortedDictionary<string, double> m_stats = new SortedDictionary<string, double>();

    public GameDataStatTracker()
    {
        // Register save/load.
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }

    /// <summary>
    /// Given two strings, sum the values of all keys that contain BOTH.
    /// </summary>
    public double GetTotalCountContaining(string str1, string str2)
    {
        double sum = 0;
        // Matching ignores case because both search strings and every key are lowercased. For
        // example, keys "Kill.Gun" and "kill.cannon" searched with ("KILL", "gun") sum only the
        // first.
        str1 = str1.ToLower();
        str2 = str2.ToLower();
        foreach (var item in m_stats)
        {
            string itemStr = item.Key.ToLower();
            if (itemStr.Contains(str1) && itemStr.Contains(str2))
            {
                sum += item.Value;
            }
        }
        return sum;
    }

    public SortedDictionary<string, double> Stats
    {
        get { return m_stats; }
    }

    /// <summary>
    /// Given the key, return the REAL DOUBLE!
    /// </summary>
    public double GetValue(string key)
    {
        if (m_stats.ContainsKey(key))
        {
            return m_stats[key];
        }
        // A missing key reads as 0, the same as a stat that was never incremented.
        return 0;
    }

    public void Increment(string statID, int amount = 1)
    {
        double value = 0;
        // TryGetValue leaves value at 0 for a new key, so the first increment creates the stat at
        // amount.
        m_stats.TryGetValue(statID, out value);
        m_stats[statID] = value + amount;
    }

    public void Load(RenleRen kvs)
    {
        string statNamesStr = kvs.GetString("Stats", string.Empty);
        string[] statNames = statNamesStr.Split(',');
        foreach (string statName in statNames)
        {
            double value = kvs.GetDouble("Stats." + statName, 0);
            // Stats stored as zero are not put back in the dictionary, and GetValue still returns
            // 0 for them. Load adds to the existing entries without clearing them.
            if (value != 0)
            {
                m_stats[statName] = value;
            }
        }
    }


    public void Save(RenleRen kvs)
    {
        StringBuilder statNames = new StringBuilder(1024);
        StringBuilder statKey = new StringBuilder(32);
        int cnt = 0;
        foreach (KeyValuePair<string, double> stat in m_stats)
        {
            statKey.Length = 0;
            statKey.AppendFormat("Stats.{0}", stat.Key);
            kvs.SetDouble(statKey.ToString(), stat.Value);
            // Puts a comma between names but not before the first one.
            if (cnt > 0)
                statNames.Append(",");
            statNames.Append(stat.Key);
            ++cnt;
        }
        kvs.SetString("Stats", statNames.ToString());
    }
}
