using UnityEngine;
using UnityEngine.Events;

// Pieces the construction, interaction, room, ending and level tests add to a scene, set up as
// the inspector sets them.
static class Pieces
{
    public static T Construct<T>(GameObject go, int count) where T : SFConstruction
    {
        T c = go.AddComponent<T>();
        c.defaultState = 1;
        c.SetStateListLength(count);
        return c;
    }

    // State n of c is reached while a is in state n.
    public static void Follow(SFConstruction c, SFActivator a)
    {
        for (int i = 0; i < c.states.Count; i++) Require(c, i + 1, a, 1 << i);
    }

    public static void Require(SFConstruction c, int state, SFActivator a, int mask)
    {
        c.states[state - 1].activators.Add(a);
        c.states[state - 1].activationStates.Add(mask);
        c.states[state - 1].activatorCount++;
    }

    /// <summary>A two-floor elevator, 2 by 0.5 at x, y, that lever sends to the floor at top.</summary>
    public static SFElevator Elevator(SFLever lever, float x, float y, Vector3 top)
    {
        GameObject box = Scenes.Box("Elevator", null, x, y, 2, 0.5f, LayerHelper.DynamicEnvironment).gameObject;
        box.AddComponent<DynamicObjectTracker>();
        SFElevator elevator = Construct<SFElevator>(box, 2);
        elevator.floors[1].position = top;
        Follow(elevator, lever);
        return elevator;
    }

    public static SFLever Lever(string name, int count)
    {
        SFLever lever = Construct<SFLever>(Scenes.Obj(name, null, LayerHelper.Interactible), count);
        Scenes.Anim(Scenes.Obj("Model", lever.transform), "Left", "Middle", "Right");
        return lever;
    }

    /// <summary>A fractured object of two chunks under parent, with a solid collider of its own.</summary>
    public static FracturedObject Fractured(string name, Transform parent, float x, float y, float w, float h, string layer)
    {
        BoxCollider box = Scenes.Box(name, parent, x, y, w, h, layer);
        FracturedObject frag = box.gameObject.AddComponent<FracturedObject>();
        for (int i = 0; i < 2; i++)
        {
            Scenes.Obj("Chunk" + i, box.transform).AddComponent<FracturedChunk>().transform.localPosition = new Vector3(0, i - 0.5f, 0);
        }
        return frag;
    }

    public static void PlayerAt(float x, float y = 0.56f)
    {
        GameSceneManager.instance.playerController.transform.position = new Vector3(x, y, 0);
    }

    public static UnityEvent Listen(UnityAction action)
    {
        UnityEvent e = new UnityEvent();
        e.AddListener(action);
        return e;
    }
}
