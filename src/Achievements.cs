using UnityEngine;

public class Achievements
{
	/// <summary>
	/// Reports the progress; once the platform has it, "ach_" + id is marked so that it is not
	/// submitted again.
	/// </summary>
	public static void SubmitAchievement(string id, double progress)
	{
		Social.ReportProgress(id, progress, (bool success) =>
		{
			if (success)
			{
				PlayerPrefs.SetInt("ach_" + id, 1);
			}
		});
	}
}
