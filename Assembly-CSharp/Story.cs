/*
 * Drives one linear story quest through 28 steps and places each step's target in the generated
 * city. Start finds or creates the quest with id 0, sets up step 0 through SetupQuest_First, and
 * registers one setup method for each later step. NextQuest then advances storyStep and invokes
 * the matching setup on that same quest object. Each setup writes German or English text and then
 * calls a helper that picks the target field by searching chunk rings outward from fixed
 * coordinates. SetupCharacter reads the person name stored in the quest to dress a model, and the
 * static soldier chunk list is checked by coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// A scene singleton; all per-step data lives in the Quest object, so this component keeps only the
/// step-to-setup table.
/// </summary>
public class Story : MonoBehaviour
{
	/// <summary>
	/// These constants double as keys: setQuest_FindPerson stores one in questParameterString and
	/// SetupCharacter compares that string with each constant, so changing a value makes a quest
	/// that still holds the old string fall through to the random appearance.
	/// </summary>
	public const string NAME_PROF_SMITH = "Professor Smith";
	
	public const string NAME_DR_LENARD = "Dr. Lenard";
	public const string NAME_DR_HANSEN = "Dr. Hansen";
	public const string NAME_MRS_HANSEN = "Mrs. Hansen";
	
	public const string NAME_AGENT_K = "Agent K.";
	public const string NAME_AGENT_A = "Agent A.";

	/// <summary>
	/// Maps storyStep 1 to 27 to the method that rewrites the quest for that step; step 0 is not in
	/// the table and is set up only from Start, and NextQuest treats the largest key, 27, as the
	/// last step.
	/// </summary>
	private Dictionary<int, Action<Quest>> questSetups;
	
	/// <summary>
	/// Assigned in Awake, so other components can reach it during their own Start.
	/// </summary>
	public static Story current;
	
	/// <summary>
	/// Chunks where soldiers are always placed. (25, 30) and (25, 76) are the search centres for
	/// Dr. Hansen and Agent K. The other nine cells form the 3 by 3 block around (85, 25), which is
	/// the centre used for Agent A in steps 23, 24, 26 and 27.
	/// </summary>
	public static IntVec2[] ChunksWithSoldiers = new IntVec2[]
	{
		new IntVec2() { x = 25, y = 30 },
		new IntVec2() { x = 25, y = 76 },
		new IntVec2() { x = 85, y = 25 },
		new IntVec2() { x = 86, y = 25 },
		new IntVec2() { x = 84, y = 25 },
		new IntVec2() { x = 85, y = 24 },
		new IntVec2() { x = 85, y = 26 },
		new IntVec2() { x = 86, y = 26 },
		new IntVec2() { x = 84, y = 24 },
		new IntVec2() { x = 84, y = 26 },
		new IntVec2() { x = 86, y = 24 }
	};
	
	/// <summary>
	/// Linear scan over the 11 entries that returns true only on an exact x and y match; for
	/// example (85, 27) returns false although it borders the block.
	/// </summary>
	public static bool ChunkMustHaveSoldiers( int x, int y )
	{
		foreach( IntVec2 posSoldier in ChunksWithSoldiers )
			if( posSoldier.x == x && posSoldier.y == y )
				return true;
		return false;
	}
	
	void Awake()
	{
		current = this;
	}

	/// <summary>
	/// Needs PlayerProfile.current and GuiScript.current to be ready, and
	/// GameScript.current.level_city as well when step 0 is created, because SetupQuest_First runs
	/// a field search.
	/// </summary>
	void Start()
	{
		current = this;
		
		// quest setups
		questSetups = new Dictionary<int, Action<Quest>>();
		
		// The loop keeps the last quest with id 0 it meets; a profile that already has one resumes
		// at its stored storyStep, and the dictionary below is filled in either case.
		Quest quest_first = null;
		foreach( Quest quest in PlayerProfile.current.activeQuests )
		{
			if( quest.id == 0 )
				quest_first = quest;
		}
		// Reached when no quest with id 0 exists, which includes after step 27 has removed it: a
		// fresh quest starts at step 0 and gets its reward, since SetupQuest_First is the only
		// caller of setupReward.
		if( quest_first == null )
		{
			quest_first = new Quest();
			quest_first.id = 0;
			quest_first.storyStep = 0;
			
			SetupQuest_First( quest_first );
			PlayerProfile.current.activeQuests.Add( quest_first );
			GuiScript.current.ShowAlertTimed( quest_first.title, 1.0f );
		}
		
		// Keys must stay consecutive from 1, because NextQuest moves one step at a time and a
		// missing key would leave the quest unchanged for that step while storyStep still
		// increments.
		questSetups.Add( 1, SetupQuest_01 );
		questSetups.Add( 2, SetupQuest_02 );
		questSetups.Add( 3, SetupQuest_03 );
		questSetups.Add( 4, SetupQuest_04 );
		questSetups.Add( 5, SetupQuest_05 );
		questSetups.Add( 6, SetupQuest_06 );
		questSetups.Add( 7, SetupQuest_07 );
		questSetups.Add( 8, SetupQuest_08 );
		questSetups.Add( 9, SetupQuest_09 );

		questSetups.Add( 10, SetupQuest_10 );
		questSetups.Add( 11, SetupQuest_11 );
		questSetups.Add( 12, SetupQuest_12 );
		questSetups.Add( 13, SetupQuest_13 );
		questSetups.Add( 14, SetupQuest_14 );
		questSetups.Add( 15, SetupQuest_15 );
		questSetups.Add( 16, SetupQuest_16 );
		questSetups.Add( 17, SetupQuest_17 );
		questSetups.Add( 18, SetupQuest_18 );
		
		questSetups.Add( 19, SetupQuest_19 );
		questSetups.Add( 20, SetupQuest_20 );
		questSetups.Add( 21, SetupQuest_21 );
		questSetups.Add( 22, SetupQuest_22 );
		questSetups.Add( 23, SetupQuest_23 );
		questSetups.Add( 24, SetupQuest_24 );
		questSetups.Add( 25, SetupQuest_25 );
		questSetups.Add( 26, SetupQuest_26 );
		questSetups.Add( 27, SetupQuest_27 );
	}
	
	/// <summary>
	/// Advances the story by one step and reports whether the new step is the last; a quest with id
	/// 0 must be in activeQuests, since First throws InvalidOperationException on an empty
	/// sequence.
	/// </summary>
	public bool NextQuest()
	{
		Quest quest = PlayerProfile.current.activeQuests.Where( q => q.id == 0 ).First();
		
		// The increment comes before the lookup, so a quest at step 0 moves to step 1 and receives
		// SetupQuest_01.
		quest.storyStep++;
		// Steps past 27 have no entry, so storyStep keeps rising without the quest being changed.
		if( questSetups.ContainsKey( quest.storyStep ) )
		{
			// The setup mutates the same Quest instance that is held in activeQuests; no new quest
			// is created.
			questSetups[ quest.storyStep ].Invoke( quest );
		}
		
		// Keys.Max() is 27, so this returns true right after step 27 has run, even though
		// SetupQuest_27 has already removed the quest from the list; the local reference still
		// reads 27, and any higher step returns false.
		return ( quest.storyStep == questSetups.Keys.Max() );
	}
	
	/// <summary>
	/// Step 0, and the only setup that assigns a reward; later steps leave rewardWeapon and
	/// rewardMoney as set here.
	/// </summary>
	public void SetupQuest_First( Quest quest )
	{
		setupReward( quest );
		
		// Only a German system language gets German text; every other language falls back to
		// English, in this and every later setup.
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Finde einen Unterschlupf!";
			quest.story = "Begib dich zum nächst gelegenen Unterschlupf!";
		}
		else
		{
			quest.title = "Find shelter!";
			quest.story = "Get to the nearest Safe Room";
		}
		
		// Searches for the safehouse nearest chunk (50, 50); steps 2, 5, 7, 9 and 10 use the same
		// centre and field type, so they get the same search result as long as the chunk data does
		// not change.
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 50, 50,
		               CharacterGender.Male, NAME_PROF_SMITH );
		// The owner level is set equal to the target level, so for the opening quest both refer to
		// the same field.
		quest.ownerLevel = quest.targetLevel;
	}
	
	public void SetupQuest_01( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Prof. Smith's Notizblock holen!";
			quest.story = "Hallo, ich bin Professor Smith. Du musst mir helfen, eine Lösung für diese Seuche zu finden. Geh doch bitte in meine Wohnung und hole meinen Notizblock.";
		}
		else
		{
			quest.title = "Get Professor Smith's notes!";
			quest.story = "Hello, I'm Professor Smith. I need you to help me find a solution to this plague. Please go to my apartment and get my notes.";
		}
		
		setQuest_FindItem( quest, ChunkedCityScript.FIELD_APPARTMENTS, 50, 50 );
	}

	public void SetupQuest_02( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Rede mit Prof. Smith!";
			quest.story = "Geh zurück zu Professor Smith.";
		}
		else
		{
			quest.title = "Talk to Prof. Smith!";
			quest.story = "Get back to Professor Smith.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 50, 50,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_03( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Sprich mit Dr. Lenard!";
			quest.story = "Sehr gut, danke. Du musst diese Notizen zu meinem Freund Dr. Lenard bringen, er kennt sich mit Seuchen aus. Er ist nicht weit von hier untergeschlüpft.";
		}
		else
		{
			quest.title = "Talk to Dr. Lenard!";
			quest.story = "Very well, thank you. You need to take these notes to my friend Dr. Lenard, he knows about epidemics. He's not far from here.";
		}
		
		// Centre (55, 55) is five chunks off Smith's in each axis, and step 4 searches apartments
		// from the same centre.
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 55, 55,
		               CharacterGender.Male, NAME_DR_LENARD );
	}

	public void SetupQuest_04( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Arztkoffer holen!";
			quest.story = "Hallo. Ich bin James Lenard. So wie ich das sehe, wird diese Seuche über das Blut übertragen. Hol du doch bitte meinen Arztkoffer aus meiner Wohnung. Ich hole noch etwas aus dem Labor. Wir treffen uns dann bei Professor Smith.";
		}
		else
		{
			quest.title = "Get doctor's kit!";
			quest.story = "Hello. I'm James Lenard. From my point of view, this disease is spread through the blood. Why don't you get my doctor's kit out of my apartment, please? I'll get something from the lab. I'll meet you at Professor Smith's.";
		}
		
		setQuest_FindItem( quest, ChunkedCityScript.FIELD_APPARTMENTS, 55, 55 );
	}

	public void SetupQuest_05( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Geh zu Prof. Smith!";
			quest.story = "Triff dich mit Prof. Smith und Dr. Lenard.";
		}
		else
		{
			quest.title = "Get to Prof. Smith!";
			quest.story = "Meet with Professor Smith and Dr. Lenard.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 50, 50,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_06( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Rette Dr. Lenard!";
			quest.story = "Hallo, gut dass du da bist. Dr. Lenard ist bisher nicht aufgetaucht. Nicht, dass ihm etwas zugestoßen ist. Würdest du bitte nach ihm sehen? (Taschenlampe benötigt!)";
		}
		else
		{
			quest.title = "Save Dr. Lenard!";
			quest.story = "Hello, good to see you. Dr. Lenard hasn't shown up yet. Hope nothing bad happened  to him. Would you please go and look for him? (Flashlight required!)";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SUBWAY, 53, 52,
		               CharacterGender.Male, NAME_DR_LENARD );
	}

	public void SetupQuest_07( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Bring den Probenbehälter zu Prof. Smith!";
			quest.story = "Du bist meine Rettung. Sie haben mir den Weg abgeschnitten. Ich habe Probenbehälter aus dem Labor geholt. Nimm sie und bring sie zu Professor Smith. Er wird dir sagen, was zu tun ist. Ich gehe zurück.";
		}
		else
		{
			quest.title = "Take the sample tubes to Prof. Smith!";
			quest.story = "You are my savior. They cut me off. I pulled sample tubes from the lab. Take them to Professor Smith. He'll tell you what to do. I'm going back.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 50, 50,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_08( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Sammle Gewebeproben von Infizierten!";
			quest.story = "Gut gemacht. Nun sollten wir ein paar Proben nehmen. Leider am besten von frischem Material. Also von 'lebendem' Gewebe. Ich warte hier und studiere meine Notizen.";
		}
		else
		{
			quest.title = "Collect some samples!";
			quest.story = "Well done. Now we should take some samples. Unfortunately, the best choice is fresh material. So of 'living' body tissue. I'll wait here and study my notes.";
		}
		
		// KillZombie stores Male in questParameterInt and no name, so if SetupCharacter is given
		// this quest, the empty string sends it to the random branch.
		setQuest_KillZombie( quest, ChunkedCityScript.FIELD_SUBWAY, 49, 50, CharacterGender.Male );
	}

	public void SetupQuest_09( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Bring die Proben zu Smith!";
			quest.story = "Bring die Gewebeproben zu Prof. Smith.";
		}
		else
		{
			quest.title = "Take the samples to Prof. Smith!";
			quest.story = "Take the body tissue samples to Professor Smith.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 50, 50,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_10( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Zeit überbrücken!";
			quest.story = "Ausgezeichnet. Ich brauch ein bisschen Zeit für die Analyse der Proben. Hilf in Zwischenzeit den Leuten hier. Wenn du damit fertig bist, komm zurück zu mir.";
		}
		else
		{
			quest.title = "Bridge time!";
			quest.story = "Excellent. I need a little time to analyze the samples. In the meantime, help the people here. When you're done, come back to me.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 50, 50,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_11( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Dr. Hansen finden!";
			quest.story = "Ich habe die Proben fertig untersucht. So etwas hab ich noch nie gesehen. Wir müssen das in einem speziellen Labor untersuchen. Finde Dr. Hansen. Es ist ein weiter Weg, aber er kann uns weiter helfen.";
		}
		else
		{
			quest.title = "Find Dr. Hansen!";
			quest.story = "I finished examining the samples. I've never seen anything like that. We need to examine this in a special lab. Find Dr. Hansen. It's a long way, but he can help us.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 25, 30,
		               CharacterGender.Male, NAME_DR_HANSEN );
	}

	public void SetupQuest_12( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Sieh nach Dr. Hansen's Frau!";
			quest.story = "Hallo, ich bin Doktor Hansen. Das ist echt interessant. Ich kann dir Zutritt zum Labor verschaffen, aber erst musst du nach meiner Frau sehen. Wir wohnen gleich um die Ecke.";
		}
		else
		{
			quest.title = "Check on Dr. Hansen's wife!";
			quest.story = "Hello, I'm Doctor Hansen. That's really interesting. I can get you into the lab, but first you have to check on my wife. We live right around the corner.";
		}
		
		// Mrs. Hansen is searched for in an apartment field near (25, 28); step 14 repeats exactly
		// this target, so only the text changes between the two steps.
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_APPARTMENTS, 25, 28,
		               CharacterGender.Female, NAME_MRS_HANSEN );
	}

	public void SetupQuest_13( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Rede mit Dr. Hansen!";
			quest.story = "Herzlichen Dank für die Rettung. Ihr versucht also eine Lösung für dieses Chaos da draußen zu finden? Na dann viel Glück!";
		}
		else
		{
			quest.title = "Talk to Dr. Hansen!";
			quest.story = "Thank you very much for the rescue. So you're trying to find a solution to this mess out there? Good luck, then!";
		}
		
		// Searches from (25, 28) instead of the (25, 30) used in step 11, so the resolved
		// safehouse can differ from the one where Dr. Hansen was first found.
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 25, 28,
		               CharacterGender.Male, NAME_DR_HANSEN );
	}

	public void SetupQuest_14( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Schlüsselkarte finden!";
			quest.story = "Gut zu Wissen, dass meine Frau noch lebt! Ich kann hier nicht weg, das ist Selbstmord. Außerdem hab ich meine Schlüsselkarte zu Hause gelassen. Sieh es ein, wir sind verloren!";
		}
		else
		{
			quest.title = "Find key card!";
			quest.story = "Good to know my wife's still alive! I can't leave, this would be suicide. Besides, I left my key card at home. Face it, we're lost!";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_APPARTMENTS, 25, 28,
		               CharacterGender.Female, NAME_MRS_HANSEN );
	}

	public void SetupQuest_15( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Geh zum Labor!";
			quest.story = "Sie haben es schon wieder hier rein geschafft... Vielen Dank. Mein Mann ist ein schrecklicher Feigling! Hier ist die Schlüsselkarte für das Labor. Ich erkläre dir, wie du hin kommst.";
		}
		else
		{
			quest.title = "Get to the lab!";
			quest.story = "They've made it back in here again... Thank you very much. My husband is a terrible coward! Here's the key card for the lab. I'll explain how to get there.";
		}
		
		// Reuses Prof. Smith's name with the centre (15, 76), so SetupCharacter gives this target
		// Smith's appearance; steps 18, 20 and 22 use the same centre and name.
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 15, 76,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_16( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Löse das Rätsel um das Militär!";
			quest.story = "Ich kann es immer noch nicht glauben, dass ich es alleine hier her geschafft habe. Ich werde die Untersuchung der Proben im Labor übernehmen. Hast du auch unterwegs Soldaten getroffen? Die schießen auf alles und jeden! Du solltest versuchen, herauszufinden, was da dahinter steckt.";
		}
		else
		{
			quest.title = "Solve the mystery about the military!";
			quest.story = "I still can't believe I made it here by myself. I'll be taking over the testing of the samples in the lab. Have you met any soldiers on the way? They're shooting at anything and everyone! You should try to figure out what's behind this.";
		}
		
		// Agent K is searched for from (25, 76); step 17 repeats this target, while step 21
		// searches from (25, 74).
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 25, 76,
		               CharacterGender.Male, NAME_AGENT_K );
	}

	public void SetupQuest_17( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Mach was sinnvolles!";
			quest.story = "Schon wieder so ein Wichtigtuer der meint, er könnte die Welt retten! Hilf erst einmal den Leuten hier. Vielleicht sag ich dir dann, was du wissen willst.";
		}
		else
		{
			quest.title = "Do something useful!";
			quest.story = "Another pompous asshole who thinks he can save the world! First of all, help the people here. Maybe I'll tell you what you want to know.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 25, 76,
		               CharacterGender.Male, NAME_AGENT_K );
	}

	public void SetupQuest_18( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Geh zurück zu Prof. Smith!";
			quest.story = "Du willst einfach nicht aufgeben, hm? Wie du willst! Man hat die ganze Stadt unter Quarantäne gestellt. Innerhalb der Stadtgrenze soll alles 'dekontaminiert' werden, da bisher keine medizinische Lösung bekannt ist und das Risiko sonst zu groß. Ich bin hier, um die Aktion zu überwachen.";
		}
		else
		{
			quest.title = "Go back to Professor Smith!";
			quest.story = "You just won't give up, huh? Suit yourself! They've quarantined the whole city. Within the city borders, everything is to be 'decontaminated', since no medical solution is known so far and the risk is otherwise too high. I'm here to monitor the action.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 15, 76,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}
	
	
	public void SetupQuest_19( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Sammle weitere Gewebeproben!";
			// The player's name is inserted when the step is set up, so a later rename does not
			// change the stored story text.
			quest.story = "Hallo " + PlayerProfile.current.name + ". Das ist ja schrecklich! Dabei bin ich kurz davor, ein Heilmittel herzustellen. Dazu brauche ich nur noch mehr Gewebeproben von Infizierten.";
		}
		else
		{
			quest.title = "Collect more tissue samples!";
			quest.story = "Hello " + PlayerProfile.current.name + ". That's terrible! I'm on the verge of making a cure. All I need is more tissue samples from infected people.";
		}
		
		setQuest_KillZombie( quest, ChunkedCityScript.FIELD_SUBWAY, 15, 76, CharacterGender.Male );
	}

	public void SetupQuest_20( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Bring die Proben zu Prof. Smith!";
			quest.story = "Bring die Proben zu Prof. Smith!";
		}
		else
		{
			quest.title = "Take the samples to Professor Smith!";
			quest.story = "Take the samples to Professor Smith!";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 15, 76,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}

	public void SetupQuest_21( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Überzeuge Agent K.!";
			quest.story = "Ausgezeichnet. Nun solltest du versuchen, Agent K. davon zu überzeugen, die Säberungsaktionen zu stoppen! Eine friedlichere Lösung ist zum Greifen nahe.";
		}
		else
		{
			quest.title = "Convince Agent K.!";
			quest.story = "Excellent. Now you should try to convince Agent K. to stop the killing! A more peaceful solution is within our grasp.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 25, 74,
		               CharacterGender.Male, NAME_AGENT_K );
	}

	public void SetupQuest_22( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Hole das Heilmittel!";
			quest.story = "Ein Heilmittel, ja?! Das soll ich glauben? Aber wenn das stimmt... Dann... Das wäre ja... Vielleicht kannst du meinen Vorgesetzten überzeugen, wenn du ihm das Heilmittel bringst. Agent A. ist am anderen Ende der Stadt.";
		}
		else
		{
			quest.title = "Get the cure!";
			quest.story = "A cure, huh?! You expect me to believe that? But if that's true.... Then.... That would be... Maybe you can convince my supervisor if you get him the cure. Agent A is on the other side of town.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 15, 76,
		               CharacterGender.Male, NAME_PROF_SMITH );
	}
	
	public void SetupQuest_23( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Bring das Heilmittel zu Agent A.!";
			quest.story = "Ich hab es geschafft! Es ist nicht zu glauben! Wir haben es schon ausprobiert. Hier, nimm eine Ampulle davon. Hoffen wir, dass diese Agenten damit etwas anfangen können.";
		}
		else
		{
			quest.title = "Take the cure to Agent A!";
			quest.story = "I did it! I did it! It's unbelievable! We've already tried it. Here, take a vial of this. Let's hope these agents can make sense of this.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 85, 25,
		               CharacterGender.Male, NAME_AGENT_A );
	}

	public void SetupQuest_24( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Sieh dich um und sprich dann wieder mit Agent A.!";
			quest.story = "Hallo " + PlayerProfile.current.name + ". Agent K. hat dich bereits angekündigt. Nicht zu glauben, was du geschafft hast. Wir müssen raus aus der Stadt. Sieh dich hier erstmal um, während ich mir das Elixier genauer ansehe.";
		}
		else
		{
			quest.title = "Look around and talk to Agent A again!";
			quest.story = "Hallo " + PlayerProfile.current.name + ". Agent K has already announced your arrival. I can't believe what you did. We have to get out of town. Check this place out while I take a closer look at the cure.";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 85, 25,
		               CharacterGender.Male, NAME_AGENT_A );
	}
	
	public void SetupQuest_25( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Hole den Transponder aus der Kirche!";
			quest.story = "Das sieh sehr gut aus! Das alles hat bald ein Ende, aber dafür musst du eine letzte Mission absolvieren. Das wird nicht einfach. Du musst unseren Transponder aus der St.Patricks-Kirche holen, aber dort wimmelt es von Militär und Untoten.";
		}
		else
		{
			quest.title = "Get the transponder from the church!";
			quest.story = "This looks very good! There's an end to all this, but you have to go on a last mission. It won't be easy. You have to get our transponder from St. Patrick's Church, but it's full of soldiers and undead.";
		}
		
		// Unlike the other steps, the target level is assigned directly instead of through
		// findClosestLevel, so no chunk search runs; the other fields mirror setQuest_FindItem.
		quest.questStep = 0;
		quest.targetLevel = 666; // Church level
		quest.type = QuestType.FindItem;
		quest.questParameterInt = 0;
		quest.questParameterString = string.Empty;
	}

	public void SetupQuest_26( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Bring den Transponder zu Agent A.!";
			quest.story = "Bring den Transponder zu Agent A.!";
		}
		else
		{
			quest.title = "Take the transponder to Agent A.!";
			quest.story = "Take the transponder to Agent A.!";
		}
		
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 85, 25,
		               CharacterGender.Male, NAME_AGENT_A );
	}
	
	public void SetupQuest_27( Quest quest )
	{
		if( Application.systemLanguage == SystemLanguage.German )
		{
			quest.title = "Geschichte abgeschlossen!";
			quest.story = "Unglaublich, dass du das geschafft hast. Ich rufe uns einen Hubschrauber, dann können wir von außerhalb die Befreiung der Stadt organisieren.\nWir haben es geschafft!";
		}
		else
		{
			quest.title = "Story completed!";
			quest.story = "I can't believe you did that. I'll call us a helicopter, then we can organize the liberation of the city from outside.\nWe've made it!";
		}
		
		// The target is written before removal, so the reference that NextQuest still holds
		// describes a complete step 27 quest.
		setQuest_FindPerson( quest, ChunkedCityScript.FIELD_SAFEHOUSE, 85, 25,
		               CharacterGender.Male, NAME_AGENT_A );
		
		// Removing the quest ends the story: on the next Start no quest with id 0 is found, so a
		// new step 0 quest is created; Save is called after the removal.
		PlayerProfile.current.activeQuests.Remove( quest );
		PlayerProfile.current.Save();
	}
	
	/// <summary>
	/// Static, so callers need no Story instance. Picks the appearance from questParameterString,
	/// and an empty or unknown string falls through to random indices.
	/// </summary>
	public static void SetupCharacter( CharacterModelScript model, Quest quest )
	{
		if( quest.questParameterString == NAME_PROF_SMITH )
		{
			model.gender = CharacterGender.Male;
			model.bodyIndex = 11;
			model.headIndex = 26;
			// Passing true includes inactive children, so a glasses object that is currently
			// inactive is still found; every child with that exact name is switched on, not only
			// the first.
			foreach( Transform child in model.GetComponentsInChildren<Transform>( true ) )
			{
				if( child.name == "head_add_glasses_A" )
				{
					child.gameObject.SetActive( true );
				}
			}
		}
		else if( quest.questParameterString == NAME_DR_LENARD )
		{
			model.gender = CharacterGender.Male;
			model.bodyIndex = 10;
			model.headIndex = 12;
			foreach( Transform child in model.GetComponentsInChildren<Transform>( true ) )
			{
				if( child.name == "head_add_glasses_A" )
				{
					child.gameObject.SetActive( true );
				}
			}				
		}
		else if( quest.questParameterString == NAME_DR_HANSEN )
		{
			model.gender = CharacterGender.Male;
			model.bodyIndex = 46;
			model.headIndex = 34;
			foreach( Transform child in model.GetComponentsInChildren<Transform>( true ) )
			{
				if( child.name == "head_add_glasses_A" )
				{
					child.gameObject.SetActive( true );
				}
			}				
		}
		else if( quest.questParameterString == NAME_MRS_HANSEN )
		{
			model.gender = CharacterGender.Female;
			model.bodyIndex = 32;
			model.headIndex = 40;
			foreach( Transform child in model.GetComponentsInChildren<Transform>( true ) )
			{
				if( child.name == "head_add_glasses_A" )
				{
					child.gameObject.SetActive( true );
				}
			}				
		}
		else if( quest.questParameterString == NAME_AGENT_K )
		{
			// Agent K and Agent A share bodyIndex 13 and differ only in head index, 13 against 14,
			// and both get the C glasses instead of the A glasses.
			model.gender = CharacterGender.Male;
			model.bodyIndex = 13;
			model.headIndex = 13;
			foreach( Transform child in model.GetComponentsInChildren<Transform>( true ) )
			{
				if( child.name == "head_add_glasses_C" )
				{
					child.gameObject.SetActive( true );
				}
			}				
		}
		else if( quest.questParameterString == NAME_AGENT_A )
		{
			model.gender = CharacterGender.Male;
			model.bodyIndex = 13;
			model.headIndex = 14;
			foreach( Transform child in model.GetComponentsInChildren<Transform>( true ) )
			{
				if( child.name == "head_add_glasses_C" )
				{
					child.gameObject.SetActive( true );
				}
			}				
		}
		else
		{
			// The random branch keeps whatever gender the model already has; the gender stored in
			// the quest is not read here.
			if( model.gender == CharacterGender.Male )
			{
				// Random.Range with int arguments excludes the maximum, so indices run from 0 to
				// Length minus 1; with 20 male bodies the result is 0 to 19.
				model.bodyIndex = UnityEngine.Random.Range( 0, model.bodies_male.Length );
				model.headIndex = UnityEngine.Random.Range( 0, model.heads_male.Length );
			}
			else
			{
				model.bodyIndex = UnityEngine.Random.Range( 0, model.bodies_female.Length );
				model.headIndex = UnityEngine.Random.Range( 0, model.heads_female.Length );
			}	
		}
	}
	
	#region helpers
	
	/// <summary>
	/// Shared by every person-finding step: it resets questStep to 0 so progress within the
	/// previous step does not carry over, and it stores the gender as an int and the person name as
	/// the match key.
	/// </summary>
	private void setQuest_FindPerson( Quest quest, int fieldType, int chunkX, int chunkY, CharacterGender gender, string personName )
	{
		quest.questStep = 0;
		// targetLevel receives a field ID from the ring search, not chunk coordinates.
		quest.targetLevel = findClosestLevel( fieldType, chunkX, chunkY );
		quest.type = QuestType.FindPerson;
		quest.questParameterInt = (int)gender;
		quest.questParameterString = personName;
	}
	
	/// <summary>
	/// Item steps carry no person, so the int parameter is 0 and the string is empty, which
	/// SetupCharacter treats as an unknown name.
	/// </summary>
	private void setQuest_FindItem( Quest quest, int fieldType, int chunkX, int chunkY )
	{
		quest.questStep = 0;
		quest.targetLevel = findClosestLevel( fieldType, chunkX, chunkY );
		quest.type = QuestType.FindItem;
		quest.questParameterInt = 0;
		quest.questParameterString = string.Empty;
	}
	
	/// <summary>
	/// Same as the person helper but with an empty name, so only the gender is carried for the
	/// zombie target.
	/// </summary>
	private void setQuest_KillZombie( Quest quest, int fieldType, int chunkX, int chunkY, CharacterGender gender )
	{
		quest.questStep = 0;
		quest.targetLevel = findClosestLevel( fieldType, chunkX, chunkY );
		quest.type = QuestType.KillZombie;
		quest.questParameterInt = (int)gender;
		quest.questParameterString = string.Empty;
	}
	
	/// <summary>
	/// Returns the ID of a field of the given type, checking the start chunk first and then square
	/// rings of growing radius, and returns the first hit in scan order rather than the one nearest
	/// by distance. Around (50, 50), radius 1 checks (49,49), (49,51), (50,49), (50,51), (51,49),
	/// (51,51), then (49,50) and (51,50); a ring of radius r holds 8r chunks before bounds
	/// filtering.
	/// </summary>
	private int findClosestLevel( int fieldType, int chunkX, int chunkY )
	{
		ChunkedCityScript ccs = GameScript.current.level_city.GetComponent<ChunkedCityScript>();
		ccs.initChunks();
		
		Chunk chunk = ccs.getChunk( chunkX, chunkY );
		// A negative ID means the chunk has no field of this type, which is the loop condition
		// below.
		int fieldID = chunk.GetFieldIDByType( fieldType );
		
		int radius = 1;
		// The ring radius starts at 1 because the centre chunk was already checked above.
		while( fieldID < 0 )
		{
			// The first pass walks the top and bottom edges of the ring, corners included; break
			// leaves only this for loop, so the check after it is what ends the while.
			for( int xPos = chunkX - radius; xPos <= chunkX + radius; xPos++ )
			{
				int yPos = chunkY - radius;
				// Coordinates outside 0 to SIZE minus 1 are skipped, so rings near the border
				// check fewer chunks; at (0, 0) with radius 1 only (0, 1), (1, 1) and (1, 0) are
				// in range.
				if( xPos >= 0 && xPos < ChunkedCityScript.SIZE && yPos >= 0 && yPos < ChunkedCityScript.SIZE )
				{
					chunk = ccs.getChunk( xPos, yPos );
					fieldID = chunk.GetFieldIDByType( fieldType );
					if( fieldID >= 0 )
						break;
				}

				yPos = chunkY + radius;
				if( xPos >= 0 && xPos < ChunkedCityScript.SIZE && yPos >= 0 && yPos < ChunkedCityScript.SIZE )
				{
					chunk = ccs.getChunk( xPos, yPos );
					fieldID = chunk.GetFieldIDByType( fieldType );
					if( fieldID >= 0 )
						break;
				}
			}
			if( fieldID >= 0 )
				break;
			
			// The second pass covers the left and right edges without the corners, which the first
			// pass already visited, so y runs from chunkY - radius + 1 to chunkY + radius - 1.
			for( int yPos = chunkY - radius + 1; yPos < chunkY + radius; yPos++ )
			{
				int xPos = chunkX - radius;
				if( xPos >= 0 && xPos < ChunkedCityScript.SIZE && yPos >= 0 && yPos < ChunkedCityScript.SIZE )
				{
					chunk = ccs.getChunk( xPos, yPos );
					fieldID = chunk.GetFieldIDByType( fieldType );
					if( fieldID >= 0 )
						break;
				}

				xPos = chunkX + radius;
				if( xPos >= 0 && xPos < ChunkedCityScript.SIZE && yPos >= 0 && yPos < ChunkedCityScript.SIZE )
				{
					chunk = ccs.getChunk( xPos, yPos );
					fieldID = chunk.GetFieldIDByType( fieldType );
					if( fieldID >= 0 )
						break;
				}
			}
			
			// If the second pass found a field, radius still grows here, but the while condition
			// then fails and the found ID is returned.
			radius += 1;
		}
		
		// Only the first non-negative field ID is returned; the chunk it was found in is not.
		return fieldID;
	}
	
	/// <summary>
	/// Runs only for step 0, so the reward reflects the player's level when the story begins.
	/// </summary>
	private void setupReward( Quest quest )
	{
		int level = PlayerProfile.current.playerLevel;
		quest.rewardWeapon = Weapon.generate( level );
		// Caps the weapon's required level at the player's level: if generate gives minLevel 7 to
		// a level 5 player, it becomes 5.
		quest.rewardWeapon.minLevel = Mathf.Min( quest.rewardWeapon.minLevel, level );
		// 125 money per player level, so level 4 gives 500 and level 0 gives nothing.
		quest.rewardMoney = level * 125;
	}
	#endregion
}
