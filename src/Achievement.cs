/*
 * Describes one achievement: a title, a description and a reward of some count of a RewardItem,
 * set only by the constructor and read-only outside the class.
 */
namespace Assets.Scripts
{
	public enum RewardItem
	{
		Star
	}

	public class Achievement
	{
		public string Title { get; private set; }
		public string Description { get; private set; }
		public RewardItem Reward { get; private set; }
		public int RewardCount { get; private set; }

		public Achievement(string title, string description, RewardItem reward, int rewardCount)
		{
			Title = title;
			Description = description;
			Reward = reward;
			RewardCount = rewardCount;
		}
	}
}
