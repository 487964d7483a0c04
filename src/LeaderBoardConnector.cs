using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Connects the menu to the leaderboard server: loads both boards through a queue that Main runs from OnGUI,
/// draws the Facebook login dialog and saves the scores of the signed-in player.
/// </summary>
public static class LeaderBoardConnector {

	public static bool isShowFBLogin = false;

	/// <summary>
	/// Rows [userId, name, level, score], best first, with the player's picture bytes as entry 4 where FB has one.
	/// </summary>
	public static List<List<object>> GlobalLeaderBoardResult = new List<List<object>>();
	public static List<List<object>> FriendsLeaderBoardResult = new List<List<object>>();

	private static Queue<Action> taskQueue = new Queue<Action>();

	private static GUIHelper guiHelper;
	private static GUIStyle uiBoxStyle, uiBlockerStyle, uiButtonStyle, uiPlainLabelStyle;
	private static Texture ButtonYes, ButtonNo;

	public static void Init() {
		queueLoadLeaderBoards();
	}

	public static void GUIInit(GUIStyle boxStyle, GUIStyle blockerStyle, GUIStyle buttonStyle, GUIStyle plainLabelStyle, Texture buttonYes, Texture buttonNo) {
		uiBoxStyle = boxStyle;
		uiBlockerStyle = blockerStyle;
		uiButtonStyle = buttonStyle;
		uiPlainLabelStyle = plainLabelStyle;
		ButtonYes = buttonYes;
		ButtonNo = buttonNo;

		guiHelper = new GUIHelper();
	}

	public static void ProcessTaskInQueue() {
		while(taskQueue.Count > 0) {
			taskQueue.Dequeue()();
		}
	}

	/// <summary>
	/// Draws the login dialog while isShowFBLogin is set and returns true then, so the menu draws nothing else.
	/// </summary>
	public static bool OnGUIFBLogin() {
		if(!isShowFBLogin) {
			return false;
		}
		GUI.Label(new Rect(0, 0, guiHelper.ScreenWidth, guiHelper.ScreenHeight), "", uiBlockerStyle);
		GUI.BeginGroup(Main.rectPopupGroup);
		GUI.Box(Main.rectPopupBox, "", uiBoxStyle);
		GUIHelper.drawCustomLabel(Main.rectPopupContent, new GUIContent("Login with Facebook\r\nto join the leaderboard?"), uiButtonStyle);

		GUI.DrawTexture(Main.rectPopupButton_1_1, ButtonYes, ScaleMode.ScaleToFit);
		if(GUI.Button(Main.rectPopupButton_1_1, "", uiPlainLabelStyle)) {
			isShowFBLogin = false;
			FB.Login(onLogin);
		}

		GUI.DrawTexture(Main.rectPopupButton_1_2, ButtonNo, ScaleMode.ScaleToFit);
		if(GUI.Button(Main.rectPopupButton_1_2, "", uiPlainLabelStyle)) {
			isShowFBLogin = false;
		}
		GUI.EndGroup();
		return true;
	}

	/// <summary>
	/// After a login the scores queued while logged out are pushed with the manifest, the queue is emptied and
	/// the boards reload.
	/// </summary>
	private static void onLogin(bool isLoggedIn) {
		if(isLoggedIn) {
			Dictionary<string, object> manifest = Settings.getManifest();
			foreach(string score in Settings.getLocalPushScore().Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)) {
				LeaderBoardServer.Save(FB.UserId, FB.UserName, int.Parse(score), manifest);
			}
			PlayerPrefs.SetString("localPushScore", string.Empty);
			queueLoadLeaderBoards();
		}
	}

	public static void SaveScoreAndState(int score, Dictionary<string, object> state) {
		LeaderBoardServer.Save(FB.UserId, FB.UserName, score, state);
		queueLoadLeaderBoards();
	}

	private static void queueLoadLeaderBoards() {
		taskQueue.Enqueue(() => GlobalLeaderBoardResult = withPictures(LeaderBoardServer.Scores(null)));
		taskQueue.Enqueue(() => {
			List<string> players = new List<string>(FB.FriendIds);
			if(FB.IsLoggedIn) {
				players.Add(FB.UserId);
			}
			FriendsLeaderBoardResult = withPictures(LeaderBoardServer.Scores(players));
		});
	}

	private static List<List<object>> withPictures(List<List<object>> rows) {
		foreach(List<object> row in rows) {
			byte[] picture = FB.Picture(row[0].ToString());
			if(picture != null) {
				row.Add(picture);
			}
		}
		return rows;
	}
}
