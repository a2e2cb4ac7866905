/*
 * Runs a step-based tutorial as a single object that survives scene loads. Initialize hides every
 * tutorial UI object and reads the rows of the database's Tutorial table into Tutorials. DisplayUI
 * then shows the object for a step at list index step-1, plays its armature animation, fills its
 * text from that step's unfinished record and sends an analytics event. Complete writes the
 * completed flag back to the database, swaps in a finished record and hides the step. Static
 * events tell listeners when tutorial UI opens or closes, and the pause menu's replay and
 * main-menu events stop coroutines and hide all objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using DG.Tweening;

/// <summary>
/// Shared by the four static events; START is raised with true and the other three always with
/// false.
/// </summary>
public delegate void TutorialEvent(bool state);

public class TutorialHandler : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject instead.
	/// </summary>
	private static TutorialHandler _instance;

	[SerializeField]
	private List<Transform> uiObjecs; 
	/// <summary>
	/// When true, isCompleted reports true, so GetUnfinishedTutorialById returns null for every id.
	/// </summary>
	public bool skipAllTutorial;
	/// <summary>
	/// Null until Initialize runs; Complete replaces entries rather than changing them.
	/// </summary>
	public List<Tutorial> Tutorials {get;private set;}

	/// <summary>
	/// START is raised only by DisplayUI for step 2 and END only by StopEvent, while TUTORIAL_START
	/// and TUTORIAL_END bracket showing and hiding step UI.
	/// </summary>
	public static event TutorialEvent START;
	public static event TutorialEvent END;
	public static event TutorialEvent TUTORIAL_START;
	public static event TutorialEvent TUTORIAL_END;

	public static TutorialHandler Instance { get  { return _instance; }  }

    private void Awake() 
    {   
        // Subscriptions happen only on the surviving instance, so the handlers are registered
        // once.
        if (_instance != null && _instance != this) {
            Destroy (this.gameObject);
        } else {
			SceneManager.sceneLoaded += OnSceneLoadHandler;
			_instance = this; 
			PauseUI.REPLAY += OnGameRaplayHandler;
			PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
			DontDestroyOnLoad (this); 
        }
    }

	void OnSceneLoadHandler(Scene scene, LoadSceneMode loadedSceneMode) 
	{
		// Each slot is filled only while empty and only in the "game" scene; FindObjectsOfTypeAll
		// also returns inactive objects, so hidden UI is still found.
		if(uiObjecs[6] == null && scene.name == "game")
		{
			GameObject levelSelection = Resources.FindObjectsOfTypeAll<GameObject>()
				.FirstOrDefault(g=> g.name.Equals("PalmLevelSelection"));

			uiObjecs[6] = levelSelection.transform;
		}
		if(uiObjecs[7] == null && scene.name == "game")
		{
			GameObject gameWin = Resources.FindObjectsOfTypeAll<GameObject>()
				.FirstOrDefault(g=> g.name.Equals("PalmGameWin"));

			uiObjecs[7] = gameWin.transform;
		}
	}

	public void Initialize()
	{
		// Hides every assigned object first so no prompt stays visible before any step is shown.
		foreach (Transform t in uiObjecs)
		{
			if(t!=null)
			{
				t.gameObject.SetActive(false);
			}
		}

		// Calling Initialize again throws away in-memory completion state and rereads it from the
		// database.
		Tutorials = new List<Tutorial>();
		string tableName = "Tutorial";
		string str = "select * from "+tableName;
		var data = GameData.Instance.Database.ExecuteQuery(str);
		var rows = data.Rows;

		foreach( DataRow r in rows)
		{
			// The step column becomes the Id matched by GetUnfinishedTutorialById and Complete;
			// Convert.ToBoolean accepts "true" or "false" in any case, which matches what Complete
			// writes.
			var step = int.Parse(r["step"].ToString());
			var description = r["description"].ToString();
			var completed = Convert.ToBoolean(r["completed"].ToString());
			Tutorial t = new Tutorial(step, description, completed);
			Tutorials.Add(t);

		}


	}

	void OnShowMainMenuHandler()
	{
		// Stopping coroutines ends a running ShowTutorialStepThree before it calls StopEvent or
		// Complete, so step 2 stays unfinished.
		StopAllCoroutines();

		foreach (Transform t in uiObjecs)
		{
			t.gameObject.SetActive(false);
		}

	}

	void OnGameRaplayHandler()
	{
		// As with the main menu, a replay aborts the step 2 sequence without completing it.
		StopAllCoroutines();

		foreach (Transform t in uiObjecs)
		{
			t.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// True when skipAllTutorial is set, when Tutorials is null or empty, or when every entry is
	/// Finished; returns false at the first unfinished entry.
	/// </summary>
	public bool isCompleted
	{
		get{
			if(skipAllTutorial)
			{
				return true;
			}

			if(Tutorials != null && Tutorials.Count >0)
			{

				foreach (Tutorial t in Tutorials)
				{
					if(t.Finished==false)
					{
						return false;
					}
				}
			}
			
			return true;
		}
	}

	/// <summary>
	/// Returns the first entry with a matching Id that is not Finished, or null; after Complete(2),
	/// GetUnfinishedTutorialById(2) yields null.
	/// </summary>
	public Tutorial GetUnfinishedTutorialById(int id)
	{
		
		if(isCompleted)
		{
			return null;
		}
		
		foreach (Tutorial t in Tutorials)
		{
			if(t.Id.Equals(id)&& t.Finished == false)
			{
				return t;
			}
		}

		return null;

	}

	/// <summary>
	/// step is 1-based, so step 3 uses uiObjecs[2]; steps past 8 that are still in range show the
	/// object but reach the default branch with no animation or text. A zero position, the default,
	/// leaves the object where it is.
	/// </summary>
	public void DisplayUI(int step, Vector3 position = default(Vector3), Transform displayObject = null)
	{
		if(uiObjecs.Count >= step)
		{
			if(TUTORIAL_START != null)
			{
				// Raised for every in-range step before the object is shown, including steps that
				// fall to the default branch.
				TUTORIAL_START(false);
			}

			uiObjecs[step-1].gameObject.SetActive(true);
			if(position != Vector3.zero)
			{
				uiObjecs[step-1].position = position;
			}
				
			string animationStr = string.Empty;
			switch (step)
			{
				case 1:
					animationStr = "Taptoshoot";

					DragonBones.UnityArmatureComponent animator = uiObjecs[step-1].GetComponent<DragonBones.UnityArmatureComponent>();

					DragonBones.Animation animation = animator.armature.animation;
					animation.Play(animationStr, -1);

					TextMesh message = uiObjecs[step-1].GetComponentInChildren<TextMesh>();
                    
					if(message!= null)
					{
						// Copies the armature's sorting layer and order onto the text renderer so
						// the text draws with the animation.
						MeshRenderer textRenderer = message.GetComponent<MeshRenderer>();
						textRenderer.sortingLayerName = animator.sortingLayerName;
						textRenderer.sortingOrder = animator.sortingOrder;

						// Expects an unfinished record for this step, which exists only after
						// Initialize and before Complete(step) or skipAllTutorial.
						message.text = GetUnfinishedTutorialById(step).Description;

                        // The payload holds the shown text under "step", plus the selected level,
                        // coin count and app version; each branch repeats this block.
                        string eventName = "tutorialStart";
						Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("step", message.text);
						parameters.Add("level", RootUI.selectedLevel);
                        parameters.Add("coins", GameData.Instance.Coins);   
                        parameters.Add("version", Application.version);
                        Analytics.CustomEvent(eventName, parameters);
					}
					break;
				case 2:
					animationStr = "Tap";
					// Its matching END comes from StopEvent when ShowTutorialStepThree finishes.
					if(START != null)
					{
						START(true);
					}

					animator = uiObjecs[step-1].GetComponent<DragonBones.UnityArmatureComponent>();
					animation = animator.armature.animation;
					animation.Play(animationStr, 1);

					message = uiObjecs[step-1].GetComponentInChildren<TextMesh>();
					if(message!= null)
					{
						MeshRenderer textRenderer = message.GetComponent<MeshRenderer>();
						textRenderer.sortingLayerName = animator.sortingLayerName;
						textRenderer.sortingOrder = animator.sortingOrder;
						message.text = GetUnfinishedTutorialById(step).Description;
						// Starts only when a TextMesh child exists; the coroutine hides this
						// object straight away and shows it again later.
						StartCoroutine(ShowTutorialStepThree(uiObjecs[step-1], animation, displayObject));

                        string eventName = "tutorialStart";
						Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("step", message.text);
						parameters.Add("level", RootUI.selectedLevel);
                        parameters.Add("coins", GameData.Instance.Coins);   
                        parameters.Add("version", Application.version);
                        Analytics.CustomEvent(eventName, parameters);
					}
					break;
				case 3:
					animationStr = "Tap";

					animator = uiObjecs[step-1].GetComponent<DragonBones.UnityArmatureComponent>();

					animation = animator.armature.animation;
					animation.Play(animationStr, 1);

					message = uiObjecs[step-1].GetComponentInChildren<TextMesh>();
					if(message!= null)
					{
						MeshRenderer textRenderer = message.GetComponent<MeshRenderer>();
						textRenderer.sortingLayerName = animator.sortingLayerName;
						textRenderer.sortingOrder = animator.sortingOrder;
						message.text = GetUnfinishedTutorialById(step).Description;

                        string eventName = "tutorialStart";
						Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("step", message.text);
						parameters.Add("level", RootUI.selectedLevel);
                        parameters.Add("coins", GameData.Instance.Coins);   
                        parameters.Add("version", Application.version);
                        Analytics.CustomEvent(eventName, parameters);
					}
					break;
				case 4:
					animationStr = "Tap";

					animator = uiObjecs[step-1].GetComponent<DragonBones.UnityArmatureComponent>();

					animation = animator.armature.animation;
					animation.Play(animationStr, -1);

					message = uiObjecs[step-1].GetComponentInChildren<TextMesh>();
					if(message!= null)
					{
						MeshRenderer textRenderer = message.GetComponent<MeshRenderer>();
						textRenderer.sortingLayerName = animator.sortingLayerName;
						textRenderer.sortingOrder = animator.sortingOrder;
						message.text = GetUnfinishedTutorialById(step).Description;

                        string eventName = "tutorialStart";
						Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("step", message.text);
						parameters.Add("level", RootUI.selectedLevel);
                        parameters.Add("coins", GameData.Instance.Coins);   
                        parameters.Add("version", Application.version);
                        Analytics.CustomEvent(eventName, parameters);
					}
					break;
				// Steps 5 and 6 share one branch and steps 7 and 8 another; the branches differ
				// only in the animation name.
				case 5:
				case 6:
					animationStr = "Taptoshoot";

					animator = uiObjecs[step-1].GetComponent<DragonBones.UnityArmatureComponent>();

					animation = animator.armature.animation;
					animation.Play(animationStr, -1);

					message = uiObjecs[step-1].GetComponentInChildren<TextMesh>();
					if(message!= null)
					{
						MeshRenderer textRenderer = message.GetComponent<MeshRenderer>();
						textRenderer.sortingLayerName = animator.sortingLayerName;
						textRenderer.sortingOrder = animator.sortingOrder;
						message.text = GetUnfinishedTutorialById(step).Description;

                        string eventName = "tutorialStart";
						Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("step", message.text);
						parameters.Add("level", RootUI.selectedLevel);
                        parameters.Add("coins", GameData.Instance.Coins);   
                        parameters.Add("version", Application.version);
                        Analytics.CustomEvent(eventName, parameters);
					}
					break;
			
				case 7:
				case 8:
					animationStr = "Tap";

					animator = uiObjecs[step-1].GetComponent<DragonBones.UnityArmatureComponent>();

					animation = animator.armature.animation;
					animation.Play(animationStr, -1);

					message = uiObjecs[step-1].GetComponentInChildren<TextMesh>();
					if(message!= null)
					{
						MeshRenderer textRenderer = message.GetComponent<MeshRenderer>();
						textRenderer.sortingLayerName = animator.sortingLayerName;
						textRenderer.sortingOrder = animator.sortingOrder;
						message.text = GetUnfinishedTutorialById(step).Description;

                        string eventName = "tutorialStart";
						Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("step", message.text);
						parameters.Add("level", RootUI.selectedLevel);
                        parameters.Add("coins", GameData.Instance.Coins);   
                        parameters.Add("version", Application.version);
                        Analytics.CustomEvent(eventName, parameters);
					}
					break;
				default:
					break;
			}
		}else
		{
			// An out-of-range step only logs, and no event is raised.
			ConsoleApp.LogWarning("no ui found for step "+step);
		}

	}

	public void StopEvent()
	{
		if(END!=null)
		{
			END(false);
		}
	}

	/// <summary>
	/// Raises TUTORIAL_START when start is true and TUTORIAL_END otherwise; both pass false, so
	/// listeners learn only which event fired.
	/// </summary>
	public void StartTutorial(bool start = false)
	{
		if(start)
		{
			if(TUTORIAL_START!=null)
			{
				TUTORIAL_START(false);
			}
		}else
		{
			if(TUTORIAL_END!=null)
			{
				TUTORIAL_END(false);
			}
		}
		
	}

	/// <summary>
	/// Runs step 2 over about 5.5 seconds: hidden for 2.5 s, then shown. With a displayObject, that
	/// object is parented under t, enabled, placed and scaled, and t slides down 3 units over 1 s.
	/// After 1.5 s t snaps back and slides down again. After another 1.5 s the displayObject is
	/// destroyed, t is hidden, END is raised, and step 2 is completed if still unfinished.
	/// </summary>
	private IEnumerator ShowTutorialStepThree(Transform t, DragonBones.Animation animator, Transform displayObject = null)
	{
		t.gameObject.SetActive(false);
		yield return new WaitForSeconds(2.5f);

		t.gameObject.SetActive(true);
		// Read after reactivation, so both slides start from the position DisplayUI set.
		Vector3 origPos = t.position;

		if(displayObject!=null)
		{
			displayObject.SetParent(t,false);
			displayObject.GetComponent<SpriteRenderer>().enabled = true;
			displayObject.localPosition = new Vector3(-0.86f, 1.67f, 0f);

			displayObject.localScale = new Vector3(1.587f, 1.587f, 1.587f);

			t.DOMoveY(origPos.y - 3.0f, 1.0f);
		
		}
			
		animator.Play("Tap", 1);

		yield return new WaitForSeconds(1.5f);
		if(displayObject!=null)
		{
			t.DOMoveY(origPos.y, 0f);
			// The frame wait keeps the zero-length reset apart from the next downward slide.
			yield return new WaitForEndOfFrame();
			t.DOMoveY(origPos.y - 3.0f, 1.0f);

		}

		animator.Play("Tap", 1);
		yield return new WaitForSeconds(1.5f);
		if(displayObject!=null)
		{
			Destroy(displayObject.gameObject);
		}
		t.gameObject.SetActive(false);
		StopEvent();
		// The check stops Complete from running for a finished step; with skipAllTutorial set it
		// returns null, so no database write happens.
		Tutorial tutorial = Instance.GetUnfinishedTutorialById(2);
		if(tutorial!=null)
		{
			Complete(2);
		}

	

	}

	/// <summary>
	/// Takes the first entry whose Id equals step; if none matches, nothing is written or hidden.
	/// Otherwise it stores completed='true' for that step, replaces the entry with a finished copy
	/// that keeps Id and Description, and hides the step, which raises TUTORIAL_END.
	/// </summary>
	public void Complete(int step)
	{

		Tutorial t = null;
		int index = 0;

		for (int i = 0; i < Tutorials.Count; i++)
		{
			if(Tutorials[i].Id == step)
			{
				t= Tutorials[i];
				index = i;
				break;
			}
				
		}


		if(t!=null)
		{
			
			var str = "UPDATE Tutorial SET "+"completed = 'true' where step = "+step;
			ConsoleApp.Log("completed - "+str);

			GameData.Instance.Database.ExecuteNonQuery(str);
			t = new Tutorial(t.Id, t.Description, true);
			Tutorials[index]= t;
			Hide(step);
		}

	}

	/// <summary>
	/// Uses the same 1-based index and bound as DisplayUI; TUTORIAL_END fires only for an in-range
	/// step.
	/// </summary>
	public void Hide(int step)
	{
		if(uiObjecs.Count >= step)
		{
			uiObjecs[step-1].gameObject.SetActive(false);

			if(TUTORIAL_END!=null)
			{
				TUTORIAL_END(false);
			}
		

		}
	}

	/// <summary>
	/// A destroyed copy never subscribed, so for it these removals change nothing.
	/// </summary>
	void OnDestroy()
	{
		PauseUI.REPLAY -= OnGameRaplayHandler;
		PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
	}
}
