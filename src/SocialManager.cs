using UnityEngine;

/// <summary>
/// Reports achievements to the platform's social service.
/// </summary>
public class SocialManager
{
    public static SocialManager Instance = new SocialManager();

    /// <summary>
    /// Full progress, 100, unlocks the achievement.
    /// </summary>
    public void UnlockAchievement(string id)
    {
        Social.ReportProgress(id, 100.0, success => { });
    }
}
