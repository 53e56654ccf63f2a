using UnityEngine;

/// <summary>
/// Puts the player into a test group per A/B test. The group is drawn once and kept in PlayerPrefs,
/// so a player stays in the same group across sessions.
/// </summary>
public static class ABTestManager
{
    public enum TestGroup
    {
        A,
        B,
        C
    }

    public enum TestType
    {
        TutorialMap
    }

    private const string PrefsKeyPrefix = "ABTestGroup_";

    public static TestGroup GetTestGroup(TestType testType)
    {
        string key = PrefsKeyPrefix + testType.ToString();
        if (!PlayerPrefs.HasKey(key))
        {
            int groupCount = System.Enum.GetValues(typeof(TestGroup)).Length;
            PlayerPrefs.SetInt(key, Random.Range(0, groupCount));
            PlayerPrefs.Save();
        }

        return (TestGroup)PlayerPrefs.GetInt(key);
    }
}
