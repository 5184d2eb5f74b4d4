/*
 * Abstract UI node that gives subclasses a settable TableInfo and a long RequestID.
 */
using UnityEngine;

public abstract class UITableItem : UINode
{
    protected UITableItem()
    {
    }

    public virtual TableInfo TableInfo { get; set; }
    public long RequestID { get; set; }
}
