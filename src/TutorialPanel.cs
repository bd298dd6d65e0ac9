/*
 * Steps through TutorialItem children in hierarchy order, always working on the head of a list
 * built at Start. The first item appears after its own delay. The head item advances once all of
 * its tasks are completed through CompleteTask, when NextTutorialItem is called on a task-free
 * item, or on F11. Advancing ends the head item, removes it and shows the next one after its
 * delay, hiding the panel when none remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class TutorialPanel : MonoBehaviour
{
    public KeyCode nextKey = KeyCode.Space;
    public bool tutorialComplete = false;

    List<TutorialItem> tutorialItemList;

    bool startedTutorial;
    public static TutorialPanel singleton;

    private void Start()
    {
        singleton = this;
        // Passing true includes items that start inactive, which is all of them until shown.
        tutorialItemList = new List<TutorialItem>(this.transform.GetComponentsInChildren<TutorialItem>(true));

        StartCoroutine(IEFirstItem());
    }

    private void Update()
    {
        if (tutorialComplete)
        {
            this.gameObject.SetActive(false);
        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            SkipTutorialItem();
        }
    }

    public void SetTutorialComplete()
    {
        tutorialComplete = true;
    }

    public void NextTutorialItem()
    {
        if (tutorialItemList[0].taskList.Count == 0)
        {
            StartCoroutine(IENextItem());
        }
    }

    public void SkipTutorialItem()
    {
        StartCoroutine(IENextItem());
    }

    public void CompleteTask(string taskName)
    {
        // Calls while the panel is hidden are ignored, so tasks finished after the tutorial ends
        // do nothing.
        if (this.gameObject.activeSelf == true)
        {
            if (tutorialItemList[0].taskList.Count > 0)
            {
                bool allComplete = true;

                foreach (TaskEvent t in tutorialItemList[0].taskList)
                {
                    if (taskName == t.name && t.complete == false)
                    {
                        t.complete = true;
                        // Nulling taskName means one call completes at most one matching task,
                        // even if names repeat.
                        taskName = null;
                    }

                    if (t.complete == false)
                    {
                        allComplete = false;
                    }
                }

                if (allComplete == true)
                {
                    StartCoroutine(IENextItem());
                }
            }
        }
    }

    IEnumerator IEFirstItem()
    {
        yield return new WaitForSeconds(tutorialItemList[0].displayDelayTime);
        tutorialItemList[0].gameObject.SetActive(true);
        tutorialItemList[0].OnItemStart.Invoke();

        yield return null;
    }

    IEnumerator IENextItem()
    {
        tutorialItemList[0].OnItemEnd.Invoke();
        tutorialItemList[0].gameObject.SetActive(false);
        // The list shrinks from the front, so index 0 is always the current item.
        tutorialItemList.Remove(tutorialItemList[0]);

        if (tutorialItemList.Count > 0)
        {
            yield return new WaitForSeconds(tutorialItemList[0].displayDelayTime);
            tutorialItemList[0].gameObject.SetActive(true);
            tutorialItemList[0].OnItemStart.Invoke();
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        yield return null;
    }
}
