using System;
using System.Collections.Generic;
using UnityEngine;

public enum ProtoQuestState
{
    Ready,
    Start,
    Complete,
    PQS_COMPLETED = Complete
}

/// <summary>A quest: its actions to run when it starts, and where it stands. A started quest is complete once its start actions are.
/// The market's quest loop starts a ready one only from its praise level and after the quests it follows; one the game starts
/// at its trigger names where (startedBy).</summary>
public class ProtoQuest
{
    public string id;
    public int priseLevel;
    public string[] after;
    public string startedBy;
    public List<SVProtoAction> onStartActions = new List<SVProtoAction>();
    public SVActionSequence onStartActionSequence;
    ProtoQuestState state = ProtoQuestState.Ready;

    public ProtoQuestState runtimeState
    {
        get
        {
            if (state == ProtoQuestState.Start && onStartActionSequence != null && onStartActionSequence.IsComplete)
            {
                state = ProtoQuestState.Complete;
            }
            return state;
        }
        set
        {
            state = value;
            if (value != ProtoQuestState.Start) onStartActionSequence = null;
        }
    }
}

/// <summary>The quests by id: one runtime quest per id, its actions from the proto database; their states are kept in the user blob.</summary>
public class SVQuestManager : IUserBlobCallbacks2
{
    static SVQuestManager instance;
    public static SVQuestManager Instance
    {
        get
        {
            if (instance == null) instance = new SVQuestManager();
            return instance;
        }
    }

    readonly Dictionary<string, ProtoQuest> quests = new Dictionary<string, ProtoQuest>();

    public ProtoQuest GetQuest(string id)
    {
        ProtoQuest quest;
        if (!quests.TryGetValue(id, out quest))
        {
            quest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(id) ?? new ProtoQuest();
            quest.id = id;
            quests[id] = quest;
        }
        return quest;
    }

    public static bool isQuestCompleted(string id)
    {
        return Instance.GetQuest(id).runtimeState == ProtoQuestState.Complete;
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary states = new BlobSaveDictionary();
        foreach (ProtoQuest quest in quests.Values)
        {
            states.Add(quest.id, (int)quest.runtimeState);
        }
        return states;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        foreach (string id in membersAndValues.Keys)
        {
            GetQuest(id).runtimeState = (ProtoQuestState)membersAndValues.GetOrDefault(id, 0);
        }
    }
}

/// <summary>One action of a quest: the controller class to run (type) and its parameters.</summary>
public class SVProtoAction
{
    public string type;
    public string param1;
    public string param2;
}

/// <summary>Runs one action; it is done when _isComplete is set.</summary>
public class SVProtoActionController
{
    protected SVProtoAction data;
    protected bool _isComplete;

    public SVProtoActionController(SVProtoAction data)
    {
        this.data = data;
    }

    public virtual bool IsComplete
    {
        get { return _isComplete; }
    }

    public virtual void Start()
    {
        _isComplete = true;
    }
}

/// <summary>The controllers started for a list of actions.</summary>
public class SVActionSequence
{
    public string ownerId;
    public List<SVProtoActionController> controllers = new List<SVProtoActionController>();

    public bool IsComplete
    {
        get { return controllers.TrueForAll(c => c.IsComplete); }
    }
}

/// <summary>Starts a quest's actions: each action's type names its controller class.</summary>
public class SVActionManager
{
    static SVActionManager instance;
    public static SVActionManager Instance
    {
        get
        {
            if (instance == null) instance = new SVActionManager();
            return instance;
        }
    }

    public SVActionSequence Execute(List<SVProtoAction> actions, string ownerId)
    {
        SVActionSequence sequence = new SVActionSequence { ownerId = ownerId };
        if (actions == null) return sequence;
        foreach (SVProtoAction action in actions)
        {
            Type type = Type.GetType(action.type);
            if (type == null || !typeof(SVProtoActionController).IsAssignableFrom(type))
            {
                Debug.LogError("Unknown quest action " + action.type + " in " + ownerId);
                continue;
            }
            SVProtoActionController controller = (SVProtoActionController)Activator.CreateInstance(type, action);
            sequence.controllers.Add(controller);
            controller.Start();
        }
        return sequence;
    }
}

/// <summary>The actions quests run on the game.</summary>
