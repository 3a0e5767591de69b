/*
 * Drives the NPC conversation box and also plain message and story popups. The OK and Cancel
 * buttons change meaning with the fields quest and accept. OK first generates a quest offer, then
 * accepts it. Cancel declines the offer, closes after an accept, or closes and runs
 * dialogCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class NpcDialogWindow : MonoBehaviour
{
	/// <summary>
	/// The request button is offered only while fewer than three quests are active.
	/// </summary>
	public const int MAX_QUESTS = 3;

	public GameObject btn_cancel;
	public GameObject btn_ok;

	public Text btn_label_cancel;
	public Text btn_label_ok;
	public Text title;
	public Text text;

	private NpcScript npc;
	private Quest quest;
	private bool accept;

	/// <summary>
	/// Static, so NPCs greeted earlier keep the shorter greeting across every dialog in the
	/// session. The list is never saved to the profile.
	/// </summary>
	private static List<int> knownNPCs = new List<int>();

	public void ShowDialog(NpcScript character)
	{
		// Clears any callback left by an earlier popup, so closing an NPC chat does not run it.
		dialogCallback = null;
		accept = false;
		npc = character;

		title.text = npc.name;

		// Checks in order: a solved quest, then an open quest, then a known NPC, then a first
		// meeting. The first two states hide the request button.
		if (PlayerProfile.current.HasQuestSolved(npc.GetID()))
		{
			text.text = Localizer.Quest_GenerateSolvedQuestHello(PlayerProfile.current.name);
			btn_ok.SetActive(false);
		}
		else if (PlayerProfile.current.HasQuestOpen(npc.GetID()))
		{
			text.text = Localizer.Quest_GenerateOpenQuestHello(PlayerProfile.current.name);
			btn_ok.SetActive(false);
		}
		else if (knownNPCs.Contains(npc.GetID()))
		{
			text.text = Localizer.Quest_GenerateKnownHello(PlayerProfile.current.name);
			text.text += " " + Localizer.Quest_GenerateSmalltalk();
			btn_ok.SetActive(PlayerProfile.current.activeQuests.Count < MAX_QUESTS);
		}
		else
		{
			knownNPCs.Add(npc.GetID());
			text.text = Localizer.Quest_GenerateFirstHello(npc.name, PlayerProfile.current.name);
			text.text += " " + Localizer.Quest_GenerateSmalltalk();
			btn_ok.SetActive(PlayerProfile.current.activeQuests.Count < MAX_QUESTS);
		}

		// A null quest means the next OK click generates an offer.
		quest = null;

		btn_cancel.SetActive(true);
		btn_label_cancel.text = Localizer.btn_dialog_goodbye;
		btn_label_ok.text = Localizer.btn_dialog_request;

		GuiScript.current.closeWindows();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Run only when Cancel closes a dialog with no quest offered or accepted.
	/// </summary>
	private Action dialogCallback;

	public void ShowQuestDialog(string titleText, string message,Action callback)
	{
		dialogCallback = callback;

		title.text = titleText;

		text.text = message;

		// No OK button here. The only way out is Cancel, which runs the callback. ShowStoryDialog
		// below differs only in labelling that button "OK".
		btn_ok.SetActive(false);

		btn_cancel.SetActive(true);
		btn_label_cancel.text = Localizer.btn_dialog_goodbye;


		accept = false;
		quest = null;

		GuiScript.current.closeWindows();
		gameObject.SetActive(true);

	}


	public void ShowStoryDialog(string titleText, string message, Action callback)
	{
		dialogCallback = callback;

		title.text = titleText;

		text.text = message;

		btn_ok.SetActive(false);

		btn_cancel.SetActive(true);
		btn_label_cancel.text = "OK";


		accept = false;
		quest = null;

		GuiScript.current.closeWindows();
		gameObject.SetActive(true);

	}

	public void Click_OK()
	{
		GuiScript.current.audio_click.Play();
		// A quest already on offer means this OK click accepts it.
		if (quest != null)
		{
			PlayerProfile.current.activeQuests.Add(quest);
			accept = true;

			btn_ok.SetActive(false);
			btn_cancel.SetActive(true);
			btn_label_cancel.text = "OK";
			Debug.Log ("TARGETLEVEL: " + quest.targetLevel);
			// targetLevel indexes the city's sub-levels. That sub-level's chunk coordinates become
			// the address given in the answer.
			SubLevel subLevel = GameScript.current.level_city.GetComponent<ChunkedCityScript>().getSubLevels()[quest.targetLevel];
            
            string address = MapScript.GetChunkAddress(subLevel.cX, subLevel.cZ);

			text.text = Localizer.Quest_GenerateAcceptAnswer(PlayerProfile.current.name, address);

		}
		else
		{
			// Seeding with the NPC's id makes the same NPC offer the same quest each time. The
			// generator is then reseeded from the current millisecond (0..999).
			UnityEngine.Random.InitState(npc.GetID());
			quest = Quest.Generate(npc, PlayerProfile.current);
			UnityEngine.Random.InitState(DateTime.Now.Millisecond);

			text.text =  quest.CreateDescription();

			btn_ok.SetActive(true);
			btn_cancel.SetActive(true);
			btn_label_cancel.text = Localizer.btn_dialog_declinequest;
			btn_label_ok.text = Localizer.btn_dialog_acceptquest;

		}
	}



	public void Click_Cancel()
	{
		GuiScript.current.audio_click.Play();

		// After an accept, closes the dialog and shows the new-quest alert. The callback is not
		// run on this path.
		if (accept)
		{
			GuiScript.current.closeWindows();

			GuiScript.current.ShowAlert(Localizer.msg_newquest);

		}
		else if (quest != null)
		{
			// Declining drops the offer and returns to the goodbye state. The next OK click
			// generates a fresh offer.
			quest = null;
			btn_ok.SetActive(false);
			btn_cancel.SetActive(true);
			btn_label_cancel.text = Localizer.btn_dialog_goodbye;

			text.text = Localizer.Quest_GenerateDeclineAnswer();
		}
		else
		{
			GuiScript.current.closeWindows();
			if (dialogCallback != null)
				dialogCallback();
		}
	}


}
