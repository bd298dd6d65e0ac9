/*
 * Types a tutorial message into its Text one character at a time and advances the tutorial panel
 * on the panel's next key. Start captures the authored text and clears the display. The key first
 * reveals the whole message, and a later press moves on, but only when the item has no tasks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class TaskEvent
{
	public string name;
	public bool complete;
}

public class TutorialItem : MonoBehaviour
{
	[Header("Base")]
	public Text tutorialText;
	public float textSpeed;
	public float displayDelayTime;

	[Header("Triggers")]
	public UnityEvent OnItemStart;
	public UnityEvent OnItemEnd;

	[Header("Tasks")]
	public List<TaskEvent> taskList;

	private string tutorialString;
	private int currentStringCharacter;
	private float timer;

	void Start()
	{
		this.tutorialString = this.tutorialText.text;
		this.tutorialText.text = string.Empty;

		if(taskList.Count == 0)
		{
			// Only items without tasks tell the player to press the next key, matching the only
			// case where that key advances.
			this.tutorialString += "\n\nPress \"" + TutorialPanel.singleton.nextKey.ToString() + "\" to continue...";
		}
	}

	void Update()
	{
		if(this.currentStringCharacter < this.tutorialString.Length)
		{
			this.timer += Time.deltaTime;

			// At most one character appears per frame, so a textSpeed of 0.05 gives up to 20
			// characters a second, fewer at low frame rates.
			if(this.timer >= this.textSpeed)
			{
				this.timer = 0;
				this.tutorialText.text += this.tutorialString[this.currentStringCharacter];
				this.currentStringCharacter ++;
			}

			// Revealing everything uses up this key press, since the else branch is not checked
			// this frame; advancing needs another press.
			if(Input.GetKeyDown(TutorialPanel.singleton.nextKey))
			{
				this.tutorialText.text = this.tutorialString;
				this.currentStringCharacter = this.tutorialString.Length;
			}
		}
		else if(Input.GetKeyDown(TutorialPanel.singleton.nextKey))
		{
			if(taskList.Count == 0)
			{
				TutorialPanel.singleton.NextTutorialItem();
			}
		}
	}
}
