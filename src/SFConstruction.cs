/*
 * Holds a numbered set of states for a construction and picks the active one each frame from its
 * activators. States and their UnityEvent callbacks sit in parallel lists, where state id n lives
 * at index n - 1, and SetStateListLength keeps both lists and the label array the same length.
 * Update takes the first state whose activators all report the required flags and falls back to
 * defaultState. On a change it fires that state's callback and then OnStateChange for subclasses.
 * Other constructions can switch this one off through AddDisabler and RemoveDisabler, which
 * DisableActivatorGroup and EnableActivatorGroup apply to every activator a state depends on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;


/// <summary>
/// This class serves as a messenger and controller of constructions.
/// This will allow us to change constructions to most awesome way.
/// </summary>
[AddComponentMenu("")]
[System.Serializable]
public class SFConstruction : MonoBehaviour
{
	[HideInInspector] public bool sf_enabled = true;

	/// <summary>
	/// Mirrors each state's label in id order; SetStateListLength rebuilds it and SetStateLabel
	/// keeps it in step.
	/// </summary>
	public string[] stateString;

	public int stateCount;

	public int previousState;

	public float initialDelay;

	/// <summary>
	/// One-based id of the active state, matching SFState.id, so its callback is
	/// stateCallbacks[currentState - 1].
	/// </summary>
	public int currentState;

	public int defaultState;

	public float returnDefaultTime;

	public List<UnityEvent> stateCallbacks;

    public List<SFState> states;

	public bool stateTransition;

	/// <summary>
	/// When true, Start keeps the serialized currentState instead of resetting it to defaultState.
	/// </summary>
	public bool constructSaved;

	/// <summary>
	/// True while disableByLinkList has any entry; Update does nothing while it is set.
	/// </summary>
	public bool disabledByLinkedConstruction;
    private List<SFConstruction> disableByLinkList = new List<SFConstruction>();

    protected virtual void Reset()
    {
        defaultState = 1;
        stateCount = 0;
        states = new List<SFState>();
        stateCallbacks = new List<UnityEvent>();
        stateString = new string[0];
    }

    // Use this for initialization
    protected virtual void Start ()
    {
		if (!constructSaved)
		{
			currentState = defaultState;
		}
		
		// Only the callback runs at start; OnStateChange is not called here, so subclasses set up
		// their own initial look.
		stateCallbacks[currentState - 1].Invoke();
    }
	
	// Update is called once per frame
	protected virtual void Update()
	{
		if (!sf_enabled || disabledByLinkedConstruction || states.Count == 0)
		{
			return;
		}

        
        SFState firstTrueState = null;
  
        //get the first true state
        for (int i = 0; i < states.Count; i++)
        {   
            // check if state has activators
            if (states[i].activatorCount > 0)
            {
                bool b = true;
                // The && b in the condition stops at the first activator that is null or reports
                // the wrong flag.
                for (int j = 0; j < states[i].activatorCount && b; j++)
                {
                    // security check
                    // if states ActiveStateFlag value in activationstates
                    b = b && states[i].activators[j] != null && states[i].activators[j].CheckActiveStateFlag(states[i].activationStates[j]);
                }
                // States are tried in list order, so when two states are satisfied the lower id
                // wins; a state with no activators is never picked by this loop, only as the
                // default.
                if (b)
                {
                    firstTrueState = states[i];
                    break;
                }
            }
        }

		

		if (firstTrueState == null)
		{

			firstTrueState = this.GetStateByID(defaultState);

		}



        // Has our state changed?
        if (firstTrueState.id != currentState)
        {
            // The callback runs before currentState is updated, so listeners still read the old
            // state; OnStateChange runs after and sees the new one.
            stateCallbacks[firstTrueState.id - 1].Invoke();
            currentState = firstTrueState.id;

			OnStateChange();
		}
    }
		

	public virtual void OnStateChange()
	{

	}

	public void SFEnable()
	{
		sf_enabled = true;
	}

	public void SFDisable()
	{
		sf_enabled = false;
	}

	public virtual void SetStateListLength(int length)
	{
		int delta = length - this.stateCount;
		if (delta > 0)
		{
			for (int i = 0; i < delta; i++)
			{
				SFState se = ScriptableObject.CreateInstance<SFState>();
                // New states get id Count + 1, so ids stay 1..n in list order; growing from 2 to 4
                // adds ids 3 and 4, and shrinking removes from the end.
                se.init(this.states.Count + 1);
				this.states.Add(se);
				this.stateCallbacks.Add(new UnityEvent());
			}
        }
		else
		{
			for (int i = delta; i < 0; i++)
			{
                this.states.RemoveAt(states.Count - 1);
				this.stateCallbacks.RemoveAt(stateCallbacks.Count - 1);
			}
		}
		this.stateCount = length;

		this.stateString = new string[this.stateCount];
		for (int i = 0; i < this.stateCount; i++)
		{
			this.stateString[i] = states[i].label;
		}
	}

	public SFState GetStateByID(int id)
	{
		SFState state = null;
		// Returns null when id is beyond the list, for example id 5 with four states.
		if(this.states.Count >= id)
			state = this.states[id - 1];

		return state;
	}


    /// <summary>
    /// index is zero-based, so label index 0 belongs to state id 1.
    /// </summary>
    public void SetStateLabel(int index, string label)
	{
        this.states[index].label = label;
		this.stateString[index] = label;
	}


	public void AddDisabler(SFConstruction sfConstruct)
	{
        // A construction is counted once, so adding it twice needs only one RemoveDisabler.
        if (!disableByLinkList.Contains(sfConstruct))
        {
            disableByLinkList.Add(sfConstruct);
            disabledByLinkedConstruction = true;
        }

	}

	public void RemoveDisabler(SFConstruction sfConstruct)
	{
        disableByLinkList.Remove(sfConstruct);

        // The flag clears only when no disablers remain; after two different constructions are
        // added, one removal leaves it set.
        if (disableByLinkList.Count <= 0)
        {
            disabledByLinkedConstruction = false;
        }
	}

    /// <summary>
    /// Registers this construction as a disabler on every activator of every state;
    /// EnableActivatorGroup removes it again, so the two are used as a pair.
    /// </summary>
    protected void DisableActivatorGroup()
    {
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i] != null)
            {
                for (int j = 0; j < states[i].activators.Count; j++)
                {
                    if (states[i].activators[j] != null)
                    {
                        states[i].activators[j].AddDisabler(this);
                    }
                }
            }
        }

    }

    protected void EnableActivatorGroup()
    {
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i] != null)
            {
                for (int j = 0; j < states[i].activators.Count; j++)
                {
                    if (states[i].activators[j] != null)
                    {
                        states[i].activators[j].RemoveDisabler(this);
                    }
                }
            }
        }
    }
}
