/// <summary>
/// The view that Main draws; MainMenu comes first, as the default.
/// </summary>
public enum MenuView
{
	MainMenu,
	Levels,
	Settings,
	DifficultyLevel,
	GlobalLeaderBoard,
	FriendsLeaderBoard,
	Achievements,
	Store,
	QuitConfirm
}
