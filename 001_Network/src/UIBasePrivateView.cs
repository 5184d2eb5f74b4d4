/*
 * Abstract node base that requires subclasses to report a LinkToList flag.
 */
using UnityEngine;

public abstract class UIBasePrivateView : UINode 
{
    public abstract bool LinkToList { get; }
}
