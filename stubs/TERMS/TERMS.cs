// Stand-in for the publisher's terms-of-service dialog for Korea: a scene object "TERMS" the host agrees through.
using System;
using UnityEngine;

/// <summary>Terms consent; the dialog is this component on a scene object named "TERMS".</summary>
public class TERMS : MonoBehaviour
{
    private const string AgreedKey = "TERMS.Agreed";

    /// <summary>Setting GAME_IS_KR = "1".</summary>
    public static bool IsKR() => Environment.GetEnvironmentVariable("GAME_IS_KR") == "1";

    public static bool IsTermsAgree() => PlayerPrefs.GetInt(AgreedKey, 0) == 1;

    /// <summary>Opens the dialog unless it is open.</summary>
    public static void ShowTerms()
    {
        if (FindObjectOfType<TERMS>() == null)
        {
            new GameObject("TERMS").AddComponent<TERMS>();
        }
        Debug.Log("TERMS: please agree to the terms of service and the privacy policy (tap TERMS.OnClickAgree)");
    }

    /// <summary>Records the agreement and closes the dialog.</summary>
    public void OnClickAgree()
    {
        PlayerPrefs.SetInt(AgreedKey, 1);
        PlayerPrefs.Save();
        Debug.Log("TERMS: agreed");
        Destroy(gameObject);
    }
}
