using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Something a random draw weighs.</summary>
public interface IWeightForProbability
{
    float getWeight();
}

/// <summary>Finds objects of the map by name.</summary>
public static class GameActionUtils
{
    public static GameObject FindObjectByName(string name)
    {
        return GameObject.Find(name);
    }
}

/// <summary>The map's entities that a guided work task points at: tagged by the task type.</summary>
public class SVEntitiesManager
{
    static SVEntitiesManager instance;
    public static SVEntitiesManager Instance
    {
        get
        {
            if (instance == null) instance = new SVEntitiesManager();
            return instance;
        }
    }

    public List<GameObject> getEntitiesForGuidWork(int taskType)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (SVDataScript entity in UnityEngine.Object.FindObjectsOfType<SVDataScript>())
        {
            if (entity.guidWorkType == taskType) list.Add(entity.gameObject);
        }
        return list;
    }
}

/// <summary>An entity of the map: the proto it was made from and its instance name.</summary>
public class SVDataScript : MonoBehaviour
{
    public ProtoMill Data;
    public string ProtoInstanceName = string.Empty;
    public int guidWorkType = -1;
}

/// <summary>Marks a UI object that a tutorial step may press.</summary>
public class SVButtonAction : MonoBehaviour
{
}

/// <summary>Tap reaction of a building: the animations and particles it plays.</summary>
public class TapReactionAnimation : MonoBehaviour
{
    public Animation[] animComponents = new Animation[0];
    public AnimationClip defaultAnimation;
    public ParticleSystem[] particleSystems = new ParticleSystem[0];
}

/// <summary>Gesture listener of special events on the map (none take gestures in the market).</summary>
public class SVSpecialEventManager : IGestureListener
{
    public static readonly SVSpecialEventManager Instance = new SVSpecialEventManager();

    public bool HandleGesture(SVGestureEvent gesture)
    {
        return false;
    }
}

/// <summary>Moves the entity being placed with drags.</summary>
public class EntityPlacementController : IGestureListener
{
    public static readonly EntityPlacementController Instance = new EntityPlacementController();

    public GameObject target;

    public bool HandleGesture(SVGestureEvent gesture)
    {
        SVDragEvent drag = gesture as SVDragEvent;
        if (target == null || drag == null || drag.Phase == GesturePhase.Expire) return false;
        target.transform.position += new Vector3(drag.Delta.x, drag.Delta.y, 0);
        return true;
    }
}


/// <summary>A mill of the farm map: when its production started and how long it takes.</summary>
public class MillStage : MonoBehaviour
{
    public long startTime;
    public long duration;

    public long getStartTime()
    {
        return startTime;
    }

    public long remainTime()
    {
        return Math.Max(0, startTime + duration - SVTime.ServerTimeUnix());
    }

    /// <summary>How many items in all are missing from inventory.</summary>
    public static int GetRemainingItems(Dictionary<string, int> ingredients, SVInventory inventory)
    {
        int missing = 0;
        foreach (int count in InventoryHelper.GetRemainingItems(ingredients, inventory).Values) missing += count;
        return missing;
    }
}
