/*
 * Draws one level node on the level selection map and forwards clicks on it. Initialize must run
 * before a click is handled, because OnClickHandler reads the stored node. Initialize sets the
 * lock sprite, level labels, briefcase and weapon icons, star plate and stars from the node, and
 * disables the button for locked nodes. Clicks on unlocked nodes raise the static LEVEL_SELECTED
 * event with the node.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public delegate void NodeUIEvent(Node nodeSO);

public class NodeUI : MonoBehaviour 
{
    [SerializeField]
    private GameObject starPlate;

    [SerializeField]
    private GameObject briefcase;

	[SerializeField]
	private Transform[] starIcon;

	[SerializeField]
	private Image weaponIcon;

	[SerializeField]
	private Image upperLayer;

	[SerializeField]
	private Sprite lockedNodeIcon;

    [SerializeField]
    private Sprite unlockedIcon;

	[SerializeField]
	private Text levelTextFieldLeft;

	[SerializeField]
	private Text levelTextFieldCenter;

	private Node node;

	[SerializeField]
	private LevelSelectionUI levelSelectionUI;	

	private Button button;
    
	public static event NodeUIEvent LEVEL_SELECTED;
    
	[SerializeField]
    private Animator anim;
    
	// Use this for initialization
	void Awake() 
	{
		// The Button must be on the same GameObject; this listener is removed in OnDestroy.
		button = GetComponent<Button>();
		button.onClick.AddListener(OnClickHandler);		
        
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
	}

	/// <summary>
	/// While UserLevel is 2 or less, clicks on node 1 are ignored even when it is unlocked.
	/// </summary>
	private void OnClickHandler()
	{
	    // prevent to play playable node in tutorial mode
	    if (GameData.Instance.UserLevel <= 2 && node.Id == 1)
	    {
	        return;    
	    }
        
		if (!node.Locked) 
		{
			// notify root ui to play this level			
			if (LEVEL_SELECTED != null)
			{
				LEVEL_SELECTED.Invoke(node);
			}
		}
	}

	// initilize node UI
	public void Initialize(Node node, LevelSelectionUI levelSelectionUI, int currentLevel)
	{
		this.levelSelectionUI = levelSelectionUI;

		this.node = node;
        
        // animation
	    if (anim != null)
	    {
	        // Only the node whose Id equals currentLevel plays Active; all other nodes play
	        // Default.
	        if (this.node.Id == currentLevel)
	        {
                anim.Play("Active");
	        }
	        else
	        {
	            anim.Play("Default");
	        }
	    }
        
		// check whether this node is locked or not
		if (node.Locked) 
		{
			upperLayer.sprite = lockedNodeIcon;
		}
		else 
		{
			upperLayer.sprite = unlockedIcon;
		}

		if (levelTextFieldLeft != null) 
		{
			levelTextFieldLeft.text = node.Level;
		}

		if(levelTextFieldCenter != null)
		{
			levelTextFieldCenter.text = node.Level;
		}

		// The default layout shows the left label's parent and hides the centered label; it is
		// swapped when the node has no weapon icon.
		levelTextFieldCenter.gameObject.SetActive (false);
		levelTextFieldLeft.transform.parent.gameObject.SetActive (true);
		
		weaponIcon.enabled = false;
        
        briefcase.gameObject.SetActive(false);
        
		if(!string.IsNullOrEmpty(node.Icon))
		{
			// Icon holds "briefcase,weapon" and needs at least one comma or icons[1] throws. For
			// "case,rifle" on a locked node, the briefcase is shown and the weapon sprite looked
			// up is "rifle_Locked"; for "case," no weapon icon is shown and the centered label is
			// used.
			string[] icons = node.Icon.Split(',');
			string briefCaseIcon = icons[0];
			string weaponIconName = icons[1];
            
			if(!string.IsNullOrEmpty(weaponIconName))
			{
			    weaponIconName = node.Locked ? weaponIconName + "_Locked" : weaponIconName;
			}

			if (!string.IsNullOrEmpty(briefCaseIcon))
			{
                briefcase.gameObject.SetActive(true);
			}

			if(!string.IsNullOrEmpty(weaponIconName))
			{
				this.weaponIcon.enabled = true;
			
				this.weaponIcon.sprite = levelSelectionUI.GetIconByName(weaponIconName);
			}
			else
			{
				levelTextFieldCenter.gameObject.SetActive (true);
				levelTextFieldLeft.transform.parent.gameObject.SetActive (false);
			}
		}
		else
		{
			levelTextFieldCenter.gameObject.SetActive (true);
			levelTextFieldLeft.transform.parent.gameObject.SetActive (false);
		}

		starPlate.gameObject.SetActive (!node.Locked);

		// set whether this node is clickable or not
		button.interactable = !node.Locked;

		// set star rating
		if (!node.Locked && node.Cleared) 
		{
			// Stars are only switched on here: the first StarRating entries of starIcon get their
			// first child activated, so StarRating must not exceed starIcon.Length.
			for (int i = 0; i < node.StarRating; i++) 
			{
				starIcon[i].GetChild(0).gameObject.SetActive(true);
			}
		}
	}

	// get node data
	public Node Node 
	{
		get 
		{
			return this.node;
		}
	}
    
	private void OnDestroy()
	{
		button.onClick.RemoveListener(OnClickHandler);
	}
}
