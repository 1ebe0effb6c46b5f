using System;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A tutorial quest's step: shows the quest's bubble text (MarketConfManager.marketQuestBubbleTexts,
/// keyed by the quest id in param1, its value a language key) and waits for the step named in param2:
/// a static event ("StoreHouseManager.OnStoreHouseStockGoods"), done when it is raised, or a view
/// ("UI Root/Dialogs/..."), done when it shows.
/// </summary>
public class GuideWait : SVProtoActionController
{
    EventInfo step;
    Delegate handler;

    public GuideWait(SVProtoAction data)
        : base(data)
    {
    }

    public override void Start()
    {
        ShowText(data);
        if (data.param2.Contains("/")) return;
        int dot = data.param2.LastIndexOf('.');
        step = Type.GetType(data.param2.Substring(0, dot)).GetEvent(data.param2.Substring(dot + 1));
        // A handler of the event's own signature that ignores its arguments.
        ParameterExpression[] args = Array.ConvertAll(step.EventHandlerType.GetMethod("Invoke").GetParameters(), p => Expression.Parameter(p.ParameterType));
        handler = Expression.Lambda(step.EventHandlerType, Expression.Call(Expression.Constant(this), "Done", null), args).Compile();
        step.AddEventHandler(null, handler);
    }

    /// <summary>Shows the bubble text of the quest named in param1.</summary>
    public static void ShowText(SVProtoAction data)
    {
        string key;
        if (MarketConfManager.instance.marketQuestBubbleTexts.TryGetValue(data.param1, out key))
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey(key), 3f);
        }
    }

    public void Done()
    {
        step.RemoveEventHandler(null, handler);
        _isComplete = true;
    }

    public override bool IsComplete
    {
        get { return _isComplete || data.param2.Contains("/") && GameObject.Find(data.param2) != null; }
    }
}
