// Stand-in for the game's leaderboard server, in memory: each player's best score and last saved state.
using System.Collections.Generic;
using System.Linq;

public static class LeaderBoardServer
{
	class Entry
	{
		public string name;
		public int score;
		public Dictionary<string, object> state;
	}

	static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

	public static void Save(string userId, string name, int score, Dictionary<string, object> state)
	{
		Entry entry;
		if(!entries.TryGetValue(userId, out entry))
		{
			entry = entries[userId] = new Entry();
		}
		entry.name = name;
		entry.score = System.Math.Max(entry.score, score);
		entry.state = state;
	}

	/// <summary>Rows [userId, name, level, score] of the given players (null: everyone), best score first.</summary>
	public static List<List<object>> Scores(IEnumerable<string> userIds)
	{
		return entries.Where(e => userIds == null || userIds.Contains(e.Key))
			.OrderByDescending(e => e.Value.score)
			.Select(e => new List<object> { e.Key, e.Value.name, Level(e.Value.state), e.Value.score })
			.ToList();
	}

	static object Level(Dictionary<string, object> state)
	{
		object level;
		return state != null && state.TryGetValue("level", out level) ? level : 0;
	}

	public static void Clear() { entries.Clear(); }
}
