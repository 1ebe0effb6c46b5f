using UnityEngine;

/// <summary>
/// A cell of a GridItemCreator grid: it is handed its data item, kept in m_param.
/// </summary>
public abstract class GridItemCreatorCellBase<TData> : MonoBehaviour
{
    [HideInInspector]
    public TData m_param;

    public virtual void GridItemCellSetUp(TData param)
    {
        m_param = param;
    }
}
