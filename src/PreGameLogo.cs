/*
 * Runs the opening logo screen with audio muted and the game objects hidden. After three seconds
 * it loads the save if that has not happened yet. It then fades the logo out while bringing sound
 * back in, shows the hidden objects, and switches itself off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreGameLogo : MonoBehaviour
{
    public GameObject[] objectsToEnable;

    CanvasGroup cg;

    void Start()
    {
        AudioListener.volume = 0f;
        cg = GetComponent<CanvasGroup>();
        foreach (GameObject obj in objectsToEnable)
        {
            obj.SetActive(false);
        }
        StartCoroutine(PlayVideo());
    }

    IEnumerator PlayVideo()
    {
        yield return new WaitForSeconds(3f);
        if (!PlayServicesManagerOld.singleton.gameLoaded) PlayServicesManagerOld.singleton.LoadGame();
        StartCoroutine(FadeToGame());      
    }
    IEnumerator FadeToGame()
    {
        float timer = 2f;
        // Over two seconds alpha falls as volume rises: at timer 1.5, alpha is 0.75 and volume
        // 0.25.
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            cg.alpha = timer / 2f;
            AudioListener.volume = 1f - (timer / 2f);
            yield return null;
        }
        foreach (GameObject obj in objectsToEnable)
        {
            obj.SetActive(true);
        }
        // Lets clicks reach the now-visible UI underneath while the fade finishes.
        cg.blocksRaycasts = false;

        if (!TutorialPanel.singleton.tutorialComplete)
        {
            TutorialPanel.singleton.CompleteTask("StartTutorial");
        }
        gameObject.SetActive(false);
    }
}
